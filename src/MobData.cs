using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Wrapper holding the mob list, because JsonUtility cannot deserialize a bare top-level array.
/// </summary>
[System.Serializable]
public class MobData
{

	public List<MobItem> items;
}
