/*
 * Holds one inventory entry for a character as a server-side record. characterId points at the
 * owning object, itemShortName and itemType identify the item, itemCount holds a quantity and
 * isEquipped a flag. Each property reads and writes the ParseObject field under the same key,
 * without validation.
 */
using System;
using Parse;
using UnityEngine;


[Serializable]
[ParseClassName("CharInventory")]
public class CharInventory : ParseObject
{

    [ParseFieldName("characterId")]
    public ParseObject characterId
    {
        get { return GetProperty<ParseObject>("characterId"); }
        set { SetProperty<ParseObject>(value, "characterId"); }
    }

    [ParseFieldName("itemShortName")]
    public string itemShortName
    {
        get { return GetProperty<string>("itemShortName"); }
        set { SetProperty<string>(value, "itemShortName"); }
    }

    [ParseFieldName("itemType")]
    public string itemType
    {
        get { return GetProperty<string>("itemType"); }
        set { SetProperty<string>(value, "itemType"); }
    }

    /// <summary>
    /// Any int is accepted, including zero or negative counts; whether an entry at zero is removed
    /// is decided by callers.
    /// </summary>
    [ParseFieldName("itemCount")]
    public int itemCount
    {
        get { return GetProperty<int>("itemCount"); }
        set { SetProperty<int>(value, "itemCount"); }
    }

    [ParseFieldName("isEquipped")]
    public bool isEquipped
    {
        get { return GetProperty<bool>("isEquipped"); }
        set { SetProperty<bool>(value, "isEquipped"); }
    }
}
