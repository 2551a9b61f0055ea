using System;
using Parse;
using UnityEngine;


/// <summary>
/// A character's running totals, one row per character. The award rank requirements name these
/// columns.
/// </summary>
[Serializable]
[ParseClassName("CharRecord")]
public class CharRecord : ParseObject
{

    [ParseFieldName("characterId")]
    public ParseObject characterId
    {
        get { return GetProperty<ParseObject>("characterId"); }
        set { SetProperty<ParseObject>(value, "characterId"); }
    }

    /// <summary>
    /// Week of the year that totalKillsWeek counts.
    /// </summary>
    [ParseFieldName("thisWeek")]
    public int thisWeek
    {
        get { return GetProperty<int>("thisWeek"); }
        set { SetProperty<int>(value, "thisWeek"); }
    }

    [ParseFieldName("totalKillsWeek")]
    public int totalKillsWeek
    {
        get { return GetProperty<int>("totalKillsWeek"); }
        set { SetProperty<int>(value, "totalKillsWeek"); }
    }

    [ParseFieldName("totalTreasureFound")]
    public int totalTreasureFound
    {
        get { return GetProperty<int>("totalTreasureFound"); }
        set { SetProperty<int>(value, "totalTreasureFound"); }
    }
}
