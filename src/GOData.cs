using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What a spawned mob, NPC or treasure on the map is: set by SpawnMob2 from its GeoMob row.
/// isInRange is kept by the interaction range trigger.
/// </summary>
public class GOData : MonoBehaviour
{
    public string ShortName;
    public string Rarity;
    public string npcName;
    public List<string> specialItems;
    public string Source;
    public bool isNPC;
    public bool isCreature;
    public bool isInRange;
}
