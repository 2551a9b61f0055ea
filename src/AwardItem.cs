using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Award (achievement) catalogue entry with its ranks. With useRankName the title is the rank's
/// name; standardCheck false leaves it out of the automatic checks.
/// </summary>
[System.Serializable]
public class AwardItem
{
    public string awardName;
    public string awardShortName;
    public bool useRankName;
    public List<AwardRank> awardRanks;
    public bool standardCheck;
    public bool isActive;
}
