/*
 * Describes one store item as serializable public fields. Its common data is reported through
 * IAllItems methods that are implemented explicitly, so they can only be reached through an
 * IAllItems reference. GetPrice returns the int itemPrice, and the float appStorePrice is kept
 * apart from it.
 */
using UnityEngine;

[System.Serializable]
public class AppStoreItem : IAllItems
{
	public string itemName;

	public string itemShortName;

	public string itemRarity;

	public int itemPrice;

	public string itemIcon;

	public string itemType;

	public int itemWeight;

	public bool isMagical;

    public float appStorePrice;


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
