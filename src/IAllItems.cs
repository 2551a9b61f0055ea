/*
 * Declares the getters every item implementation must provide.
 */
using UnityEngine;

public interface IAllItems {
	/// <summary>
	/// An implementing class's string GetType() hides object.GetType(), which returns a Type.
	/// </summary>
	string GetType();
	int GetPrice();
	string GetRarity();
	bool GetisMagical();
	string GetIcon();
	string GetName();
	string GetShortName();
	int GetEffectAmount();
}
