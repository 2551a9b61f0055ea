using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
// to control the analytics processes
using UnityEngine.Analytics;
using Facebook.Unity;

public class ExploreManager : MonoBehaviour {

	// singleton
	public static ExploreManager instance;

	// cared about touched objects
	public static string touchedObjectName;
	public static string touchedObjectTag;
    public static bool visibilitySet;
    public static CanvasGroup UICanvasGroup;

    // generic empty object to avoid null reference
    public GameObject emptyObject;

    public GameObject touchedObject;
	private bool activeTouch = false;
	private string popupMessage;
	private bool poppedUp = false;
	private bool timerNeeded = true;
	
	// variable to track when the last radius check was performed, and when the next should occur
	private System.DateTime nextCheck;

    // debug messages
    private bool deepDebug = false;

    // bool values to handle notifications
    private bool levelUp = false;
    private bool freeSpell = false;
    private bool freeCantrip = false;

    // values for combat timer
    private System.DateTime timerEnd;
    private System.TimeSpan timeLeft;

    // flags for notifications
    private bool motdChecked = false;
    private bool latestVersionCheck = false;

    // flags for loading panel
    private bool initialLoadPanel = false;
    private bool loadingPanelOn = false;

    // minimum count of mobs that should be nearby, creates magic number
    private int minimumNearbyMobs = GameCalc.IntDivRndUp(GameBoss.randomMobSpawnCount, 3);

	// note: if multiple mobs overlap in close proximity some may not be detected on touch
	// this will still result in the panel popping up
	// after the player has interracted with one mob of overlapping mobs, then walks away
	// an interaction with the next mob will complete correctly
	// just something to be aware of, doubt it will be noticed in casual play

	// UI Components
	public GameObject popupCanvas;
    public CanvasGroup uiCanvasGroup;
    public Text popupText;
	public GameObject okButton;
    public GameObject exploreButton;
    public Text exploreButtonText;
    public GameObject fightButton;
	public GameObject leaveButton;
	public GameObject mobVisibility;
	public GameObject interactionRange;
	public Slider playerHealth;
	public Slider playerXPtoLevel;
	public Text devInfoBox;
	public GameObject loadingPanel;
	public GameObject timerArea;
	public Text timerText;
	public Text timerTime;
	public Text panelText;

    // Explore Assets
    public GameObject hudCanvas;
    public GameObject mapObject;
    public GameObject uiCanvas;
    public GameObject exploreLight;
    public GameObject attributionCanvas;
    public GameObject exploreCamera;

	// grab the singleton instance
	void Awake ()
	{
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy (gameObject);
		}

		visibilitySet = false;
		popupCanvas.SetActive (false);

        // get the canvas group for the UI, and make sure it is on
        UICanvasGroup = uiCanvasGroup;
        UICanvasGroup.gameObject.SetActive(true);

        // activate the "Loading Map..." screen
        StartCoroutine (InitialLoadingTime (3.0f)); // show the placeholder area for a few seconds on initial load only

