using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One cell of the grid screen. A "charavatar" cell shows an avatar picture; a tap makes it the
/// character's avatar, saves, and shows it on the character screen.
/// </summary>
public class GridItem : MonoBehaviour
{
    public Image gridIcon;
    public Button gridButton;

    private string gridType;
    private string gridValue;

    public void Setup(string _gridType, string _value)
    {
        gridType = _gridType;
        gridValue = _value;

        if (!GameBoss.spriteObjects.ContainsKey(gridValue))
        {
            Sprite sprite = Resources.Load<Sprite>(gridValue);
            GameBoss.spriteObjects.Add(gridValue, sprite);
        }
        gridIcon.sprite = GameBoss.spriteObjects[gridValue];

        gridButton.onClick.AddListener(HandleGridClick);
    }

    public void HandleGridClick()
    {
        if (gridType == "charavatar")
        {
            chm.pc.charAvatar = gridValue;
            chm.instance.SaveChar();
            ExpMainMenu.instance.CloseGridScreen();
            ExpMainMenu.instance.BuildCharInfoScreen();
        }
    }
}
