using UnityEngine;

/// <summary>
/// Fetches the mobs, NPCs, treasure and towns stored near the device and puts those not yet on the
/// map there.
/// </summary>
public class NearbyMobQuery : MonoBehaviour
{
    public static NearbyMobQuery instance;

    public string GetLastQueryAttempt() { throw new System.NotImplementedException("Explore"); }
    public string GetLastQueryTime() { throw new System.NotImplementedException("Explore"); }
    public bool GetIsQueryError() { throw new System.NotImplementedException("Explore"); }
    public int GetQueryErrorCount() { throw new System.NotImplementedException("Explore"); }
    public string GetErrorMessage() { throw new System.NotImplementedException("Explore"); }
    public bool GetIsQueryRunning() { throw new System.NotImplementedException("Explore"); }
}
