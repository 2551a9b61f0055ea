using UnityEngine;

/// <summary>
/// Spell or cantrip a character learns; casting costs spellPoints.
/// </summary>
[System.Serializable]
public class SpellItem : IAllItems
{
    public string itemName;

    public string itemShortName;

    public string itemRarity;

    /// <summary>
    /// The inventory type copied into CharInventory.itemType.
    /// </summary>
    public string itemType;

    public int itemPrice;

    public string itemIcon;

    public bool isMagical;

    public int spellPoints;

    public bool isCantrip;

    /// <summary>
    /// "damage" hits the foe, "heal" heals the caster, for spellDiceCount dice of spellDiceSize.
    /// </summary>
    public string spellEffect;

    public int spellDiceCount;

    public int spellDiceSize;

    string IAllItems.GetType()
    {
        return itemType;
    }

    int IAllItems.GetPrice()
    {
        return itemPrice;
    }

    string IAllItems.GetRarity()
    {
        return itemRarity;
    }

    bool IAllItems.GetisMagical()
    {
        return isMagical;
    }

    string IAllItems.GetIcon()
    {
        return itemIcon;
    }

    string IAllItems.GetName()
    {
        return itemName;
    }

    string IAllItems.GetShortName()
    {
        return itemShortName;
    }

    int IAllItems.GetEffectAmount()
    {
        return 0;
    }
}
