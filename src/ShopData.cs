using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Wrapper holding the shop list, because JsonUtility cannot deserialize a bare top-level array.
/// </summary>
[System.Serializable]
public class ShopData
{

	public List<ShopItem> items;
}
