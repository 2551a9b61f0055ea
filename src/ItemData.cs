using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Wrapper holding the magic and treasure item list, because JsonUtility cannot deserialize a bare top-level array.
/// </summary>
[System.Serializable]
public class ItemData
{

	public List<ItemItem> items;
}
