using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fetches the leaderboards: the top characters by experience and by victories this week.
/// </summary>
public class Leaderboard : MonoBehaviour
{
    public static Leaderboard instance;

    public void FetchLeaders() { throw new System.NotImplementedException("Character screens"); }
    public List<Character> GetLeaders() { throw new System.NotImplementedException("Character screens"); }
    public List<Dictionary<string, object>> GetLeadersWeekly() { throw new System.NotImplementedException("Character screens"); }
}
