using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Adds an EventSystem with a StandaloneInputModule to scenes that have none, so UI elements get
/// pointer and keyboard input.
/// </summary>
public class EventSystemSpawner : MonoBehaviour
{
    private void Start()
    {
        //spawn a event system if one does not exist
        EventSystem eventSystem = FindObjectOfType<EventSystem>();
        // Runs in Start, so an EventSystem created in any Awake is found first and none is
        // duplicated.
        if (eventSystem == null) {
            GameObject es = new GameObject("EventSystem");
            es.AddComponent<EventSystem>();
            es.AddComponent<StandaloneInputModule>();
        }
    }
}
