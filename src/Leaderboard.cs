using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Parse;

/// <summary>
/// Fetches the leaderboards: the top characters by experience, and the top weekly victories
/// (CharRecord.totalKillsWeek of this week) with each record's character name and player. Both
/// queries run together; if they have not answered within queryTimeout seconds the timeout flag
/// is set. Either way the menu is told that waiting is over.
/// </summary>
public class Leaderboard : MonoBehaviour
{
    public static Leaderboard instance;

    private int leaderCount = 10;
    private float queryTimeout = 10f;
    private List<Character> leaders;
    private List<Dictionary<string, object>> leadersWeekly;

    void Awake()
    {
        instance = this;
    }

    public void FetchLeaders()
    {
        ExpMainMenu.instance.SetLeaderQueryTimeout(false);
        StartCoroutine(QueryLeaders());
    }

    IEnumerator QueryLeaders()
    {
        bool leadersDone = false, weeklyDone = false;
        leaders = null;
        leadersWeekly = null;

        new ParseQuery<Character>().WhereNotEqualTo("charStatus", "deleted").OrderByDescending("charXP").Limit(leaderCount)
            .FindAsync().ContinueWith(t =>
            {
                if (!t.IsFaulted)
                {
                    leaders = new List<Character>(t.Result);
                }
                leadersDone = true;
            });

        // Records of deleted characters are dropped here, so the query itself takes no limit.
        new ParseQuery<CharRecord>().WhereEqualTo("thisWeek", chm.instance.GetCurrentWeek()).OrderByDescending("totalKillsWeek")
            .Include("characterId").FindAsync().ContinueWith(t =>
            {
                if (!t.IsFaulted)
                {
                    List<Dictionary<string, object>> weekly = new List<Dictionary<string, object>>();
                    foreach (CharRecord record in t.Result)
                    {
                        Character character = record.characterId as Character;
                        if (character != null && character.charStatus != "deleted" && weekly.Count < leaderCount)
                        {
                            weekly.Add(new Dictionary<string, object> {
                                { "playerId", character.playerId.ObjectId },
                                { "charName", character.charName },
                                { "totalKillsWeek", record.totalKillsWeek } });
                        }
                    }
                    leadersWeekly = weekly;
                }
                weeklyDone = true;
            });

        float start = Time.time;
        while (!(leadersDone && weeklyDone))
        {
            if (Time.time - start > queryTimeout)
            {
                ExpMainMenu.instance.SetLeaderQueryTimeout(true);
                break;
            }
            yield return null;
        }

        ExpMainMenu.instance.SetLeaderWaiting(false);
    }

    public List<Character> GetLeaders()
    {
        return leaders;
    }

    public List<Dictionary<string, object>> GetLeadersWeekly()
    {
        return leadersWeekly;
    }
}
