/*
 * On start, fills the attached UI Text with the manager's value for key.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour
{
    public string key;

    // Use this for initialization
    void Start()
    {
        Text text = GetComponent<Text>();

        text.text = LocalizationManager.instance.GetLocalizedValue(key);
    }

}
