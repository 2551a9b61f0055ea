/*
 * Queues notification requests and spawns them as Notification objects under caps. Callers add
 * title, message and icon triples to one of three queues. Update spawns queued items only in the
 * explore scene, with the main menu closed and no loading panel showing, and only while the active
 * counts stay under their caps of three normal and one big. Big notifications are served first,
 * and while any big one is active the button and plain queues wait. Notification instances report
 * back through the two count methods, and the manager persists across scene loads as a singleton.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NotifyManager : MonoBehaviour {

    // singleton
    public static NotifyManager instance; 

    private bool deepDebug;

    public GameObject notifyMessagePrefab;
    public GameObject notifyMessageButtonPrefab;
    public GameObject notifyBigMessagePrefab;
    public GameObject notifyCanvas;
    public GameObject bigNotifyCanvas;

    /// <summary>
    /// These counts are raised by Notification when it is created and lowered when it is removed;
    /// the manager compares them with the caps.
    /// </summary>
    private int numNotificationActive;
    private int numBigNotificationActive;
    private int numNotificationMax = 3;
    private int numBigNotificationMax = 1;
    
    /// <summary>
    /// Each entry is a three-element array holding the title, the message and the icon resource
    /// path, in that order.
    /// </summary>
    private List<string[]> notifyQueue = new List<string[]>();
    private List<string[]> notifyButtonQueue = new List<string[]>();
    private List<string[]> notifyBigQueue = new List<string[]>();

    /// <summary>
    /// Static flag that stays true once any instance has run Awake; it is read through GetIsAwake.
    /// </summary>
    private static bool isAwake;
    
    // -----------------------------------------
    // ------------------ INIT -----------------
    // -----------------------------------------  

    void Awake() {

        // singleton
        if (instance == null) {
            // The first instance becomes the shared one; a later duplicate destroys its own
            // GameObject.
            instance = this;
        }
        else if (instance != this) {
            Destroy(gameObject);
        }        
        // Keeps the manager and its pending queues alive across scene changes.
        DontDestroyOnLoad(gameObject);
        isAwake = true;

    }

    // -----------------------------------------
    // ------------------ LOOP -----------------
    // -----------------------------------------

    void Update() {

        // debug
        if (deepDebug) {
            if (numBigNotificationActive > 0 || numNotificationActive > 0) {
                Debug.Log("[NM] BigActiveCount: " + numBigNotificationActive + ", NormalActiveCount: " + numNotificationActive);
            }
        }

        // if there are big notifications queued, and no other notifications showing, and in the right scene, show them next
        if (notifyBigQueue.Count > 0) {
            // Spawning waits while the menu is open or the loading panel shows, so queued items
            // are kept rather than dropped.
            if (SceneManager.GetActiveScene().name == GameBoss.sceneExplore && ExpMainMenu.instance.GetMenuOpen() == false && ExploreManager.instance.GetLoadingPanelState() == false) {
                for (int i = 0; i < notifyBigQueue.Count; i++) {

                    // show notification and remove from queue
                    if (numBigNotificationActive < numBigNotificationMax) {
                        string[] tempNotify = notifyBigQueue[i];
                        GameObject tempNotification = Instantiate(notifyBigMessagePrefab, bigNotifyCanvas.transform); 
                        Notification mn = tempNotification.GetComponent<Notification>();
                        mn.CreateBigNotification(tempNotify[0], tempNotify[1], tempNotify[2]);
                        MrSound.instance.Vibrate();
                        notifyBigQueue.RemoveAt(i);
                        if (deepDebug) { Debug.Log("[NotifyManager] big notification spawned from queue"); }
                    }

                }
            }
        }
           
        // if there are notification buttons queued, and no other notifications showing, and in the right scene, show them next
        if (numBigNotificationActive == 0) {
            if (notifyButtonQueue.Count > 0) {
                if (SceneManager.GetActiveScene().name == GameBoss.sceneExplore && ExpMainMenu.instance.GetMenuOpen() == false && ExploreManager.instance.GetLoadingPanelState() == false) {
                    for (int i = 0; i < notifyButtonQueue.Count; i++) {

                        // show notification and remove from queue
                        if (numNotificationActive < numNotificationMax) {
                            string[] tempNotify = notifyButtonQueue[i];
                            GameObject tempNotification = Instantiate(notifyMessageButtonPrefab, notifyCanvas.transform); 
                            Notification mn = tempNotification.GetComponent<Notification>();
                            mn.CreateButtonNotification(tempNotify[0], tempNotify[1], tempNotify[2]);
                            MrSound.instance.Vibrate();
                            notifyButtonQueue.RemoveAt(i);
                            if (deepDebug) { Debug.Log("[NotifyManager] notification button spawned from queue"); }
                        }

                    }
                }
            }
        }

        // if there are notifications queued, and no other notifications showing, and in the right scene & menu, show them next
        if (numBigNotificationActive == 0) {
            if (notifyQueue.Count > 0) {
                if (SceneManager.GetActiveScene().name == GameBoss.sceneExplore && ExpMainMenu.instance.GetMenuOpen() == false && ExploreManager.instance.GetLoadingPanelState() == false) {
                    for (int i = 0; i < notifyQueue.Count; i++) {

                        // show notification and remove from queue
                        if (numNotificationActive < numNotificationMax) {
                            string[] tempNotify = notifyQueue[i];
                            GameObject tempNotification = Instantiate(notifyMessageButtonPrefab, notifyCanvas.transform); 
                            Notification mn = tempNotification.GetComponent<Notification>();
                            mn.CreateNotification(tempNotify[0], tempNotify[1], tempNotify[2]);
                            MrSound.instance.Vibrate();
                            notifyQueue.RemoveAt(i);
                            if (deepDebug) { Debug.Log("[NotifyManager] notification spawned from queue"); }
                        }

                    }
                }
            }
        }

    }

    // -----------------------------------------
    // ------------- COUNT METHODS -------------
    // -----------------------------------------    
    
    public void NotifyCountChange(int change) {

        numNotificationActive += change;
        // The count is clamped at zero so that extra decrements cannot push it negative and let
        // more notifications spawn than the cap allows.
        if (numNotificationActive < 0) {
            numNotificationActive = 0;;
        }
        if (deepDebug) { Debug.Log("[NotifyManager] active notification count change, count now " + numNotificationActive); }

    }

    public void BigNotifyCountChange(int change) {

        numBigNotificationActive += change;
        if (numBigNotificationActive < 0) {
            numBigNotificationActive = 0;;
        }
        if (deepDebug) { Debug.Log("[NotifyManager] active big notification count change, count now " + numBigNotificationActive); }

    }

    // -----------------------------------------
    // --------------- NOTIFICATIONS -----------
    // -----------------------------------------       

    public void AddNotification(string title, string message, string icon) {

        // Only queues the request; nothing appears until Update finds the scene and UI in a
        // suitable state and a slot free.
        string[] notifyInfo = new string[]{title, message, icon};
        notifyQueue.Add(notifyInfo);
        if (deepDebug) { Debug.Log("[NotifyManager] notification added to queue, queue count now = " + notifyQueue.Count); }

    }

    public void AddNotificationButton(string title, string message, string icon) {

        string[] notifyInfo = new string[]{title, message, icon};
        notifyButtonQueue.Add(notifyInfo);
        if (deepDebug) { Debug.Log("[NotifyManager] notification added to button queue, queue count now = " + notifyButtonQueue.Count); }

    }

    public void AddBigNotification(string title, string message, string icon) {

        string[] notifyInfo = new string[]{title, message, icon};
        notifyBigQueue.Add(notifyInfo);
        if (deepDebug) { Debug.Log("[NotifyManager] big notification added to queue, queue count now = " + notifyBigQueue.Count); }

    }
    
    // -----------------------------------------
    // ------------------ OTHER  ---------------
    // -----------------------------------------  

    public static bool GetIsAwake() {
        // Lets other code check whether a manager has woken before using instance.
        return isAwake;
    }

}
