/*
 * Two backend queries run at once, and their continuations store the results and raise done flags.
 * The RunQuery coroutine polls those flags each frame, then spawns on the main thread. Error state
 * and timestamps live in static fields that the getters read. SpawnController waits on
 * GetIsQueryRunning, so isQueryRunning is cleared only after spawning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Parse;

/// <summary>
/// Fetches the mobs, NPCs and treasure (GeoMob rows not inactive) within the spawn radius of the
/// device, and the towns within the town check radius, and puts those not yet on the map there.
/// The backend answers off the main thread, so the answers are kept and spawned by the coroutine.
/// </summary>
public class NearbyMobQuery : MonoBehaviour
{
    public static NearbyMobQuery instance;

    private static bool isQueryRunning = false;
    private static bool isQueryError = false;
    private static int queryErrorCount = 0;
    private static string errorMessage = string.Empty;
    private static DateTime lastQueryAttempt;
    private static DateTime lastQueryTime;

    private List<GeoMob> foundMobs;
    private List<GeoTown> foundTowns;

    void Awake()
    {
        instance = this;
    }

    public void QueryNearby(double lat, double lon)
    {
        // This is set before the coroutine starts, so a caller polling GetIsQueryRunning right
        // after this call already sees the query as running.
        isQueryRunning = true;
        StartCoroutine(RunQuery(lat, lon));
    }

    IEnumerator RunQuery(double lat, double lon)
    {
        lastQueryAttempt = DateTime.UtcNow;
        isQueryError = false;
        bool mobsDone = false, townsDone = false;
        ParseGeoPoint here = new ParseGeoPoint(lat, lon);

        // The spawn radius is in feet: it is turned into metres, then divided by 1000 for the
        // kilometres the geo query takes.
        new ParseQuery<GeoMob>().WhereNotEqualTo("itemStatus", "inactive")
            .WhereWithinDistance("location", here, ParseGeoDistance.FromKilometers(GameBoss.randomSpawnRadiusFt * GameCalc.feetToMeters / 1000))
            .FindAsync().ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    QueryFailed(t.Exception);
                }
                else
                {
                    foundMobs = new List<GeoMob>(t.Result);
                }
                mobsDone = true;
            });

        new ParseQuery<GeoTown>().WhereNotEqualTo("townStatus", "inactive")
            .WhereWithinDistance("location", here, ParseGeoDistance.FromKilometers(GameBoss.townSpawnCheckRadius * GameCalc.feetToMeters / 1000))
            .FindAsync().ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    QueryFailed(t.Exception);
                }
                else
                {
                    foundTowns = new List<GeoTown>(t.Result);
                }
                townsDone = true;
            });

        // There is no time limit: the loop waits until both continuations have run, whether they
        // succeeded or failed.
        while (!(mobsDone && townsDone))
        {
            yield return null;
        }

        // If either query failed, nothing is spawned, not even from the one that succeeded, and
        // lastQueryTime keeps its old value.
        if (!isQueryError)
        {
            foreach (GeoMob mob in foundMobs)
            {
                // GameObject.Find sees only active objects, so a row is spawned unless an active
                // object named by its ObjectId is already in the scene.
                if (GameObject.Find(mob.ObjectId) == null)
                {
                    SpawnMob2.instance.SpawnGameObjectGPS(mob);
                }
            }
            foreach (GeoTown town in foundTowns)
            {
                if (GameObject.Find(town.ObjectId) == null)
                {
                    SpawnMob2.instance.SpawnGameObjectTownGPS(town);
                }
            }
            lastQueryTime = DateTime.UtcNow;
        }

        // Both flags are set even when a query failed, and clearing isQueryRunning last releases
        // SpawnController's wait.
        SpawnController.NMQRun = true;
        isQueryRunning = false;
    }

    private void QueryFailed(AggregateException error)
    {
        isQueryError = true;
        queryErrorCount++;
        // This runs on the backend's thread, and only the first inner exception's message is kept.
        errorMessage = error.InnerExceptions[0].Message;
    }

    public string GetLastQueryAttempt()
    {
        return lastQueryAttempt.ToString();
    }

    public string GetLastQueryTime()
    {
        return lastQueryTime.ToString();
    }

    public bool GetIsQueryError()
    {
        return isQueryError;
    }

    public int GetQueryErrorCount()
    {
        return queryErrorCount;
    }

    public string GetErrorMessage()
    {
        return errorMessage;
    }

    public bool GetIsQueryRunning()
    {
        return isQueryRunning;
    }
}
