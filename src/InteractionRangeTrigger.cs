/*
 * Sets a collider's in-range flag to true when it enters this trigger and to false when it leaves.
 * The flag goes to GOTownData on objects tagged town and to GOData on all others.
 */
using UnityEngine;

public class InteractionRangeTrigger : MonoBehaviour {

    private bool deepDebug;

    void OnTriggerEnter(Collider other) {

        if (deepDebug) { Debug.Log("[IRT] Object " + other.name + " entered interaction range trigger"); }

        // Only the town tag selects GOTownData; every other collider reaching this trigger is
        // expected to carry GOData.
        if (other.tag == "town") {
            other.GetComponent<GOTownData>().isInRange = true;
        }
        else {
            other.GetComponent<GOData>().isInRange = true;
        }
    }

    void OnTriggerExit(Collider other) {

        if (deepDebug) { Debug.Log("[IRT] Object " + other.name + " exited interaction range trigger"); }

        if (other.tag == "town") {
            other.GetComponent<GOTownData>().isInRange = false;
        }
        else {
            other.GetComponent<GOData>().isInRange = false;
        }
    }

}
