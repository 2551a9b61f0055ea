using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Wrapper holding the spell list, because JsonUtility cannot deserialize a bare top-level array.
/// </summary>
[System.Serializable]
public class SpellData
{

	public List<SpellItem> items;
}
