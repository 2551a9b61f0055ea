/*
 * Serializable wrapper that holds the whole list of store items in one field.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AppStoreData
{

	public List<AppStoreItem> items;
}
