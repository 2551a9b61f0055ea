/*
 * Serializable record of an ability: its required level, a list of required stat names with one
 * int value beside them, and lists of required and excluded abilities.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AbilityItem
{
    public string abilityName;
    public string abilityShortName;
    public int abilityReqLevel;
    public List<string> abilityReqStats;
    public int abilityReqStatValue;
    public List<string> abilityReqAbilities;
    public List<string> abilityExclAbilities;
    public bool isActive;
    public string itemIcon;
}
