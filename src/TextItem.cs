/*
 * Writes a given string into the assigned UI Text component.
 */
using Parse;
using UnityEngine;
using UnityEngine.UI;

public class TextItem : MonoBehaviour
{

    public Text textItem;

    public void Setup(string thisText)
    {
        textItem.text = thisText;
    }

}
