/*
 * Shows a reusable modal dialog. Instance finds and caches the scene's ModalPanel. ModalMessage
 * rewires the three buttons to the caller's actions, sets the question text and picks which
 * buttons are visible; each button runs its caller action and then hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ModalPanel : MonoBehaviour {

    public Text question;
    public Button okButton;
    public Button cancelButton;
    public Button saveButton;
    public GameObject modalPanelObject;

    private static ModalPanel modalPanel;
    
    /// <summary>
    /// Searches the scene only while nothing is cached; if no panel is found it logs a message and
    /// returns null.
    /// </summary>
    public static ModalPanel Instance(){
        //check if modal panel is already available in scene
        if (!modalPanel) {
            modalPanel = FindObjectOfType(typeof(ModalPanel)) as ModalPanel;

            if (!modalPanel) {
                Debug.Log("There needs to be one active ModalPanel script on a GameObject in your scene");
            }
        }
        
        return modalPanel;
    }
    
    public void ModalMessage(string question, UnityAction okEvent, UnityAction cancelEvent, UnityAction saveEvent, int buttonState) {
        modalPanelObject.SetActive (true);

        // Listeners are cleared first so actions from an earlier dialog do not fire as well. The
        // close handler is added after the caller's action, so it runs second.
        okButton.onClick.RemoveAllListeners ();
        okButton.onClick.AddListener (okEvent);
        okButton.onClick.AddListener (CloseModalPanel);

        cancelButton.onClick.RemoveAllListeners ();
        cancelButton.onClick.AddListener (cancelEvent);
        cancelButton.onClick.AddListener (CloseModalPanel);

        saveButton.onClick.RemoveAllListeners ();
        saveButton.onClick.AddListener (saveEvent);
        saveButton.onClick.AddListener (CloseModalPanel);

        this.question.text = question;

        // A state of 1 shows only OK and 2 shows Cancel and Save; any other value leaves each
        // button as the previous dialog set it.
        if (buttonState == 1) {
            okButton.gameObject.SetActive(true);
            cancelButton.gameObject.SetActive(false);
            saveButton.gameObject.SetActive(false);
        }
        if (buttonState == 2) {
            okButton.gameObject.SetActive(false);
            cancelButton.gameObject.SetActive(true);
            saveButton.gameObject.SetActive(true);            
        }
    }

    void CloseModalPanel() {
        modalPanelObject.SetActive (false);
    }

}
