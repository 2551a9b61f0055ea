/*
 * Drives one on-screen notification from creation to removal. Each of the three Create methods
 * fills the title, message and cached icon, adds one to the matching NotifyManager active count,
 * and sets an end time. Plain notifications expire after GameBoss.notifyTimeoutSec; button and big
 * ones are set a year out, so they stay until clicked. Update scales the panel to zero once the
 * end time passes and destroys it a second later. Every destroy path subtracts one from the same
 * count that creation raised, and certain titles get special click handlers and sounds from
 * NotifyTypeCheck.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class Notification : MonoBehaviour {

    public Image notifyIcon;
    public Text notifyTitle;
    public Text notifyMessage;
    public GameObject allTheThings;
    public Button notifyButton;

    private bool deepDebug;

    /// <summary>
    /// Update starts the scale-out once this time has passed. The close handlers move it to now, so
    /// removal follows about one second later.
    /// </summary>
    private DateTime notifyEnd;
    private bool scalingOut;
    /// <summary>
    /// Chooses which NotifyManager counter is changed. Only CreateBigNotification sets it to big,
    /// and it does so before IncreaseActiveCount so that the big count is the one raised.
    /// </summary>
    private string notifyType = "normal";
    private bool destroyOnSceneChange;

    void Update() {

        // destroy if set to go away between scenes
        if (SceneManager.GetActiveScene().name != GameBoss.sceneExplore && destroyOnSceneChange == true) {
            ReduceActiveCount();
            Destroy(gameObject);
        }

        // set existing notification to scale
        if (notifyEnd < DateTime.UtcNow && scalingOut == false) {
            gameObject.transform.DOScale(0, 0.5f);
            scalingOut = true;
            if (deepDebug) { Debug.Log("[Notification] notification scaling out"); }
        }

        // hide notification if 1 second after scaling started
        if (notifyEnd.AddSeconds(1) < DateTime.UtcNow && scalingOut == true) {
            ReduceActiveCount();
            Destroy(gameObject);
            if (deepDebug) { Debug.Log("[Notification] notification destroyed"); }
        }

    }

    public void CreateNotification(string title, string message, string icon) {
        
        notifyTitle.text = title;
        notifyMessage.text = message;
        if (!GameBoss.spriteObjects.ContainsKey(icon)) {
            Sprite sprite = Resources.Load <Sprite> (icon); 
            GameBoss.spriteObjects.Add(icon, sprite);
        }
        notifyIcon.sprite = GameBoss.spriteObjects[icon];

        // notification count
        IncreaseActiveCount();

        // set end time
        notifyEnd = DateTime.UtcNow.AddSeconds(GameBoss.notifyTimeoutSec);

        // button
        notifyButton.onClick.AddListener(JustClose);

        if (deepDebug) { Debug.Log("[Notification] notification created, title = " + title); }

    }


    public void CreateButtonNotification(string title, string message, string icon) {

        notifyTitle.text = title;
        notifyMessage.text = message;
        if (!GameBoss.spriteObjects.ContainsKey(icon)) {
            Sprite sprite = Resources.Load <Sprite> (icon); 
            GameBoss.spriteObjects.Add(icon, sprite);
        }
        notifyIcon.sprite = GameBoss.spriteObjects[icon];

        // notification count
        IncreaseActiveCount();

        // set end time
        notifyEnd = DateTime.UtcNow.AddYears(1);

        // button function depending on message type
        if (NotifyTypeCheck(title) == false) {
            notifyButton.onClick.AddListener(JustClose);
            destroyOnSceneChange = true;
        }

        if (deepDebug) { Debug.Log("[Notification] notification button created, title = " + title); }

    }

    public void CreateBigNotification(string title, string message, string icon) {

        notifyType = "big";

        notifyTitle.text = title;
        notifyMessage.text = message;
        if (!GameBoss.spriteObjects.ContainsKey(icon)) {
            Sprite sprite = Resources.Load <Sprite> (icon); 
            GameBoss.spriteObjects.Add(icon, sprite);
        }
        notifyIcon.sprite = GameBoss.spriteObjects[icon];

        // notification count
        IncreaseActiveCount();

        // set end time
        notifyEnd = DateTime.UtcNow.AddYears(1);

        // button function depending on message type
        if (NotifyTypeCheck(title) ==false) {
            notifyButton.onClick.AddListener(JustBigClose);
            destroyOnSceneChange = true;
        }        

        if (deepDebug) { Debug.Log("[Notification] big notification created, title = " + title); }

    }

    public void LevelUpClick() {

        // The object is removed at once instead of scaling out, so the active count has to be
        // lowered here.
        ReduceActiveCount();
        ExpMainMenu.instance.LevelUpButton();
        Destroy(gameObject);

    }

    public void AchievementClick() {

        ReduceActiveCount();
        Destroy(gameObject);
        MrAnimator.PlayerClap(true);

    }

    public void JustClose() {

        // Moving the end time to now hands removal to Update's one-second destroy check.
        // scalingOut is set so Update does not start the tween a second time.
        gameObject.transform.DOScale(0, 0.5f);
        notifyEnd = DateTime.UtcNow;
        scalingOut = true;

    }

    public void JustBigClose() {

        // Performs the same steps as JustClose. Which count is lowered later depends on
        // notifyType, not on which close method ran.
        gameObject.transform.DOScale(0, 0.5f);
        notifyEnd = DateTime.UtcNow;
        scalingOut = true;

    }

    private bool NotifyTypeCheck(string _title) {

        // Compares the title against the fixed level-up text and the localized achievement and
        // treasure titles. On a match it attaches that handler, plays the matching sound and
        // returns true, so the caller skips its default close handler.
        bool buttonCreated = false;

        // level up
        if (_title == "Level Up!") {
            notifyButton.onClick.AddListener(LevelUpClick);
            MrSound.instance.PlayLevelUp();
            destroyOnSceneChange = true;
            buttonCreated = true;
        }

        // achievement unlocked
        else if (_title == LocalizationManager.instance.GetLocalizedValue("achievementUnlocked")) {
            notifyButton.onClick.AddListener(AchievementClick);
            MrSound.instance.PlayAchievement();
            buttonCreated = true;
        }

        // treasure found
        else if (_title == LocalizationManager.instance.GetLocalizedValue("treasureNotify")) {
            notifyButton.onClick.AddListener(JustBigClose);
            MrSound.instance.PlayChestOpen();
            buttonCreated = true;
        }

        return buttonCreated;

    }


    /// <summary>
    /// Pairs with IncreaseActiveCount. Both read notifyType, so it must stay the same between
    /// creation and removal or the wrong counter is changed.
    /// </summary>
    private void ReduceActiveCount() {

        // reduce proper notification count
        if (notifyType == "big") {
            NotifyManager.instance.BigNotifyCountChange(-1);
        }
        else {
            NotifyManager.instance.NotifyCountChange(-1);
        }

    }

    private void IncreaseActiveCount() {

        // increase proper notification count
        if (notifyType == "big") {
            NotifyManager.instance.BigNotifyCountChange(1);
        }
        else {
            NotifyManager.instance.NotifyCountChange(1);
        }

    }

}
