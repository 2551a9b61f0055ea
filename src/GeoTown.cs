/*
 * Maps one row of the backend's GeoTown class onto typed properties: where the town is, what it is
 * called, its kind and status, the people in it, its temple, the rarity caps of its two shops and
 * when it was made. GameBoss registers the subclass in Start, so fetched rows arrive as GeoTown
 * objects.
 */
using System;
using Parse;
using UnityEngine;


/// <summary>
/// A town placed on the map at a location, with its shops, temple and people.
/// </summary>
[Serializable]
[ParseClassName("GeoTown")]
public class GeoTown : ParseObject
{

    /// <summary>
    /// Latitude and longitude are separate double fields, each read and written under the same key
    /// its ParseFieldName names.
    /// </summary>
    [ParseFieldName("townLat")]
    public double townLat
    {
        get { return GetProperty<double>("townLat"); }
        // Like each setter here, this changes only the local object until it is saved.
        set { SetProperty<double>(value, "townLat"); }
    }

    [ParseFieldName("townLon")]
    public double townLon
    {
        get { return GetProperty<double>("townLon"); }
        set { SetProperty<double>(value, "townLon"); }
    }

    [ParseFieldName("townName")]
    public string townName
    {
        get { return GetProperty<string>("townName"); }
        set { SetProperty<string>(value, "townName"); }
    }

    [ParseFieldName("townType")]
    public string townType
    {
        get { return GetProperty<string>("townType"); }
        set { SetProperty<string>(value, "townType"); }
    }

    [ParseFieldName("townStatus")]
    public string townStatus
    {
        get { return GetProperty<string>("townStatus"); }
        set { SetProperty<string>(value, "townStatus"); }
    }

    [ParseFieldName("merchantName")]
    public string merchantName
    {
        get { return GetProperty<string>("merchantName"); }
        set { SetProperty<string>(value, "merchantName"); }
    }

    [ParseFieldName("wizardName")]
    public string wizardName
    {
        get { return GetProperty<string>("wizardName"); }
        set { SetProperty<string>(value, "wizardName"); }
    }

    [ParseFieldName("mayorName")]
    public string mayorName
    {
        get { return GetProperty<string>("mayorName"); }
        set { SetProperty<string>(value, "mayorName"); }
    }

    [ParseFieldName("hasTemple")]
    public bool hasTemple
    {
        get { return GetProperty<bool>("hasTemple"); }
        set { SetProperty<bool>(value, "hasTemple"); }
    }

    [ParseFieldName("healerName")]
    public string healerName
    {
        get { return GetProperty<string>("healerName"); }
        set { SetProperty<string>(value, "healerName"); }
    }

    [ParseFieldName("templeGodName")]
    public string templeGodName
    {
        get { return GetProperty<string>("templeGodName"); }
        set { SetProperty<string>(value, "templeGodName"); }
    }

    /// <summary>
    /// The highest rarity the town's magic shop sells.
    /// </summary>
    [ParseFieldName("magicRarityLevel")]
    public string magicRarityLevel
    {
        // The value is a rarity name. As text it does not sort by rarity: "rare" comes after
        // "legendary" alphabetically. Its place in GameBoss.rarityLevels, common first and
        // legendary last, gives the order.
        get { return GetProperty<string>("magicRarityLevel"); }
        set { SetProperty<string>(value, "magicRarityLevel"); }
    }

    /// <summary>
    /// The highest rarity the town's weapon shop sells.
    /// </summary>
    [ParseFieldName("weaponRarityLevel")]
    public string weaponRarityLevel
    {
        // Compared the same way as magicRarityLevel, by position in GameBoss.rarityLevels.
        get { return GetProperty<string>("weaponRarityLevel"); }
        set { SetProperty<string>(value, "weaponRarityLevel"); }
    }

    /// <summary>
    /// Kept as text, not as a date, like GeoMob.itemCreateDate, so working out the town's age means
    /// parsing it.
    /// </summary>
    [ParseFieldName("townCreateDate")]
    public string townCreateDate
    {
        get { return GetProperty<string>("townCreateDate"); }
        set { SetProperty<string>(value, "townCreateDate"); }
    }
}
