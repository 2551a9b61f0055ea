using UnityEngine;

/// <summary>
/// Sits on a trigger volume around the player. Renderers and lights of colliders entering it are
/// switched on, and switched off again when they leave, so scenery is only drawn near the player.
/// </summary>
public class VisibilityTrigger : MonoBehaviour
{
    private bool deepDebug = false;

    // This class is attached to a trigger geo object that surrounds the player and raycast boxes in the scene
    // It handles when environment objects (trees, buildings, water) are turned on
    // That way they are only visible and triggered when the player is close

    private void OnTriggerEnter(Collider other)
    {
        if (deepDebug == true)
        { Debug.Log("[VT] Object " + other.name + " entered visibility trigger"); }

        // When mobDiscovery is off, nothing is toggled either way, so objects keep whatever
        // visibility they already had.
        if (GameBoss.mobDiscovery == true)
        {
            MeshRenderer[] renderers = other.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer renderer in renderers)
            {
                renderer.enabled = true;
            }

            // Additionally, if it is an NPC and it is night, also turn on camp fires
            if (other.tag == "npc" | other.tag == "town")
            {
                // Lights are only switched on at night, but exit below switches them off at any
                // time of day.
                if (GameBoss.instance.GetTimeOfDay() == "night")
                {
                    Light[] g = other.GetComponentsInChildren<Light>();
                    foreach (Light l in g)
                    {
                        l.enabled = true;
                    }
                }
            }

            // Play "ding" noise - objects showing up sound
            MrSound.instance.PlayObjectFound();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (deepDebug == true)
        { Debug.Log("[VT] Object " + other.name + " exited visibility trigger"); }

        if (GameBoss.mobDiscovery == true)
        {
            MeshRenderer[] renderers = other.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer renderer in renderers)
            { renderer.enabled = false; }

            if (other.tag == "npc" | other.tag == "town")
            {
                Light[] g = other.GetComponentsInChildren<Light>();
                foreach (Light l in g)
                {
                    l.enabled = false;
                }
            }
        }
    }


}
