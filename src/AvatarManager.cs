using UnityEngine;

/// <summary>
/// Dresses the Player's model as chm.avatar says and hands the model to MrAnimator.
/// </summary>
public class AvatarManager : MonoBehaviour
{
    private static bool animatorSet = false;

    public static void UpdateAnimatorSet(bool isSet)
    {
        animatorSet = isSet;
    }
}
