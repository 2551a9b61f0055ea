using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Wrapper holding the armour list, because JsonUtility cannot deserialize a bare top-level array.
/// </summary>
[System.Serializable]
public class ArmorData
{

	public List<ArmorStats> items;
}
