/*
 * Shows the device location state in a UI text box, refreshed about once per second of game time.
 * Each refresh maps the location service status to a label and reads the timestamp, latitude,
 * longitude and horizontal accuracy of the last fix. It then rewrites the text field with all of
 * them. It only reads the location service and never starts or stops it.
 */
using UnityEngine;
using UnityEngine.UI;

public class GPSinfo : MonoBehaviour
{
    public Text messageBox;

    /// <summary>
    /// lastTimestamp starts at 0, so the first refresh happens on the first frame after one second
    /// of game time.
    /// </summary>
    double locationTimestamp, curTimestamp, lastTimestamp;
    double curLat, curLon;
    string locationStatus;
    float curAccuracy;


    void Start()
    {

    }

    void Update()
    {
        curTimestamp = Time.time;
        
        // Throttle: if the last refresh was at 3.2 s, the next one waits until Time.time passes
        // 4.2 s.
        if (curTimestamp > lastTimestamp + 1f)
        {
            lastTimestamp = curTimestamp;

            if (Input.location.status == LocationServiceStatus.Stopped)
            {
                locationStatus = "Stopped";
            }
            if (Input.location.status == LocationServiceStatus.Initializing)
            {
                locationStatus = "Initializing";
            }
            if (Input.location.status == LocationServiceStatus.Running)
            {
                locationStatus = "Running";
            }
            if (Input.location.status == LocationServiceStatus.Failed)
            {
                locationStatus = "Failed";
            }
            // locationStatus is only null before any status has matched, so "Unknown" can appear
            // on the first refresh and not later.
            if (locationStatus == null)
            {
                locationStatus = "Unknown";
            }

            locationTimestamp = Input.location.lastData.timestamp;
            curLat = Input.location.lastData.latitude;
            curLon = Input.location.lastData.longitude;
            curAccuracy = Input.location.lastData.horizontalAccuracy;

            messageBox.text = "Current Time: " + curTimestamp
                + "\nLocation Status: " + locationStatus
                + "\nLast Time: " + locationTimestamp
                + "\nLast Lat: " + curLat
                + "\nLast Lon: " + curLon
                + "\nLast Accuracy: " + curAccuracy;
        }




    }




}
