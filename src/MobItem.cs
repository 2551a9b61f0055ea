using UnityEngine;

/// <summary>
/// Creature catalogue entry; mobCR is its challenge rating, on the same scale as the player tier.
/// currentHP and maxHP are the creature's hit points in a fight.
/// </summary>
[System.Serializable]
public class MobItem
{
    public string mobName;
    public string mobShortName;
    public string mobIcon;
    public int mobCR;
    public int currentHP;
    public int maxHP;
}
