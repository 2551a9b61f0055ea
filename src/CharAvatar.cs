using UnityEngine;

/// <summary>
/// The look of a character's model: its base mesh and material, hair and (for elves) ears, as
/// Resources paths.
/// </summary>
[System.Serializable]
public class CharAvatar
{
    public string baseMesh;
    public string baseMaterial;
    public string hair;
    public string ears;
}
