/*
 * Maps one row of the backend's GeoMob class onto typed properties. Each getter and setter goes
 * through the ParseObject property store under the field's name. GameBoss registers the class with
 * RegisterSubclass in its Start, so queries hand back GeoMob objects.
 */
using System;
using System.Collections.Generic;
using Parse;
using UnityEngine;


/// <summary>
/// A mob, NPC or treasure placed on the map at a location, shared by every player nearby.
/// </summary>
[Serializable]
[ParseClassName("GeoMob")]
public class GeoMob : ParseObject
{

    /// <summary>
    /// Each property's ParseFieldName value and the key it passes to GetProperty and SetProperty
    /// are the same string; renaming one without the others splits them onto different fields.
    /// </summary>
    [ParseFieldName("itemLat")]
    public double itemLat
    {
        get { return GetProperty<double>("itemLat"); }
        // Setting a property changes only this local object; the backend row changes once the
        // object is saved.
        set { SetProperty<double>(value, "itemLat"); }
    }

    [ParseFieldName("itemLon")]
    public double itemLon
    {
        get { return GetProperty<double>("itemLon"); }
        set { SetProperty<double>(value, "itemLon"); }
    }

    /// <summary>
    /// "mob", "npc" or "treasure".
    /// </summary>
    [ParseFieldName("itemType")]
    public string itemType
    {
        get { return GetProperty<string>("itemType"); }
        set { SetProperty<string>(value, "itemType"); }
    }

    [ParseFieldName("itemShortName")]
    public string itemShortName
    {
        get { return GetProperty<string>("itemShortName"); }
        set { SetProperty<string>(value, "itemShortName"); }
    }

    [ParseFieldName("itemRarity")]
    public string itemRarity
    {
        get { return GetProperty<string>("itemRarity"); }
        set { SetProperty<string>(value, "itemRarity"); }
    }

    [ParseFieldName("npcName")]
    public string npcName
    {
        get { return GetProperty<string>("npcName"); }
        set { SetProperty<string>(value, "npcName"); }
    }

    [ParseFieldName("specialItems")]
    public IList<string> specialItems
    {
        get { return GetProperty<IList<string>>("specialItems"); }
        set { SetProperty<IList<string>>(value, "specialItems"); }
    }

    /// <summary>
    /// Kept as text, not as a date, so any code that orders or ages these objects has to parse it
    /// first.
    /// </summary>
    [ParseFieldName("itemCreateDate")]
    public string itemCreateDate
    {
        get { return GetProperty<string>("itemCreateDate"); }
        set { SetProperty<string>(value, "itemCreateDate"); }
    }

    /// <summary>
    /// "active", "perm" or "inactive"; an inactive one is no longer spawned.
    /// </summary>
    [ParseFieldName("itemStatus")]
    public string itemStatus
    {
        get { return GetProperty<string>("itemStatus"); }
        set { SetProperty<string>(value, "itemStatus"); }
    }
}
