/*
 * Serializable rank entry whose requirements and rewards are dictionaries mapping string keys to
 * int amounts.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AwardRank
{
    public int rankNum;
    public Dictionary<string,int> rankReqs;
    public string rankName;
    public Dictionary<string,int> rankRewards;
    public string rankIcon;
    public string rankBonus;


}
