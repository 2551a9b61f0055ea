using UnityEngine;

/// <summary>
/// Creature catalogue entry; mobCR is its challenge rating, on the same scale as the player tier.
/// currentHP and maxHP are the creature's hit points in a fight. It attacks with a d20 plus
/// mobAttackBonus against the character's AC, and hits for its damage dice plus mobDamageBonus.
/// mobXP is the experience for defeating it; mobType names the award that counts it.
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
    public string mobType;
    public int mobAC;
    public int mobAttackBonus;
    public int mobDamageDiceCount;
    public int mobDamageDiceSize;
    public int mobDamageBonus;
    public string mobDamageType;
    public int mobXP;
}
