using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Wrapper holding the weapon list, because JsonUtility cannot deserialize a bare top-level array.
/// </summary>
[System.Serializable]
public class WeaponData
{

	public List<WeaponStats> items;
}
