using UnityEngine;

/// <summary>
/// Turns touches on the map into touched objects for ExploreManager: a tap on a mob, NPC, treasure
/// or town selects it, a tap elsewhere clears the selection; the player's trigger volumes are not
/// touched. Touch is switched off while a popup or
/// menu is open.
/// </summary>
public class TouchManager : MonoBehaviour
{
    private static bool touchOn = true;

    void Update()
    {
        if (!touchOn)
        {
            return;
        }

        foreach (Touch touch in Input.touches)
        {
            if (touch.phase != TouchPhase.Began)
            {
                continue;
            }

            RaycastHit hit;
            Vector3 screenPoint = new Vector3(touch.position.x, touch.position.y, 0);
            if (Physics.Raycast(Camera.main.ScreenPointToRay(screenPoint), out hit, Mathf.Infinity, ~0, QueryTriggerInteraction.Ignore) && IsTouchable(hit.collider.gameObject.tag))
            {
                ExploreManager.instance.SetTouchedObject(hit.collider.gameObject);
            }
            else
            {
                ExploreManager.instance.ClearTouchedObject();
            }
        }
    }

    private bool IsTouchable(string tag)
    {
        return tag == "mob" || tag == "npc" || tag == "treasure" || tag == "town";
    }

    public static void TouchOnOff(string onOff)
    {
        if (onOff == "on")
        {
            touchOn = true;
        }
        else if (onOff == "off")
        {
            touchOn = false;
        }
    }

    public static bool GetOnOff()
    {
        return touchOn;
    }
}