        // set mob visibility indicator if desired
        if (GameBoss.visibilityIndicator) {
			mobVisibility.GetComponent<MeshRenderer> ().enabled = true;
		}
	}

	/// <summary>
	/// Update runs the loading flag sync, first-load notices, the timer, touch popups, a
	/// once-a-minute status check, and then the level and spell notices, in that order.
	/// </summary>
	void Update() 
	{
        // set the loadingPanelOn flag, for other scripts to poll so SFX can be avoided
        if (loadingPanel.activeSelf && !loadingPanelOn)
        {
            loadingPanelOn = true;
        }
        if (!loadingPanel.activeSelf && loadingPanelOn)
        {
            loadingPanelOn = false;
        }

        // Scaling waits until mapScale is known (above zero) and then runs only once, since
        // visibilitySet blocks any later pass.
        if (!visibilitySet && GameBoss.mapScale > 0)
        {
            // Visibility radius, indicator, and wake-up radius of mobs
            // using data setup in GameBoss.cs and assigning to mob prefab in ExploreManager.cs
            // can remove mobs, and reduce physics calcs
            float _visibility = GameBoss.visibilityRadiusFt * GameCalc.feetToMeters * GameBoss.mapScale * 2f;
            // The tiny Y scale keeps the indicator a flat disc on the map.
            mobVisibility.transform.localScale = new Vector3(_visibility, 0.001f, _visibility);
            if (deepDebug)
            {
                Debug.Log("[EM] Visibility scale set to " + _visibility);
            }

            // same but for interaction range of player
            _visibility = GameBoss.interactionRadiusFt * GameCalc.feetToMeters * GameBoss.mapScale * 2f;
            interactionRange.transform.localScale = new Vector3(_visibility, 0.001f, _visibility);
            if (deepDebug)
            {
                Debug.Log("[EM] Interaction scale set to " + _visibility);
            }

            // set the visiblity flag to true
            visibilitySet = true;
        }

        // first load set some informatives then clear it, initial flag
        if (initialLoadPanel)
        {

            // check for recovery from walking, quick exit
            GameBoss.instance.CheckForRecovery();

            // update the various bits on the screen, clock, health, xp bar, mob count
            StatusUpdate();
            UpdateNearbyCount();

            // set next check to 1 minute
            nextCheck = System.DateTime.UtcNow.AddMinutes(1.0f);

            if (!latestVersionCheck)
            {
                // The version notice and the motd are only raised once NotifyManager is awake;
                // until then the flags stay false and both are tried again on a later frame.
                if (NotifyManager.GetIsAwake())
                {
                    bool flag_newerVersionAvailable = false;
                    // System.Version throws on an empty or malformed string, so both version
                    // strings have to be in a form like "1.2.3" before this runs.
                    System.Version _charVersion = new System.Version(GameBoss.characterVersion);
                    System.Version _prodVersion = new System.Version(GameBoss.currentProdVersion);
                    // check if on an older build and available version is different major/minor/build version
                    if (_charVersion.Major >= _prodVersion.Major)
                    {
                        if (_charVersion.Major > _prodVersion.Major || _charVersion.Minor >= _prodVersion.Minor)
                        {
                            if (_charVersion.Major > _prodVersion.Major || _charVersion.Minor > _prodVersion.Minor || _charVersion.Build >= _prodVersion.Build)
                            {
                                if (deepDebug) { Debug.Log("[EM] Install version (" + _charVersion.ToString() + ") is at or higher than prod version (" + _prodVersion.ToString() + ")"); }
                            }
                            else
                            {
                                flag_newerVersionAvailable = true;
                                if (deepDebug) { Debug.Log("[EM] Install version (" + _charVersion.ToString() + ") is lower build than prod version (" + _prodVersion.ToString() + ")"); }
                            }
                        }
                        else
                        {
                            flag_newerVersionAvailable = true;
                            if (deepDebug) { Debug.Log("[EM] Install version (" + _charVersion.ToString() + ") is lower minor version than prod version (" + _prodVersion.ToString() + ")"); }
                        }
                    }
                    else
                    {
                        flag_newerVersionAvailable = true;
                        if (deepDebug) { Debug.Log("[EM] Install version (" + _charVersion.ToString() + ") is lower major version than prod version (" + _prodVersion.ToString() + ")"); }
                    }
                    // if certain that prod is newer version, notify character
                    if (flag_newerVersionAvailable)
                    {
                        // create message of the day notification
                        NotifyManager.instance.AddNotificationButton("Hey There!", LocalizationManager.instance.GetLocalizedValue("newVersionAvailable"), GameBoss.motdNotifyIcon);

                        // send alert for time remaining
                        if (deepDebug) { Debug.Log("[EM] Notifying player of newer version available"); }
                    }
                    // set flag so we don't notify again
                    latestVersionCheck = true;

                }
            }

            // check and / or display message of the day
            if (!motdChecked)
            {
                if (NotifyManager.GetIsAwake())
                {
                    // The literal "nothing" marks that there is no message of the day to show.
                    if (GameBoss.motd != "nothing")
                    {
                        // create message of the day notification
                        NotifyManager.instance.AddNotificationButton("Hey There!", GameBoss.motd, GameBoss.motdNotifyIcon);
                    }
                    // set flag so we don't notify again
                    motdChecked = true;
                }
            }
            // Cleared once the version notice and the motd are both checked, so this block runs
            // again on later frames until NotifyManager is awake.
            initialLoadPanel = !latestVersionCheck || !motdChecked;
        }

        // check if combat timer needs to be shown
        if (GameBoss.isRaging || chm.pc.currentHP < chm.pc.maxHP)
        {
            timerNeeded = true;
            timerArea.SetActive(true);
        }
        else
        {
            timerNeeded = false;
            timerArea.SetActive(false);
        }

        // process combat timer if necessary
        if (timerNeeded)
        {

            if (GameBoss.isRaging)
            {
                // in raging
                timerText.text = "<b><i>Raging!</i></b>"; // rage doesn't auto-end, timer essentially acts as a cooldown then rage option is available again shows nothing
                // Rage end is rageStart plus rageDuration minutes; a null rageStart falls back to
                // the DateTime default, so that end lies far in the past and only the else branch
                // runs.
                timerEnd = GameBoss.rageStart.GetValueOrDefault();
                timerEnd = timerEnd.AddMinutes(GameBoss.rageDuration); // add the recovery delay
                if (timerEnd > System.DateTime.UtcNow) // still in the window
                {
                    timeLeft = timerEnd - System.DateTime.UtcNow;
                    // Under a minute left the time is shown in red; the format uses the Minutes
                    // and Seconds components, so 1 hour 5 minutes 3 seconds would show as 05:03.
                    if (timeLeft.TotalSeconds < 60)
                    {
                        timerTime.text = "<color=red>" + string.Format("{0:D2}:{1:D2}", timeLeft.Minutes, timeLeft.Seconds) + "</color>";
                    }
                    else
                    {
                        timerTime.text = string.Format("{0:D2}:{1:D2}", timeLeft.Minutes, timeLeft.Seconds);
                    }
                }
                else
                {
                    // Once the window has passed, pulling nextCheck to now makes the minute-gated
                    // block below run on this same frame, so recovery or rage end is applied
                    // without waiting up to a minute.
                    nextCheck = System.DateTime.UtcNow;
                }
            }
            else if (chm.pc.charStatus == "uncon")
            {
                // unconscious, unconscious status demands longer duration to be recovered passively
                timerText.text = "<i>Unconscious</i>";
                // charStatusStartTime is parsed with DateTime.Parse and compared to UtcNow, so it
                // has to be a UTC time string in a format the current culture can parse;
                // RestInOpen and StopResting write it with UtcNow.ToString().
                timerEnd = System.DateTime.Parse(chm.pc.charStatusStartTime);
                timerEnd = timerEnd.AddMinutes(GameBoss.unconRecoveryTime); // add the recovery delay
                if (timerEnd > System.DateTime.UtcNow) // still in the window
                {
                    timeLeft = timerEnd - System.DateTime.UtcNow;
                    timerTime.text = string.Format("{0:D2}:{1:D2}", timeLeft.Minutes, timeLeft.Seconds);
                }
                else
                {
                    nextCheck = System.DateTime.UtcNow;
                }
            }
            else if (chm.pc.charStatus != "normal")
            {
                // resting
                timerText.text = "Resting";
                System.DateTime _checkTime = System.DateTime.Parse(chm.pc.charStatusStartTime);
                // While still inside the first interval of resting, the countdown runs from the
                // rest start; after that it runs from the last recovery time, so each interval is
                // shown as its own countdown.
                if (_checkTime.AddMinutes(GameBoss.recoveryInterval) >= System.DateTime.UtcNow)
                {
                    timerEnd = System.DateTime.Parse(chm.pc.charStatusStartTime);
                }
                else // timeEnd will be a minute in the past but that is ok
                {
                    // charLastRecoveryTime has to hold a parseable time string here and in the
                    // recovering branch below, or DateTime.Parse throws inside Update.
                    timerEnd = System.DateTime.Parse(chm.pc.charLastRecoveryTime);
                }
                timerEnd = timerEnd.AddMinutes(GameBoss.recoveryInterval); // add the recovery delay
                if (timerEnd > System.DateTime.UtcNow) // still in the window
                {
                    timeLeft = timerEnd - System.DateTime.UtcNow;
                    timerTime.text = string.Format("{0:D2}:{1:D2}", timeLeft.Minutes, timeLeft.Seconds);
                }
                else
                {
                    nextCheck = System.DateTime.UtcNow;
                }
            }
            else if (chm.pc.currentHP < chm.pc.maxHP)
            {
                // recovering after combat because previous statuses didn't apply
                timerText.text = "Recovering";
                timerEnd = System.DateTime.Parse(chm.pc.charLastRecoveryTime);
                timerEnd = timerEnd.AddMinutes(GameBoss.recoveryInterval); // add the recovery delay
                if (timerEnd > System.DateTime.UtcNow) // still in the window
                {
                    timeLeft = timerEnd - System.DateTime.UtcNow;
                    timerTime.text = string.Format("{0:D2}:{1:D2}", timeLeft.Minutes, timeLeft.Seconds);
                }
                else
                {
                    nextCheck = System.DateTime.UtcNow;
                }
            }
        }

		// check for touch control and if something was touched
		if (activeTouch)
		{
			// make sure the panel should pop up, currently we shouldn't hit this with multi touch on
			if (poppedUp == false && !string.IsNullOrEmpty(touchedObjectTag))
			{
				// restet the popup message
				popupMessage = null;

				// check if the player is unconscious, this blocks all panels
				if (chm.pc.charStatus == "uncon")
				{
					popupMessage = LocalizationManager.instance.GetLocalizedValue("unconsciousCantDo");
					PopUpMessage(popupMessage);
				}
				// check if the touched object should pop up, using range check flag since too far away
				else if (RangeCheck(touchedObjectTag) == false)
				{
					// was too far away
					if (touchedObjectTag == "mob")
					{
                        string _monsterName = string.Empty;
					    if (chm.pc.knownMobs.Contains(touchedObject.GetComponentInChildren<GOData>().ShortName)) {
					        _monsterName = DataManager.instance.GetMobName(touchedObject.GetComponentInChildren<GOData>().ShortName);
                        } else
					    {
					        _monsterName = LocalizationManager.instance.GetLocalizedValue("creature");
                        }
                        popupMessage = string.Format(LocalizationManager.instance.GetLocalizedValue("mobTooFar"), _monsterName);
						PopUpMessage(popupMessage);
					}
					else if (touchedObjectTag == "npc")
					{
						popupMessage = LocalizationManager.instance.GetLocalizedValue("npcTooFar");
						PopUpMessage(popupMessage);
					}
					else if (touchedObjectTag == "treasure")
					{
						popupMessage = LocalizationManager.instance.GetLocalizedValue("treasureTooFar");
						PopUpMessage(popupMessage);
					}
                    else if (touchedObjectTag == "town")
                    {
                        popupMessage = LocalizationManager.instance.GetLocalizedValue("townTooFar");
                        PopUpMessage(popupMessage);
                    }
                    else
					{
						// something else - inform the user who is usually confused why nothing happened
						popupMessage = LocalizationManager.instance.GetLocalizedValue("cantDo");
						PopUpMessage(popupMessage);
						ClearTouchedObject();
					}
				}
				// not unconscious, touched object exists and close, everything set so popup an alert
				else if (touchedObjectTag == "npc")
				{
					popupMessage = LocalizationManager.instance.GetLocalizedValue("npcDiscovery");
					ExploreMessage(popupMessage, "Investigate");
					if (deepDebug) { Debug.Log("[EM] offering to investigate campsite"); }
				}
				// is close and is a town
				else if (touchedObjectTag == "town")
				{
					popupMessage = LocalizationManager.instance.GetLocalizedValue("townDiscovery");
					ExploreMessage(popupMessage, "Enter");
					if (deepDebug) { Debug.Log("[EM] offering to enter town"); }
				}
				// not unconscious a close, but a resting status is set
				else if (chm.pc.charStatus == "restopen" || chm.pc.charStatus == "restinn")
				{
					popupMessage = LocalizationManager.instance.GetLocalizedValue("restingCantDo");
					PopUpMessage(popupMessage);
				}
				// not unconscious or resting, touched object exists and close, everything set so popup an alert
				else if (touchedObjectTag == "mob") 
				{
                    string _monsterName = string.Empty;
                    string _monsterThreat = string.Empty;
                    if (chm.pc.knownMobs.Contains(touchedObject.GetComponentInChildren<GOData>().ShortName))
                    {
                        _monsterName = DataManager.instance.GetMobName(touchedObject.GetComponentInChildren<GOData>().ShortName);
                    }
                    else
                    {
                        _monsterName = LocalizationManager.instance.GetLocalizedValue("creature");
                    }
                    int _monsterCR = DataManager.instance.GetMobCR(touchedObject.GetComponentInChildren<GOData>().ShortName);
                    // A CR of -1 means the creature could not be rated, and no threat text is
                    // shown. A CR below the player tier also leaves the threat text empty.
                    if (_monsterCR > -1)
                    {
                        int _playerTier = GameBoss.instance.GetPlayerTier();
                        // Worked example: at tier 2, CR 4 or more is very hard, CR 3 is hard, CR 2
                        // is fair.
                        if (_monsterCR > (_playerTier + 1))
                        {
                            _monsterThreat = LocalizationManager.instance.GetLocalizedValue("mobVeryHard");
                        }
                        else if (_monsterCR > _playerTier)
                        {
                            _monsterThreat = LocalizationManager.instance.GetLocalizedValue("mobHard");
                        }
                        else if (_monsterCR == _playerTier)
                        {
                            _monsterThreat = LocalizationManager.instance.GetLocalizedValue("mobFair");
                        }
                    }
					popupMessage = string.Format(LocalizationManager.instance.GetLocalizedValue("mobDiscovery"), _monsterName, _monsterThreat);
					FightMessage(popupMessage);
					if (deepDebug) { Debug.Log("[EM] offering to fight mob"); }
				}
				// close and is a treasure chest
				else if (touchedObjectTag == "treasure") 
				{
					popupMessage = LocalizationManager.instance.GetLocalizedValue("treasureDiscovery");
					ExploreMessage(popupMessage, "Open");
					if (deepDebug) { Debug.Log("[EM] offering to open treasure"); }
					// make pop up to interract and check if player wants to open item
				}
				else
				{
					// something else - inform the user who is usually confused why nothing happened
					popupMessage = LocalizationManager.instance.GetLocalizedValue("cantDo");
					PopUpMessage(popupMessage);
					ClearTouchedObject();
				}
			}
		}

		// checks to do only in explore scene, using a time limited approach to reduce processing and heat
		var _activeScene = SceneManager.GetActiveScene();
		// This block runs at most once a minute, and only in the explore scene, to keep per-frame
		// work and device heat down.
		if (_activeScene.name == GameBoss.sceneExplore && System.DateTime.UtcNow > nextCheck) {
			if (deepDebug) { Debug.Log("[EM] Running Check"); }

			// perform a check to see if a cloud save purchase was made, required to check status before / after Universal Cloud Save logic
			if (Purchaser.instance.GetPurchasePending())
            {
				Purchaser.instance.CompletePendingPurchase();
			}

			// check for nearby mob count and reduce (checks for far away mobs too)
			UpdateNearbyCount();

            // check if time to rage stop
            if (GameBoss.isRaging)
            {
                // check time
                if (deepDebug)
                { Debug.Log("[EM] Character is raging, rage started at: " + GameBoss.rageStart); }

                // This cast throws if rageStart is null, so rageStart has to be set whenever
                // isRaging is true.
                System.DateTime startTime = (System.DateTime)GameBoss.rageStart;
                if (startTime.AddMinutes(GameBoss.rageDuration) < System.DateTime.UtcNow)
                {
                    // stop raging
                    if (deepDebug) { Debug.Log("[EM] Attempting to stop character rage"); }
                    if (chm.StopCharacterRage())
                    {
                        if (deepDebug) { Debug.Log("[EM] Character rage stopped"); }
                        // popup message if still in explore
                        var _activeSceneB = SceneManager.GetActiveScene();
                        // The scene is read again because StopCharacterRage may have changed it;
                        // the rage-end popup is skipped if another popup is already open.
                        if (_activeSceneB.name == GameBoss.sceneExplore && !poppedUp)
                        {
                            this.PopUpMessage(LocalizationManager.instance.GetLocalizedValue("rageEnd"));
                        }
                    }
                }
            }
			
			// check for "recoveries" such as straight unconcious or after combat health restores
			var _activeSceneA = SceneManager.GetActiveScene();
			if (_activeSceneA.name == GameBoss.sceneExplore)
			{
				// check recovery as a status check
				GameBoss.instance.CheckForRecovery();

				// update the status on the explore screen
				StatusUpdate();
			}

            // set new future check time
			nextCheck = System.DateTime.UtcNow.AddMinutes(1.0f); // add a minute, usage is very low, character status checks and some item interactions thus far
			if (deepDebug)
			{
				Debug.Log("[EM] Check Complete, next check at " + nextCheck.ToString());
			}
		}
			
		// no poll necessary for level up, the below is for the notify level up flag, followed by level up message
		// initial message for levelling up
		if (levelUp)
		{
			// notify the player of leveling up
			NotifyManager.instance.AddBigNotification("Level Up!", string.Format(LocalizationManager.instance.GetLocalizedValue("levelUpNotify"), chm.pc.charName, (chm.pc.charLevel + 1)), GameBoss.levelupNotifyIcon);
			if (deepDebug)
			{
				Debug.Log("[EM] Notifying player of level advancement");
			}

			// reset the level to increase flag
			levelUp = false;
			if (deepDebug)
			{
				Debug.Log("[EM] levelUp flag set to FALSE");
			}
		}
		
		// no poll necessary for free spell, the below is for the notify free lvl 1 spell flag, followed by free lvl 1 spell message
		var _activeSceneC = SceneManager.GetActiveScene();
		// Spell notices wait until the loading panel is gone and no popup is open; the flag stays
		// set so the notice is retried on a later frame.
		if (freeSpell && !loadingPanelOn)
		{
			// only notify while still on the explore screen
			if (_activeSceneC.name == GameBoss.sceneExplore)
			{
				// check series of steps to get spell we have
				string _notifySpellLevel = LocalizationManager.instance.GetLocalizedValue("freeSpellNotify");
				// if not poppedup might be in a combat
				if (!poppedUp)
				{
					PopUpMessage(_notifySpellLevel);
					freeSpell = false;
				}
			}
		}
		
		// no poll necessary for free lvl 0 spell, the below is for the notify free lvl 0 spell flag, follow by free lvl 0 spell message
		var _activeSceneD = SceneManager.GetActiveScene();
		if (freeCantrip && !loadingPanelOn)
		{
			// only notify while still on the explore screen
			if (_activeSceneD.name == GameBoss.sceneExplore)
			{
				// check series of steps to get spell we have
				string _notifySpellLevel = LocalizationManager.instance.GetLocalizedValue("freeCantripNotify");
				// if not poppedup might be in a combat
				if (!poppedUp)
				{
					PopUpMessage(_notifySpellLevel);
					freeCantrip = false;
				}
			}
		}
	}

	private bool RangeCheck(string _tagName)
	{
		bool _withinRange = false;

        // special case for towns since they are a different script set
        if (_tagName == "town")
        {
            // Towns carry GOTownData and not GOData, so they need their own lookup; either lookup
            // throws if the component is missing.
            _withinRange = touchedObject.GetComponentInChildren<GOTownData>().isInRange;
        }
        else
        {
            _withinRange = touchedObject.GetComponentInChildren<GOData>().isInRange;
        }

        return _withinRange;
	}
	
	// public accessor to flag to know when a loading panel is on for network protection
	public bool GetLoadingPanelState() {
		return loadingPanelOn;
	}
	
	// public switch for explore camera itself, to reduce heat when not on the explore screen
	public void SetSceneCamera(bool _state) {
		this.exploreCamera.SetActive(_state);
	}

	public void UpdateNearbyCount()
	{
		int currentMobCount = 0;

		// player center coordinates, player object is always at 0,0,0
		Vector3 originPoint = GameObject.Find("Player").transform.position;
		if (deepDebug)
		{
			Debug.Log("[EM] UpdateNearbyCount - originPoint = " + originPoint.ToString());
		}

		// calculated spawn radius of player, scaled to the mapbox map scale
		float _visibility = (GameBoss.randomSpawnRadiusFt * GameCalc.feetToMeters) * GameBoss.mapScale;

		// scan for based on stored radius
		Collider[] hitColliders = Physics.OverlapSphere(originPoint, _visibility);
		// Only colliders tagged "mob" are counted; a mob with more than one collider in range
		// would be counted more than once.
		for (int i = 0; i < hitColliders.Length; i++)
		{
			if (hitColliders[i].gameObject.tag == "mob")
			{
				// is a mob, increment counter
				currentMobCount++;
			}
		}

		// update the visual count
		devInfoBox.text = string.Format(LocalizationManager.instance.GetLocalizedValue("nearbyCreatures"), currentMobCount);

        // if the currentMobCount is less than the required number, and dwelling time is up, then accelerate spawn time
        if (currentMobCount <= minimumNearbyMobs && !MrAnimator.GetIsRunning())
        {
            // reduce time, quicker spawn, but don't change dwellingTime due to purchases impacts, and don't reset because it took a while to load
            SpawnController.SetNextSpawn(3);
            if (deepDebug)
            {
                Debug.Log("[EM] UpdateNearbyCount - mob count less than minimumNearbyMobs, accelerating spawn time");
            }
        }	
	}
	
	public void LoadingPanel(bool panelState)
	{
		if (panelState)
		{
			loadingPanel.SetActive(true);
		}
		else
		{
			loadingPanel.SetActive(false);
		}
	}

	// the explore scene has main screen elements behind it that can throw problematic collisions, adding a safety delay for the loading minup time
	public void TimedLoadingPanel(float _time) {
		StartCoroutine (LoadingPanelTime (_time));
	}

	// calls a transition screen to help mask that data transition is not instance, also used for brief out of combat delay
	public void ReturnFromCombat(string _anim) {
		panelText.text = "loading map...";
		float _time = 1.0f;
		// An empty _anim gives a plain timed panel; with a value, the animation plays after the
		// panel closes.
		if (_anim != string.Empty) {
			StartCoroutine (LoadingPanelTimeAnimation (_time, _anim));
		} else {
			StartCoroutine (LoadingPanelTime (_time));
		}

    }

    public void CheckEarnAchievement()
    {
        // check for new badges

        // check the different badges available to the character     
        for (int i = 0; i < DataManager.awardData.items.Count; i++)
        {
            if (DataManager.awardData.items[i].standardCheck) // ignore if the badge does not utilize the standard checking process
            {                
                var _currentRankIndex = 0;
                var _checkRankIndex = 0;
                var _checkValue = 0;
                var _qualifyAward = false;
                // get the shortname for the badge
                string _awardShortName = DataManager.awardData.items[i].awardShortName;
                // get the count of ranks
                var _awardRankCount = DataManager.instance.GetAwardRankCount(_awardShortName);

                // get the character awards, check short name against the one being looped, if there is a match, grab the rank
                for (int d = 0; d < chm.award.Count; d++)
                {
                    if (chm.award[d].awardShortName == _awardShortName)
                    {
                        // If the character has no entry for this badge, the rank index stays 0, so
                        // rank 1 is the one checked.
                        _currentRankIndex = chm.award[d].awardRank; // this number is the same as the array index for the rank
                        break;
                    }
                }
                // is current rank index less than counter
                if (_currentRankIndex < _awardRankCount)
                {
                    // we can increment the inde by one for the check
                    _checkRankIndex = _currentRankIndex + 1;
                    // get the array index for the next rank (same as rank for badges, but not achievements for example)
                    int _rankArrayIndex = DataManager.instance.GetAwardRankIndex(_awardShortName, _checkRankIndex);
                    if (_rankArrayIndex != -1)
                    {
                        // loop the required item/ record matches and compare against current value
                        _qualifyAward = true; // start true,
                        // Every requirement must be met; one value below its target is enough to
                        // fail, and the loop keeps going over the rest.
                        foreach (KeyValuePair<string, int> _rankReq in DataManager.awardData.items[i].awardRanks[_rankArrayIndex].rankReqs)
                        {
                            // get current value from character
                            _checkValue = 0;
                            // TryGetValue leaves _checkValue at 0 when the record key is missing,
                            // so a missing key counts as zero progress.
                            chm.record.TryGetValue(_rankReq.Key, out _checkValue); // this is a lazy method of getting items out of a dictionary

                            // check the qualifying criteria and if it fails then do not qualify (but continue to loop, in case a rankreq was contributed to unnecessarily)
                            if (_checkValue < _rankReq.Value)
                            {
                                _qualifyAward = false;
                            }
                        }
                    } 
                }
                // if qualified, set next badge in character and alert

                if (_qualifyAward)
                {
                    string _badgeEarned = chm.AdjustAchievement(_awardShortName, _checkRankIndex);

                    // messages to inform player of earning a badge, need some nuance since may be one of the very first messages character receives
                    string _earnedMessage = string.Empty;
                    if (!DataManager.awardData.items[i].useRankName)
                    {
                        _earnedMessage = string.Format(LocalizationManager.instance.GetLocalizedValue("achievementNotify"), _checkRankIndex, _awardShortName.ToUpper());
                    }
                    else
                    {
                        _earnedMessage = string.Format(LocalizationManager.instance.GetLocalizedValue("achievementRankNotify"), DataManager.instance.GetAwardTitle(_awardShortName, _checkRankIndex).ToUpper());
                    }

                    // "fail" from AdjustAchievement means nothing is shown; any other non-empty
                    // text is added to the message.
                    if (_badgeEarned != "fail")
                    {
                        if (_badgeEarned != string.Empty)
                        {
                            _earnedMessage += "\n\n" + _badgeEarned;
                        }
                        NotifyManager.instance.AddBigNotification(LocalizationManager.instance.GetLocalizedValue("achievementUnlocked"), _earnedMessage, DataManager.instance.GetAwardRankImage(i, _checkRankIndex));
                    }
                }
           
            }
        }
    }

    // utility to despawn gameobjects close at hand
    private void CleanupSpawnedGO()
    {
        // player center coordinates, player object is always at 0,0,0
        Vector3 originPoint = GameObject.Find("Player").transform.position;
        if (deepDebug)
        {
            Debug.Log("[EM] CleanupSpawnedGO - originPoint = " + originPoint.ToString());
        }

        // 3218.688 is two miles in meters, multiplied by the "map scale" used to size the mapbox map
        // mapscale is determined at startup
        float _visibility = 3218.688f * GameBoss.mapScale;

        // scan for based on stored radius
        Collider[] hitColliders = Physics.OverlapSphere(originPoint, _visibility);
        for (int i = 0; i < hitColliders.Length; i++)
        {
            // should not remove if mob - mobs should only remove by killing the mob or the data model removing them
            if (hitColliders[i].gameObject.tag == "mob")
            {
            }
            else if (hitColliders[i].gameObject.tag == "npc")
            {
            }
        }
    }

	// StatusUpdate to set the actual UI elements showing certain things at the bottom
	// processing just to display values on the UI
	public void StatusUpdate() {
		// player health on the bottom info panel
		playerHealth.value = GameCalc.IntDivPct(chm.pc.currentHP, chm.pc.maxHP);

		// xp to level up bar
		if (chm.pc.charLevel == GameBoss.maxLevel) {
			// max level
			playerXPtoLevel.value = 0f;
		} else {
			// XP progress is measured within the current level only. For example, with level
			// thresholds of 300 and 900 and 600 XP, the bar reads (600-300)/(900-300).
			var _previousXP = GameBoss.instance.XPforLevel (chm.pc.charLevel);
			var _nextXP = GameBoss.instance.XPforLevel (chm.pc.charLevel + 1);
			playerXPtoLevel.value = GameCalc.IntDivPct(chm.pc.charXP - _previousXP, _nextXP - _previousXP);
		}
	}
	
	// wrapper function for level up flag to centralize management and shortcut calls 
	public void UpdateLevelUpState()
	{
        // Hard calculation, pass through to GameBoss and set flag
        this.levelUp = GameBoss.instance.CheckLevelUp();
		if (deepDebug)
		{
			Debug.Log("[EM] Checked Level Up - levelUp flag set to " + levelUp.ToString().ToUpper());
		}
	}

	// triggered when touch screen occurs, sets the object tag for later consumption
	public void SetTouchedObject(GameObject touchObject)
	{
		// make sure the touch is a tagged object of interest, also cancels a multi touch issue
		if (touchObject.tag == "mob" || touchObject.tag == "treasure" || touchObject.tag == "town" || touchObject.tag == "npc")
		{
			touchedObjectName = touchObject.name;
			touchedObjectTag = touchObject.tag;
			touchedObject = touchObject;
			if (deepDebug)
			{
				Debug.Log("[EM] touched object name: " + touchedObjectName + " tag = " + touchedObjectTag);
			}
			if (!activeTouch)
			{
				activeTouch = true;
			}
		}
	}

	// used to empty out the flag if an area of the screen is touched that is not a tagged object
	public void ClearTouchedObject() 
	{
		touchedObjectName = string.Empty;
		touchedObjectTag = string.Empty;
		// emptyObject stands in for "nothing touched", so touchedObject is not left null.
		touchedObject = emptyObject;
		activeTouch = false;
	}

	// function to turn off explore camera, or turn it back on
	public void ExploreDark(string requestOnOff) {
		if (requestOnOff == "off") {
            // The explore scene's objects are only hidden when V2 combat is used; the UI input and
            // touch are switched in both cases.
            if (GameBoss.useV2Combat)
            {
                hudCanvas.SetActive(false);
                mapObject.SetActive(false);
                uiCanvas.SetActive(false);
                attributionCanvas.SetActive(false);
                exploreLight.SetActive(false);
            }
            // this is to move input from explore scene to the combat scene
            // turn off the UI 
            UICanvasGroup.interactable = false;
            TouchManager.TouchOnOff ("off");
		} else if (requestOnOff == "on") {

            if (GameBoss.useV2Combat)
            {
                hudCanvas.SetActive(true);
                mapObject.SetActive(true);
                uiCanvas.SetActive(true);
                attributionCanvas.SetActive(true);
                exploreLight.SetActive(true);
            }
            // this is to move input from the combat scene back to the explore scene
            // turn on the UI 
            UICanvasGroup.interactable = true;
            TouchManager.TouchOnOff ("on");
		}
	}

	// delete a non-combat object
	public static void RemoveMob(string mobObjectName)
    {
        // This is a static method, so it reads the debug flag from the singleton; it will throw if
        // instance is not set.
        bool deepDebug = ExploreManager.instance.deepDebug;
        
        if(GameObject.Find(mobObjectName) == null || GameObject.Find(mobObjectName).name == null || GameObject.Find(mobObjectName).name == string.Empty)
        {
            if (deepDebug)
            {
                Debug.Log("[EM] Couldn't find object with name of " + mobObjectName + " to destroy!");
            }
        }
        else
        {
            // Destroy takes effect at the end of the frame, so Find below still returns the object
            // on this same frame.
            Destroy(GameObject.Find (mobObjectName));

            // centralized removal process
            SpawnMob2.instance.ChangeGeoMobStatus(mobObjectName, "inactive");

            if (deepDebug)
            {
                Debug.Log("[EM] Destroyed GameObject " + GameObject.Find(mobObjectName).name + " for Mob " + mobObjectName);
            }
        }
	}

	public void UpdateFSpell(bool flag) {
		// used by the recovery process to turn flag on for a level 1 spell notification only
		if (flag) {
			freeSpell = true;
		}
	}
	
	public void UpdateFCantrip(bool flag) {
		// used by the recovery process to turn flag on for a level 0 spell notification only
		if (flag) {
			freeCantrip = true;
		}
	}

	// call the uncontrolled combat scene to add as an overlay, wait for loading to progress so we don't miss errors
	private IEnumerator LoadMobToGameBoss() {
		panelText.text = "loading combat...";
		loadingPanel.SetActive(true);
		popupCanvas.SetActive(false);
		ExploreDark ("off");
		// combat mob handling for passing to the combat scene
		GameBoss.instance.SetCombatMob(touchedObject);
		// Each wait loop yields one frame at a time. The order is: mob handed to GameBoss, then
		// the combat scene loaded, then CombatManager awake, and only then combat starts.
		while (GameBoss.instance.GetIsCombatMobLoaded() == false) {
			yield return null;
			if (deepDebug) { Debug.Log("[EM] waiting for combat mob to load to GameBoss"); }
		}
		
		// check if scene already loaded and don't re-load it, multi touch issue would do this otherwise
		var _combatScene = SceneManager.GetSceneByName(GameBoss.sceneCombat);
		// The load is skipped if the combat scene is already loaded, so a repeated Fight tap does
		// not add a second copy.
		if (_combatScene.isLoaded == false) {
			// this not only adds the scene (behind / under the currently active scene), but also hides the previoius scene's UI
			// but, touch control still seems to interact with the explore screen beneath the combat screen
			SceneManager.LoadScene(GameBoss.sceneCombat, LoadSceneMode.Additive);
		}
		// wait for the scene to be done loading
		while (SceneManager.GetSceneByName(GameBoss.sceneCombat).isLoaded == false)
		{
			yield return null;
			if (deepDebug) { Debug.Log("[EM] waiting for combat scene to be loaded"); }
		}
        while (CombatManager.instance.GetIsAwake() == false)
        {
            yield return null;
            if (deepDebug) { Debug.Log("[EM] waiting for CombatManager to be awake"); }
        }
        CombatManager.instance.StartNewCombat();
		// stop the music - relocated to ensure slightly behind visual load, and probably could relocate to explore exit
		MrSound.instance.PauseMusic();
		// reset the popupflag and touch variables
		poppedUp = false; 
		ClearTouchedObject();
	}

	// fancy inital loading obfuscation until first screen read, via a timer and relevant canvas element
	// needed to keep the next loading panel in synnc so it basically acts like the first is still up
	private IEnumerator InitialLoadingTime(float _time) {
		panelText.text = "loading map...";
		loadingPanel.SetActive (true);
		yield return new WaitForSeconds (_time);
		loadingPanel.SetActive (false);

		// set the flag for when the initial loading screen closes and it is safe to switch from loading to map screen
		// use a special flag since other code calls this function and will toggle the panel off / on, but the below is a one time call
		if (!initialLoadPanel) {
			initialLoadPanel = true;
		}
	}

	// fancy loading screen to use between screens, needed so data elements refresh before the canvas elements named in them are shown
	private IEnumerator LoadingPanelTime(float _time) {
		loadingPanel.SetActive (true);
		yield return new WaitForSeconds (_time);
		loadingPanel.SetActive (false);
	}

	// fancy loading screen to use between screens, needed so data elements refresh before the canvas elements named in them are shown
	private IEnumerator LoadingPanelTimeAnimation(float _time, string _anim) {
		loadingPanel.SetActive (true);
		yield return new WaitForSeconds (_time);
		loadingPanel.SetActive (false);
		// play the animation after load
		if (_anim != string.Empty) {
			if (_anim == "victory") {
				MrAnimator.PlayerCelebrate (true);
			}
		}
	}

	// function to open a treasure chest and hand out its contents
	private void OpenTreasure(string objectId) {
		// track the treasure notification
		string _notifyMessage = string.Empty;
        // track the analytic, standardizing the value to use
        string _gotItem = string.Empty;
		// get the outcome of the treasure chest
		int _treasureType = GameCalc.DiceRoll(1, 3, 0);
		// 1 player gets gold, 2 lower value item (~50% of shop value), 3 get generalized higher value item
		if (_treasureType == 1) {
			// get some gold
			int dropGold = GameCalc.DiceRoll(1, 15, 20);
			_gotItem = "gold";
			if (deepDebug) {
				Debug.Log ("[EM] Treasure Chest had " + dropGold + " gold");
			}
			// give player gold
			chm.pc.charGold = chm.pc.charGold + dropGold;
			// creat notification
			_notifyMessage = string.Format(LocalizationManager.instance.GetLocalizedValue("treasureFoundGold"), dropGold);
		}
		else if (_treasureType == 2) {
			// get random shop item
			// count items
			var shopItemCount = DataManager.shopData.items.Count;
			// pick random index
			int _randomIndex = GameCalc.DiceRoll(1, shopItemCount, 0) - 1;
			var shopItem = DataManager.shopData.items[_randomIndex];
			if (deepDebug) {
				Debug.Log ("[EM] Treasure Chest had " + shopItem.itemShortName);
			}
			_gotItem = shopItem.itemShortName;
			chm.AdjustInventoryByShortName(shopItem.itemShortName, 1);
			// creat notification
			_notifyMessage = string.Format(LocalizationManager.instance.GetLocalizedValue("treasureFoundShopItem"), shopItem.itemName);
		}
		else {
			// find non magic items
			List <string> dropCandidates = DataManager.instance.NonMagicItemDropByMinMaxRarity ("rare", "uncommon");
			// If there are no candidates, nothing is given and _gotItem and the message stay
			// empty.
			if (dropCandidates.Count > 0) {
				int _randomIndex = GameCalc.DiceRoll(1, dropCandidates.Count, 0) - 1;
				IAllItems _randomItem = DataManager.instance.GetItemByShortName (dropCandidates [_randomIndex]);
                _gotItem = _randomItem.GetShortName();
                if (deepDebug)
				{
					Debug.Log ("[EM] Treasure Chest had " + _gotItem);
				}
                chm.AdjustInventoryByShortName(_gotItem, 1);
				// creat notification
				_notifyMessage = string.Format (LocalizationManager.instance.GetLocalizedValue ("treasureFoundItem"), _gotItem);
			}
		}

		// send analytics, but only if needed and enabled
		if (GameBoss.unityAnalytics) {
			string eventName = "found treasure chest";
			var analyticsDictionary = new Dictionary<string, object>();
			analyticsDictionary.Add ("item", _gotItem);
			Analytics.CustomEvent (eventName, analyticsDictionary);
		}
        // custom app event sent to Facebook
        var eventParam = new Dictionary<string, object>();
        eventParam[AppEventParameterName.Description] = _gotItem;
        FB.LogAppEvent("treasureFound", null, eventParam);

        // update character details
        chm.record.totalTreasureFound++;
		// remove the object since affected player stash
		ExploreManager.RemoveMob (objectId);

		// save the character incase next action is a harsh exit
		chm.instance.SaveChar();

		// confirmatory notification
		NotifyManager.instance.AddBigNotification (LocalizationManager.instance.GetLocalizedValue ("treasureNotify"), _notifyMessage, "Icons/Loot/treasurechest");
	}

	// function to record the resting status open air or inn
	public void RestInOpen()
	{
		string _notifyMessage = null;

		// check character status
		if (chm.pc.charStatus == "normal")
		{
			// not resting, not unconscious, set restopen
			chm.pc.charStatus = "restopen";
			// Stored as a UTC string; the timer in Update parses this value back and compares it
			// with UtcNow.
			chm.pc.charStatusStartTime = System.DateTime.UtcNow.ToString();
			
			// save character
			chm.instance.SaveChar();

			_notifyMessage = LocalizationManager.instance.GetLocalizedValue("restInOpen");
		}
		else if (chm.pc.charStatus == "uncon")
		{
			// notify to not approach
			_notifyMessage = LocalizationManager.instance.GetLocalizedValue("unconsciousCantDo");
		}
		else
		{
			// already resting
			_notifyMessage = LocalizationManager.instance.GetLocalizedValue("alreadyResting");
		}
		// update the status indicator
		StatusUpdate();

		// confirmatory notification
		PopUpMessage(_notifyMessage);
	}

	// function to end the resting status open air or inn
	public void StopResting()
	{
		string _notifyMessage = null;

		// check character status
		if (chm.pc.charStatus == "restopen" || chm.pc.charStatus == "restinn")
		{
			// if still resting we need to apply any recovery incase still in the recovery window, quick recovery test
			GameBoss.instance.CheckForRecovery();

			// return status to standard
			chm.pc.charStatus = "normal";
			chm.pc.charStatusStartTime = System.DateTime.UtcNow.ToString();
				
			// save character
			chm.instance.SaveChar();

			// popup message
			_notifyMessage = LocalizationManager.instance.GetLocalizedValue("stopResting");
		}
		else
		{
			// already standing
			_notifyMessage = LocalizationManager.instance.GetLocalizedValue("stopRestingNotResting");
		}

		// update the status indicator
		StatusUpdate();

		// confirmatory notification
		PopUpMessage(_notifyMessage);
	}

	// open a popup panel with a message to player
	public void PopUpMessage(string popMessage)
	{
		// Each popup sets poppedUp and turns touch off, which blocks further touch popups until
		// one of the PopUp handlers closes it.
		poppedUp = true;
		TouchManager.TouchOnOff ("off");
		popupText.text = popMessage;
        okButton.SetActive(true);
        fightButton.SetActive(false);
        leaveButton.SetActive(false);
        exploreButton.SetActive(false);
        popupCanvas.SetActive (true);
	}

    public void FightMessage(string popMessage)
    {
        poppedUp = true;
        TouchManager.TouchOnOff("off");
        popupText.text = popMessage;
        okButton.SetActive(false);
        fightButton.SetActive(true);
        leaveButton.SetActive(true);
        exploreButton.SetActive(false);
        popupCanvas.SetActive(true);
    }

    public void ExploreMessage(string popMessage, string buttonText)
    {
        poppedUp = true;
        TouchManager.TouchOnOff("off");
        popupText.text = popMessage;
        exploreButtonText.text = buttonText;
        okButton.SetActive(false);
        fightButton.SetActive(false);
        leaveButton.SetActive(true);
        exploreButton.SetActive(true);
        popupCanvas.SetActive(true);
    }

	// close the explore popup with a result of OK
	public void PopUpOK()
	{
		popupCanvas.SetActive (false);
		TouchManager.TouchOnOff ("on");
		poppedUp = false;
		ClearTouchedObject();
	}

	// close the explore popup with a result of Fight
	public void PopUpFight()
	{
		// The popup is left open and poppedUp stays set; LoadMobToGameBoss hides the popup and
		// clears the flags once combat has started.
		StartCoroutine(LoadMobToGameBoss());
	}
	
	// close the explore popup with a result of retreat i.e. not now
	public void PopUpLeave()
	{
		popupCanvas.SetActive (false);
		TouchManager.TouchOnOff ("on");
		poppedUp = false;
		ClearTouchedObject();
	}

    public void PopUpExplore()
    {
        // touchedObject and its tag are read before ClearTouchedObject at the end, so the clear
        // has to stay last.
        TouchManager.TouchOnOff("on");
        poppedUp = false;
        // close the explore message
        popupCanvas.SetActive(false);
        // act on the touched object
        if (touchedObjectTag == "npc")
        {
            // set main menu
            ExpMainMenu.instance.BuildMainMenu();
            // build NPCScreen
            ExpMainMenu.instance.BuildNPCScreen(touchedObject);
        }
        else if (touchedObjectTag == "treasure")
        {
            OpenTreasure(touchedObjectName);
        }
        else if (touchedObjectTag == "town")
        {
            // consume the towndata from the touched object and send town data and town script to main menu
            // set main menu
            ExpMainMenu.instance.BuildMainMenu();
            
            ExpMainMenu.instance.BuildTownScreen(touchedObject.GetComponent<GOTownData>());
            // poll the earned town achievements
            chm.IncrementTownVisit(touchedObjectName);
        }
        ClearTouchedObject();
    }
}
