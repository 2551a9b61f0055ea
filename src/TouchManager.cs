using UnityEngine;

/// <summary>
/// Turns touches on the map into touched objects for ExploreManager. Touch is switched off while a
/// popup or menu is open.
/// </summary>
public class TouchManager : MonoBehaviour
{
    private static bool touchOn = true;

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
