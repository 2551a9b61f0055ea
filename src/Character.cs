/*
 * Maps one server-side Character record onto typed C# properties. Each property reads and writes a
 * single named field of the underlying ParseObject through GetProperty and SetProperty, so the
 * object holds all state and this class adds none of its own. Assignments change the local object
 * until it is saved through the ParseObject API. No property validates or clamps its value, so
 * ranges such as current against maximum points are left to the code that assigns them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Parse;

/// <summary>
/// The attribute binds this subclass to the server class of that exact name, so fetched records of
/// that class map onto these properties.
/// </summary>
[ParseClassName("Character")]
public class Character : ParseObject
{

    /// <summary>
    /// A ParseUser pointer to the owning account rather than an id string. Every accessor repeats
    /// the key given in its attribute, and changing the key in only one place would split reads and
    /// writes across two server fields.
    /// </summary>
    [ParseFieldName("playerId")]
    public ParseUser playerId
    {
        get { return GetProperty<ParseUser>("playerId"); }
        set { SetProperty<ParseUser>(value, "playerId"); }
    }

    /// <summary>
    /// Plain int with no range check; which slot numbers are valid is decided by whoever assigns
    /// it.
    /// </summary>
    [ParseFieldName("charSlot")]
    public int charSlot
    {
        get { return GetProperty<int>("charSlot"); }
        set { SetProperty<int>(value, "charSlot"); }
    }

    [ParseFieldName("charName")]
    public string charName
    {
        get { return GetProperty<string>("charName"); }
        set { SetProperty<string>(value, "charName"); }
    }

    /// <summary>
    /// XP and level are stored as separate fields, and nothing here keeps the level in step with
    /// the XP total.
    /// </summary>
    [ParseFieldName("charXP")]
    public int charXP
    {
        get { return GetProperty<int>("charXP"); }
        set { SetProperty<int>(value, "charXP"); }
    }


    /// <summary>
    /// maxHP, currentHP and tempHP are independent fields, so lowering maxHP does not lower
    /// currentHP; callers must keep them consistent.
    /// </summary>
    [ParseFieldName("maxHP")]
    public int maxHP
    {
        get { return GetProperty<int>("maxHP"); }
        set { SetProperty<int>(value, "maxHP"); }
    }

    [ParseFieldName("currentHP")]
    public int currentHP
    {
        get { return GetProperty<int>("currentHP"); }
        set { SetProperty<int>(value, "currentHP"); }
    }

    [ParseFieldName("tempHP")]
    public int tempHP
    {
        get { return GetProperty<int>("tempHP"); }
        set { SetProperty<int>(value, "tempHP"); }
    }

    [ParseFieldName("charLevel")]
    public int charLevel
    {
        get { return GetProperty<int>("charLevel"); }
        set { SetProperty<int>(value, "charLevel"); }
    }

    /// <summary>
    /// The six ability bases are stored as raw ints, and no property here derives a modifier or
    /// bonus from them.
    /// </summary>
    [ParseFieldName("charStrBase")]
    public int charStrBase
    {
        get { return GetProperty<int>("charStrBase"); }
        set { SetProperty<int>(value, "charStrBase"); }
    }

    [ParseFieldName("charDexBase")]
    public int charDexBase
    {
        get { return GetProperty<int>("charDexBase"); }
        set { SetProperty<int>(value, "charDexBase"); }
    }

    [ParseFieldName("charConBase")]
    public int charConBase
    {
        get { return GetProperty<int>("charConBase"); }
        set { SetProperty<int>(value, "charConBase"); }
    }

    [ParseFieldName("charIntBase")]
    public int charIntBase
    {
        get { return GetProperty<int>("charIntBase"); }
        set { SetProperty<int>(value, "charIntBase"); }
    }

    [ParseFieldName("charWisBase")]
    public int charWisBase
    {
        get { return GetProperty<int>("charWisBase"); }
        set { SetProperty<int>(value, "charWisBase"); }
    }

    [ParseFieldName("charChaBase")]
    public int charChaBase
    {
        get { return GetProperty<int>("charChaBase"); }
        set { SetProperty<int>(value, "charChaBase"); }
    }

    /// <summary>
    /// Speed is a single stored int, with no link to charSize or charRace in this class.
    /// </summary>
    [ParseFieldName("charSpeedBase")]
    public int charSpeedBase
    {
        get { return GetProperty<int>("charSpeedBase"); }
        set { SetProperty<int>(value, "charSpeedBase"); }
    }

    [ParseFieldName("charRace")]
    public string charRace
    {
        get { return GetProperty<string>("charRace"); }
        set { SetProperty<string>(value, "charRace"); }
    }

    /// <summary>
    /// Proficiency bonus and initiative modifier are stored values, not computed from charLevel or
    /// charDexBase here, so they go stale unless callers update them.
    /// </summary>
    [ParseFieldName("charProfBonus")]
    public int charProfBonus
    {
        get { return GetProperty<int>("charProfBonus"); }
        set { SetProperty<int>(value, "charProfBonus"); }
    }

    [ParseFieldName("charInitMod")]
    public int charInitMod
    {
        get { return GetProperty<int>("charInitMod"); }
        set { SetProperty<int>(value, "charInitMod"); }
    }

    /// <summary>
    /// Status is a free-form string with no fixed set of values enforced; its start time sits in a
    /// separate field, so the two must be set together to stay in step.
    /// </summary>
    [ParseFieldName("charStatus")]
    public string charStatus
    {
        get { return GetProperty<string>("charStatus"); }
        set { SetProperty<string>(value, "charStatus"); }
    }

    [ParseFieldName("charGender")]
    public string charGender
    {
        get { return GetProperty<string>("charGender"); }
        set { SetProperty<string>(value, "charGender"); }
    }

    [ParseFieldName("charSize")]
    public string charSize
    {
        get { return GetProperty<string>("charSize"); }
        set { SetProperty<string>(value, "charSize"); }
    }

    /// <summary>
    /// Gold and gems accept any int, including negative values, so a purchase must check the
    /// balance before subtracting.
    /// </summary>
    [ParseFieldName("charGold")]
    public int charGold
    {
        get { return GetProperty<int>("charGold"); }
        set { SetProperty<int>(value, "charGold"); }
    }

    [ParseFieldName("charGems")]
    public int charGems
    {
        get { return GetProperty<int>("charGems"); }
        set { SetProperty<int>(value, "charGems"); }
    }

    /// <summary>
    /// Time values throughout this class are strings with no format enforced here. Every writer and
    /// reader must agree on one format, because parsing happens outside these properties.
    /// </summary>
    [ParseFieldName("charLastRecoveryTime")]
    public string charLastRecoveryTime
    {
        get { return GetProperty<string>("charLastRecoveryTime"); }
        set { SetProperty<string>(value, "charLastRecoveryTime"); }
    }

    [ParseFieldName("charStatusStartTime")]
    public string charStatusStartTime
    {
        get { return GetProperty<string>("charStatusStartTime"); }
        set { SetProperty<string>(value, "charStatusStartTime"); }
    }

    [ParseFieldName("charLastSPRecoveryTime")]
    public string charLastSPRecoveryTime
    {
        get { return GetProperty<string>("charLastSPRecoveryTime"); }
        set { SetProperty<string>(value, "charLastSPRecoveryTime"); }
    }

    [ParseFieldName("charCreatedTime")]
    public string charCreatedTime
    {
        get { return GetProperty<string>("charCreatedTime"); }
        set { SetProperty<string>(value, "charCreatedTime"); }
    }

    [ParseFieldName("charAvatar")]
    public string charAvatar
    {
        get { return GetProperty<string>("charAvatar"); }
        set { SetProperty<string>(value, "charAvatar"); }
    }


    /// <summary>
    /// Declared as System.Double but accessed as double; these name the same type, so the generic
    /// argument matches the property type.
    /// </summary>
    [ParseFieldName("charLastLat")]
    public Double charLastLat
    {
        get { return GetProperty<double>("charLastLat"); }
        set { SetProperty<double>(value, "charLastLat"); }
    }

    [ParseFieldName("charLastLon")]
    public Double charLastLon
    {
        get { return GetProperty<double>("charLastLon"); }
        set { SetProperty<double>(value, "charLastLon"); }
    }

    /// <summary>
    /// Equipment slots hold plain strings. Nothing here checks them against inventory rows or their
    /// isEquipped flags, so the two can disagree unless callers update both.
    /// </summary>
    [ParseFieldName("bodyItem")]
    public string bodyItem
    {
        get { return GetProperty<string>("bodyItem"); }
        set { SetProperty<string>(value, "bodyItem"); }
    }

    [ParseFieldName("primaryHandItem")]
    public string primaryHandItem
    {
        get { return GetProperty<string>("primaryHandItem"); }
        set { SetProperty<string>(value, "primaryHandItem"); }
    }

    [ParseFieldName("offHandItem")]
    public string offHandItem
    {
        get { return GetProperty<string>("offHandItem"); }
        set { SetProperty<string>(value, "offHandItem"); }
    }

    /// <summary>
    /// The magic slots are three separate fields rather than a list, so adding a slot needs a new
    /// property and a new server field.
    /// </summary>
    [ParseFieldName("magicSlot1")]
    public string magicSlot1
    {
        get { return GetProperty<string>("magicSlot1"); }
        set { SetProperty<string>(value, "magicSlot1"); }
    }

    [ParseFieldName("magicSlot2")]
    public string magicSlot2
    {
        get { return GetProperty<string>("magicSlot2"); }
        set { SetProperty<string>(value, "magicSlot2"); }
    }

    [ParseFieldName("magicSlot3")]
    public string magicSlot3
    {
        get { return GetProperty<string>("magicSlot3"); }
        set { SetProperty<string>(value, "magicSlot3"); }
    }

    [ParseFieldName("charGuild")]
    public string charGuild
    {
        get { return GetProperty<string>("charGuild"); }
        set { SetProperty<string>(value, "charGuild"); }
    }

    /// <summary>
    /// Spell points are not clamped, so currentSpellPoints can exceed maxSpellPoints if a caller
    /// assigns it that way.
    /// </summary>
    [ParseFieldName("currentSpellPoints")]
    public int currentSpellPoints
    {
        get { return GetProperty<int>("currentSpellPoints"); }
        set { SetProperty<int>(value, "currentSpellPoints"); }
    }

    [ParseFieldName("maxSpellPoints")]
    public int maxSpellPoints
    {
        get { return GetProperty<int>("maxSpellPoints"); }
        set { SetProperty<int>(value, "maxSpellPoints"); }
    }

    /// <summary>
    /// Slot counts are plain ints, and nothing here checks them against the number of entries in
    /// spellsKnown.
    /// </summary>
    [ParseFieldName("cantripSlots")]
    public int cantripSlots
    {
        get { return GetProperty<int>("cantripSlots"); }
        set { SetProperty<int>(value, "cantripSlots"); }
    }

    [ParseFieldName("spellSlots")]
    public int spellSlots
    {
        get { return GetProperty<int>("spellSlots"); }
        set { SetProperty<int>(value, "spellSlots"); }
    }

    /// <summary>
    /// The list properties read and write a whole IList&lt;string&gt; under their key; assigning
    /// through the setter is what records a new value through SetProperty.
    /// </summary>
    [ParseFieldName("spellsKnown")]
    public IList<string> spellsKnown
    {
        get { return GetProperty<IList<string>>("spellsKnown"); }
        set { SetProperty<IList<string>>(value, "spellsKnown"); }
    }

    [ParseFieldName("weaponProficiencies")]
    public IList<string> weaponProficiencies
    {
        get { return GetProperty<IList<string>>("weaponProficiencies"); }
        set { SetProperty<IList<string>>(value, "weaponProficiencies"); }
    }

    [ParseFieldName("armorProficiencies")]
    public IList<string> armorProficiencies
    {
        get { return GetProperty<IList<string>>("armorProficiencies"); }
        set { SetProperty<IList<string>>(value, "armorProficiencies"); }

    }

    /// <summary>
    /// The server key is capitalised, and the string here must match it exactly, unlike the
    /// lower-case keys elsewhere in this class.
    /// </summary>
    [ParseFieldName("Immunities")]
    public IList<string> Immunities
    {
        get { return GetProperty<IList<string>>("Immunities"); }
        set { SetProperty<IList<string>>(value, "Immunities"); }
    }

    /// <summary>
    /// Each temporary list is a separate field from its permanent counterpart, and no property here
    /// merges the two when they are read.
    /// </summary>
    [ParseFieldName("tempImmunities")]
    public IList<string> tempImmunities
    {
        get { return GetProperty<IList<string>>("tempImmunities"); }
        set { SetProperty<IList<string>>(value, "tempImmunities"); }
    }

    [ParseFieldName("Resistances")]
    public IList<string> Resistances
    {
        get { return GetProperty<IList<string>>("Resistances"); }
        set { SetProperty<IList<string>>(value, "Resistances"); }
    }

    [ParseFieldName("tempResistances")]
    public IList<string> tempResistances
    {
        get { return GetProperty<IList<string>>("tempResistances"); }
        set { SetProperty<IList<string>>(value, "tempResistances"); }
    }

    [ParseFieldName("Vulnerabilities")]
    public IList<string> Vulnerabilities
    {
        get { return GetProperty<IList<string>>("Vulnerabilities"); }
        set { SetProperty<IList<string>>(value, "Vulnerabilities"); }
    }

    [ParseFieldName("tempVulnerabilities")]
    public IList<string> tempVulnerabilities
    {
        get { return GetProperty<IList<string>>("tempVulnerabilities"); }
        set { SetProperty<IList<string>>(value, "tempVulnerabilities"); }
    }

    /// <summary>
    /// Condition immunities have no temporary counterpart in this class.
    /// </summary>
    [ParseFieldName("conditionImmunities")]
    public IList<string> conditionImmunities
    {
        get { return GetProperty<IList<string>>("conditionImmunities"); }
        set { SetProperty<IList<string>>(value, "conditionImmunities"); }
    }

    /// <summary>
    /// The names of known mobs are kept as a string list with no duplicate check.
    /// </summary>
    [ParseFieldName("knownMobs")]
    public IList<string> knownMobs
    {
        get { return GetProperty<IList<string>>("knownMobs"); }
        set { SetProperty<IList<string>>(value, "knownMobs"); }
    }
    
    /// <summary>
    /// Stored as an opaque string; no version comparison or migration logic exists in this class.
    /// </summary>
    [ParseFieldName("charVersion")]
    public string charVersion
    {
        get { return GetProperty<string>("charVersion"); }
        set { SetProperty<string>(value, "charVersion"); }
    }

}
