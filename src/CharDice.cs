using System;
using System.Collections.Generic;
using Parse;
using UnityEngine;


/// <summary>
/// The dice a character owns and the set in use, one row per character.
/// </summary>
[Serializable]
[ParseClassName("CharDice")]
public class CharDice : ParseObject
{

    [ParseFieldName("characterId")]
    public ParseObject characterId
    {
        get { return GetProperty<ParseObject>("characterId"); }
        set { SetProperty<ParseObject>(value, "characterId"); }
    }

    [ParseFieldName("activeDice")]
    public string activeDice
    {
        get { return GetProperty<string>("activeDice"); }
        set { SetProperty<string>(value, "activeDice"); }
    }

    [ParseFieldName("availDice")]
    public IList<string> availDice
    {
        get { return GetProperty<IList<string>>("availDice"); }
        set { SetProperty<IList<string>>(value, "availDice"); }
    }
}
