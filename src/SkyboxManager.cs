/*
 * Picks one of four skybox materials and a main-light intensity from the local hour of the day. It
 * checks once in Start and again whenever the UTC clock passes the next scheduled check, which is
 * 15 minutes after the previous one.
 */
using UnityEngine;
using System;

public class SkyboxManager : MonoBehaviour {

    public Material dawnSkybox, daySkybox, duskSkybox, nightSkybox;

    public Light mainLight;

    private bool deepDebug = false;
    /// <summary>
    /// Scheduled in UTC, while the hour test below uses local time.
    /// </summary>
    private DateTime nextCheck;
    private int checkInterval = 15; //minutes

    // Use this for initialization
    void Start () {
        CheckAndUpdate();
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (DateTime.UtcNow > nextCheck)
        {
            CheckAndUpdate();
        }
	}



    void CheckAndUpdate()
    {
        if (deepDebug) Debug.Log("[SM] Current hour is: " + DateTimeOffset.Now.LocalDateTime.Hour);

        // Night is hours 22 to 5, dawn 6 to 8, dusk 18 to 21 and day 9 to 17. Trace: at 21:30 the
        // hour is 21, which is neither night nor dawn, so it falls into dusk with intensity 0.7.
        if (DateTimeOffset.Now.LocalDateTime.Hour < 6 || DateTimeOffset.Now.LocalDateTime.Hour >= 22)
        {
            //night
            RenderSettings.skybox = nightSkybox;
            mainLight.intensity = 0.5f;

            if (deepDebug) Debug.Log("[SM] Skybox set to night");
        }
        else if (DateTimeOffset.Now.LocalDateTime.Hour >= 6 && DateTimeOffset.Now.LocalDateTime.Hour < 9)
        {
            //dawn
            RenderSettings.skybox = dawnSkybox;
            mainLight.intensity = 0.8f;

            if (deepDebug) Debug.Log("[SM] Skybox set to dawn");
        }
        else if (DateTimeOffset.Now.LocalDateTime.Hour >= 18 && DateTimeOffset.Now.LocalDateTime.Hour <= 21)
        {
            //dusk
            RenderSettings.skybox = duskSkybox;
            mainLight.intensity = 0.7f;

            if (deepDebug) Debug.Log("[SM] Skybox set to dusk");
        }
        else
        {
            //day
            RenderSettings.skybox = daySkybox;
            mainLight.intensity = 1f;

            if (deepDebug) Debug.Log("[SM] Skybox set to day");
        }

        // A check at 10:00 UTC schedules the next one for just after 10:15 UTC.
        nextCheck = DateTime.UtcNow.AddMinutes(checkInterval);
    }


}
