using UnityEngine;

/// <summary>
/// Dresses the Player's model as chm.avatar says (body material, hair, and ears for elves) and
/// hands the model to MrAnimator.
/// </summary>
public class AvatarManager : MonoBehaviour
{
    public GameObject playerModel;
    public MeshRenderer bodyRenderer;
    public MeshRenderer hairRenderer;
    public MeshRenderer earsRenderer;

    void Start()
    {
        CharAvatar avatar = chm.avatar;
        if (avatar != null)
        {
            bodyRenderer.material = Resources.Load<Material>(avatar.baseMaterial);
            hairRenderer.material = Resources.Load<Material>(avatar.hair);
            earsRenderer.gameObject.SetActive(!string.IsNullOrEmpty(avatar.ears));
            if (!string.IsNullOrEmpty(avatar.ears))
            {
                earsRenderer.material = Resources.Load<Material>(avatar.ears);
            }
        }

        MrAnimator.SetPlayerModel(playerModel);
    }

    /// <summary>
    /// MrAnimator reports that it holds the model; nothing here waits on it.
    /// </summary>
    public static void UpdateAnimatorSet(bool isSet)
    {
    }
}
