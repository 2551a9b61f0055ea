using System;
using Parse;
using UnityEngine;


/// <summary>
/// An award (achievement) a character has earned, with its rank and the date it was reached.
/// </summary>
[Serializable]
[ParseClassName("CharAward")]
public class CharAward : ParseObject
{

    [ParseFieldName("characterId")]
    public ParseObject characterId
    {
        get { return GetProperty<ParseObject>("characterId"); }
        set { SetProperty<ParseObject>(value, "characterId"); }
    }

    [ParseFieldName("awardShortName")]
    public string awardShortName
    {
        get { return GetProperty<string>("awardShortName"); }
        set { SetProperty<string>(value, "awardShortName"); }
    }

    [ParseFieldName("awardRank")]
    public int awardRank
    {
        get { return GetProperty<int>("awardRank"); }
        set { SetProperty<int>(value, "awardRank"); }
    }

    /// <summary>
    /// DateTime.Now.ToString() of the rank's date.
    /// </summary>
    [ParseFieldName("awardDate")]
    public string awardDate
    {
        get { return GetProperty<string>("awardDate"); }
        set { SetProperty<string>(value, "awardDate"); }
    }
}
