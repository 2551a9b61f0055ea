using UnityEngine;

/// <summary>
/// Runs the spawn rounds around the device and follows its speed to set the player's state.
/// </summary>
public class SpawnController : MonoBehaviour
{
    public static bool RMSRun = false;
    public static bool NMQRun = false;
    public static string playerState = "idle";

    public static void SetNextSpawn(int minutes) { throw new System.NotImplementedException("Explore"); }
    public static bool GetSpawnOnOff() { throw new System.NotImplementedException("Explore"); }
    public static bool GetSpawnRunning() { throw new System.NotImplementedException("Explore"); }
    public static System.DateTime GetNextSpawnTime() { throw new System.NotImplementedException("Explore"); }
    public static System.DateTime GetLastSpawnTime() { throw new System.NotImplementedException("Explore"); }
}
