/*
 * Describes one armour item as plain serializable fields and exposes its shared item data through
 * IAllItems. The interface methods are implemented explicitly, so they can only be called through
 * an IAllItems reference. On a variable typed as ArmorStats, GetType() still resolves to
 * object.GetType() and returns a System.Type, not itemType. The armour-only fields are reached
 * directly and are not covered by the interface.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ArmorStats : IAllItems
{
    public string itemName;

    public string itemShortName;

    public string itemRarity;

    public string itemType;

    public int armACBonus;

    public string armType;

    public int dexterityModifierMax;

    public int strengthRequired;

    public int itemWeight;

    public int itemPrice;

    public bool stealthDisadvantage;

    public bool isMagical;

    public string itemIcon;

    public List<string> armProperties;

    public List<string> armImmunities;

    public List<string> armResistances;

    public List<string> armVulnerabilities;

    public bool isActive;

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

    /// <summary>
    /// This implementation reports 0 for every armour item, whatever its fields hold.
    /// </summary>
    int IAllItems.GetEffectAmount()
    {
        return 0;
    }
}
