using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs the spawn rounds around the device: when SpawnMob2 is ready and the next round is due,
/// NearbyMobQuery first puts what is stored nearby on the map, then SpawnMob2 tops the area up.
/// A move farther than the spawn radius from the last round brings the next round forward. It also
/// follows the device's speed to set the player's state and animation.
/// </summary>
public class SpawnController : MonoBehaviour
{
    public static bool RMSRun = false;
    public static bool NMQRun = false;
    public static string playerState = "idle";

    // Minutes between rounds while the player stays in one area
    private static int spawnInterval = 10;
    private static bool spawnOn = true;
    private static bool spawnRunning = false;
    private static float nextSpawn = 0f;
    private static DateTime nextSpawnTime;
    private static DateTime lastSpawnTime;
    private static double lastSpawnLat, lastSpawnLon;

    // Speeds in metres per second
    private float walkSpeed = 0.5f;
    private float runSpeed = 2.5f;
    private float idleAfter = 10f;
    private LocationInfo lastLocation;
    private float lastMoveTime;

    private bool deepDebug = false;

    void Start()
    {
        spawnRunning = false;
        nextSpawn = Time.time;
        nextSpawnTime = DateTime.UtcNow;
        lastLocation = Input.location.lastData;
        lastMoveTime = Time.time;
    }

    void Update()
    {
        FollowPlayerSpeed();

        if (!spawnOn || spawnRunning || !SpawnMob2.instance.CheckSpawnReady())
        {
            return;
        }

        LocationInfo here = Input.location.lastData;
        if (RMSRun && Distance(lastSpawnLat, lastSpawnLon, here.latitude, here.longitude) > GameBoss.randomSpawnRadiusFt * GameCalc.feetToMeters)
        {
            SetNextSpawn(0);
        }

        if (Time.time >= nextSpawn && !SpawnMob2.instance.GetIsRMSRunning())
        {
            StartCoroutine(SpawnRound(here.latitude, here.longitude));
        }
    }

    IEnumerator SpawnRound(double lat, double lon)
    {
        spawnRunning = true;
        lastSpawnTime = DateTime.UtcNow;
        lastSpawnLat = lat;
        lastSpawnLon = lon;
        if (deepDebug) { Debug.Log("[SC] Spawn round at " + lat + ", " + lon); }

        NearbyMobQuery.instance.QueryNearby(lat, lon);
        while (NearbyMobQuery.instance.GetIsQueryRunning())
        {
            yield return null;
        }

        SpawnMob2.instance.RandomMobSpawn(lat, lon);
        while (SpawnMob2.instance.GetIsRMSRunning())
        {
            yield return null;
        }

        nextSpawn = Time.time + spawnInterval * 60f;
        nextSpawnTime = DateTime.UtcNow.AddMinutes(spawnInterval);
        spawnRunning = false;
    }

    /// <summary>
    /// Brings the next round forward to at most that many minutes from now; a later time is left.
    /// </summary>
    public static void SetNextSpawn(int minutes)
    {
        float at = Time.time + minutes * 60f;
        if (at < nextSpawn)
        {
            nextSpawn = at;
            nextSpawnTime = DateTime.UtcNow.AddMinutes(minutes);
        }
    }

    /// <summary>
    /// The speed between the last two readings sets idle, walk or run; with no new reading for a
    /// while the player is idle.
    /// </summary>
    private void FollowPlayerSpeed()
    {
        LocationInfo here = Input.location.lastData;
        string state = playerState;
        if (here.latitude != lastLocation.latitude || here.longitude != lastLocation.longitude)
        {
            float seconds = Mathf.Max(Time.time - lastMoveTime, 0.001f);
            double speed = Distance(lastLocation.latitude, lastLocation.longitude, here.latitude, here.longitude) / seconds;
            state = speed >= runSpeed ? "run" : speed >= walkSpeed ? "walk" : "idle";
            lastLocation = here;
            lastMoveTime = Time.time;
        }
        else if (Time.time - lastMoveTime > idleAfter)
        {
            state = "idle";
        }

        if (state != playerState)
        {
            playerState = state;
            if (state == "run")
            {
                MrAnimator.PlayerRun(true);
            }
            else if (state == "walk")
            {
                MrAnimator.PlayerWalk(true);
            }
            else
            {
                MrAnimator.PlayerIdle(true);
            }
        }
    }

    /// <summary>
    /// Metres between two points on the earth.
    /// </summary>
    private static double Distance(double lat1, double lon1, double lat2, double lon2)
    {
        return new Parse.ParseGeoPoint(lat1, lon1).DistanceTo(new Parse.ParseGeoPoint(lat2, lon2)).Kilometers * 1000;
    }

    public static bool GetSpawnOnOff()
    {
        return spawnOn;
    }

    public static bool GetSpawnRunning()
    {
        return spawnRunning;
    }

    public static DateTime GetNextSpawnTime()
    {
        return nextSpawnTime;
    }

    public static DateTime GetLastSpawnTime()
    {
        return lastSpawnTime;
    }
}
