using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Wrapper holding the ability list, because JsonUtility cannot deserialize a bare top-level array.
/// </summary>
[System.Serializable]
public class AbilityData
{

	public List<AbilityItem> items;
}
