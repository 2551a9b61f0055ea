/*
 * Keeps one ability's usage state for a character as a server-side record. characterId points at
 * the owning object, abilityShortName holds a short name string, and the count and time fields
 * record uses. Each property passes straight through to the ParseObject field named by its key, so
 * the object itself holds all state and nothing here validates values.
 */
using System;
using Parse;
using UnityEngine;


[Serializable]
[ParseClassName("CharAbility")]
public class CharAbility : ParseObject
{
    [ParseFieldName("characterId")]
    public ParseObject characterId
    {
        get { return GetProperty<ParseObject>("characterId"); }
        set { SetProperty<ParseObject>(value, "characterId"); }
    }

    [ParseFieldName("abilityShortName")]
    public string abilityShortName
    {
        get { return GetProperty<string>("abilityShortName"); }
        set { SetProperty<string>(value, "abilityShortName"); }
    }

    /// <summary>
    /// Both times are stored as strings, so their format is chosen and parsed by the code that sets
    /// and reads them.
    /// </summary>
    [ParseFieldName("abilityLastUsed")]
    public string abilityLastUsed
    {
        get { return GetProperty<string>("abilityLastUsed"); }
        set { SetProperty<string>(value, "abilityLastUsed"); }
    }

    [ParseFieldName("abilityLastRecovered")]
    public string abilityLastRecovered
    {
        get { return GetProperty<string>("abilityLastRecovered"); }
        set { SetProperty<string>(value, "abilityLastRecovered"); }
    }

    [ParseFieldName("abilityCountCurrent")]
    public int abilityCountCurrent
    {
        get { return GetProperty<int>("abilityCountCurrent"); }
        set { SetProperty<int>(value, "abilityCountCurrent"); }
    }

    /// <summary>
    /// abilityCountCurrent is never clamped to abilityCountMax here, so callers must keep the
    /// current count within the maximum.
    /// </summary>
    [ParseFieldName("abilityCountMax")]
    public int abilityCountMax
    {
        get { return GetProperty<int>("abilityCountMax"); }
        set { SetProperty<int>(value, "abilityCountMax"); }
    }
}
