using UnityEngine;

/// <summary>
/// The click context of a list row or item screen: which item, body slot, store and NPC it is
/// about.
/// </summary>
public class ListItemData : MonoBehaviour
{
    public string itemShortName;
    public string itemBodyLocation;
    public string storeType;
    public string npcName;
}
