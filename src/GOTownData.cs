using UnityEngine;

/// <summary>
/// What a spawned town on the map holds: set by SpawnMob2 from its GeoTown row. isInRange is kept
/// by the interaction range trigger.
/// </summary>
public class GOTownData : MonoBehaviour
{
    public string townName;
    public string townType;
    public string magicRarityLevel;
    public string weaponRarityLevel;
    public string merchantName;
    public string wizardName;
    public bool hasTemple;
    public string healerName;
    public string templeGodName;
    public string mayorName;
    public bool isInRange;
}
