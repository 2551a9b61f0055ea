using UnityEngine;

/// <summary>
/// Weapon catalogue entry exposed through IAllItems alongside armour and store items.
/// </summary>
[System.Serializable]
public class WeaponStats : IAllItems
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

    public bool isActive;

    /// <summary>
    /// Hands the weapon needs: 1, or 2 for a two-handed weapon.
    /// </summary>
    public int weaponHands;

    /// <summary>
    /// A hit does damageDiceCount dice of damageDiceSize. Proficiency in
    /// weaponProficiency adds the proficiency bonus to hit.
    /// </summary>
    public int damageDiceCount;

    public int damageDiceSize;

    public string weaponProficiency;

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
