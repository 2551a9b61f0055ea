/*
 * Runs the exploration-mode menu layer of the game as a single MonoBehaviour: the main menu,
 * character info, equipment, inventory, spells, store, NPC and town screens, leaderboard, settings
 * and awards. Each screen follows a Build/Reset pair: Reset destroys the rows instantiated under a
 * content transform, and Build fills it again from the character held in chm and the tables in
 * DataManager. A Button method then activates the screen's GameObject. mainCanvas being active
 * marks the menu as open; while it is, touch input to the map is switched off through
 * TouchManager, and CloseButton2 steps back one screen at a time. currentNPC, currentTown and the
 * temple counters carry state between the screens opened from an NPC or a town.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Mapbox.Json;
using Facebook.Unity;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Collections;
using VoxelBusters.NativePlugins;

/// <summary>
/// Scene-wide menu controller reached through the static instance; every public method is either a
/// UI button handler or a builder that other scripts call before showing a screen.
/// </summary>
public class ExpMainMenu : MonoBehaviour {

	/// <summary>
	/// Set by the first Awake to run; any later copy destroys its own GameObject, so callers reach
	/// the surviving component through this field.
	/// </summary>
	public static ExpMainMenu instance = null; 

    //queries
    private List<Character> queryLeaderResult = null;
    /// <summary>
    /// True from the moment GetLeaderQueryResult starts the fetch until SetLeaderWaiting(false)
    /// clears it; the coroutine waits a frame at a time while it stays true.
    /// </summary>
    private bool queryLeaderWaiting;
    /// <summary>
    /// Read by FinishLeaderScreen to choose between drawing the leaderboard and showing the backend
    /// timeout message; set from outside through SetLeaderQueryTimeout.
    /// </summary>
    private bool queryLeaderTimeout;


    // properties for build temple/npc screens
    private GOData currentNPC = null;
    /// <summary>
    /// Set by BuildTownScreen and cleared by ResetTownScreen; the temple, weapon and magic buttons
    /// read it, so they work only while a town screen is open.
    /// </summary>
    private GOTownData currentTown = null;
    /// <summary>
    /// Hit points the player has chosen to buy at the temple; it is raised by HealUp or HealMax,
    /// lowered by HealDown, and set back to 0 after HealApply or when the temple screen is closed.
    /// </summary>
    private int templeHP = 0;
    /// <summary>
    /// Gold price of templeHP, recomputed every time templeHP changes as templeHP times
    /// templeHealGold times templeHealMultiplier, truncated to int.
    /// </summary>
    private int templeDonation = 0;


    /// <summary>
    /// Inspector references for every screen, text field and row prefab the builders below fill;
    /// each Reset method relies on its content object holding only generated rows.
    /// </summary>
    public CanvasGroup mainCanvasGroup;
	public GameObject mainCanvas;
	public GameObject mainMenu;
	public GameObject settingsMenu;
	public Text settingsSFXvolume;
	public Slider settingsSFXslider;
    public Toggle settingsSFXon;
    public Toggle settingsSFXvibrate;
    public Text settingsMusicvolume;
	public Slider settingsMusicslider;
    public Toggle settingsMusicon;
    public Toggle settingsCombatRollon;
    public GameObject inventoryMenu;
    public GameObject storeMenu;
    public GameObject useItemScreen;
    public GameObject useContent;
    public GameObject spellScreen;
    public Text spellScreenHeader;
    public GameObject spellScreenContent;
    public Text spellScreenFooter;
    public GameObject abilityScreen;
	public GameObject charInfoScreen;
	public GameObject restStartButton;
	public GameObject restStopButton;
	public GameObject listItemPrefab; // for textItem Prefab
	public GameObject listItemFramePrefab; // for selectItem Prefab
	public GameObject listItemNoDescPrefab;
    public GameObject listItemNoDescFramePrefab; // for selectItem Prefab
    public GameObject listItemStorePrefab;
	public GameObject listItemStoreNoFrame;
	public GameObject storeContent;
    public Text storeFooter;
    public Text storeHeader;
    public GameObject itemScreen;
    public GameObject itemScreenPrefab;
    public GameObject itemScreenFramePrefab;
    public GameObject itemScreenStorePrefab;
    public GameObject itemScreenFrameStorePrefab;
    public GameObject levelUpButton;
    public GameObject learnSpellsButton;
    public GameObject closeButton;
    public GameObject textItemPrefab;
    public GameObject charInfoContent;
    public Image charInfoAvatar;
    public Image charFrame;
    public Text charInfoName;
    public Text charInfoHP;
    public Text charInfoSP;
    public Text charInfoGold;
    public Text charInfoAC;
    public GameObject charInfoSpellbook;
    public GameObject charInfoAbilities;
    public GameObject equipScreen;
    public GameObject equipBodyContent;
    public GameObject equipPrimaryHandContent;
    public GameObject equipOffHandContent;
    public GameObject equipMagicItem1;
    public GameObject equipMagicItem2;
    public GameObject equipMagicItem3;
    public GameObject inventoryScreen;
    public GameObject inventoryContent;
    public GameObject selectItemScreen;
    public Text selectItemScreenHeader;
    public GameObject selectItemScreenContent;
    public GameObject npcScreen;
    public Text npcHeaderText;
    public Text npcStoryText;
    public Image npcImage;
    public Image npcFrame;
    public GameObject npcBuyButton;
    public GameObject npcSellButton;
    public GameObject npcSpellButton;
    public GameObject npcTrainButton;
    public GameObject gridScreen;
    public GameObject gridScreenContent;
    public Text gridScreenHeader;
    public GameObject gridItemPrefab;
    public GameObject justTextScreen;
    public Text justText;
	public GameObject listScreen;
    public GameObject listScreenContent;
    public Text listScreenHeader;
    public Text listScreenFooter;
    public Text listScreenCol3;
    public GameObject leaderPrefab;
	public Text versionInfo;
    public GameObject awardScreen;
    public GameObject awardGridPrefab;
    public GameObject awardGridContent;
    public GameObject townScreen;
    public GameObject townHealerButton;
    public Text townName;
    public Text townHealer;
    public Text townStory;
    public GameObject templeScreen;
    public Text templeName;
    public Text templeStory;
    public Text templeHPtoHeal;
    public Text templeCost;
    public Text townWeaponName;
    public Text townMagicName;
    public GameObject townMagicScreen;
    public Text townMagicStory;
    public Text townMagicHeader;
    public GameObject recoverCharButton;
    public GameObject increaseXPButton;
    public GameObject increaseGoldButton;
    public GameObject saveButton;
    public GameObject itemsButton;
    public GameObject devInfoButton;
    public GameObject localNotifyButton;



	// Use this for initialization
    public void Awake() {

		// Singleton guard: the first instance claims the static field, and any second copy in the
		// scene removes itself.
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy (gameObject);
		}

		// The menu starts hidden; OpenMainMenu, BuildNPCScreen or BuildTownScreen turn the canvas
		// on later.
		mainCanvas.SetActive (false);
		versionInfo.text = "v" + GameBoss.characterVersion;

    }


	// Update is called once per frame
    void Update() {

		// Each frame the menu is open, map touch input is forced back off if something switched it
		// on, so taps cannot reach the map under the menu.
		if (mainCanvas.activeSelf) {
			if (TouchManager.GetOnOff()) {
				TouchManager.TouchOnOff ("off");
			}
		}

    }


    /// <summary>
    /// Close handler that backs out of exactly one layer. The checks run in a fixed order, so a
    /// screen opened on top of another is tested before its parent, and the first active screen
    /// found is hidden and reset. For example, with the equip screen open over the inventory menu,
    /// the first press closes the equip screen and a second press closes the inventory menu.
    /// </summary>
    public void CloseButton2() {

        bool done = false;
        // The while loop runs once; each branch ends with break, which gives an early exit without
        // nested else blocks.
        while (!done) {
            if (itemScreen.activeSelf == true) {
                itemScreen.SetActive(false);
                ResetItemScreen();
                break;
            }
            if (justTextScreen.activeSelf == true) {
                justTextScreen.SetActive(false);
                justText.text = string.Empty;
                break;
            }
            if (spellScreen.activeSelf == true) {
                spellScreen.SetActive(false);
                ResetSpellScreen();
                break;
            }
            if (awardScreen.activeSelf == true) {
                awardScreen.SetActive(false);
                ResetAwardGrid();
                break;
            }
            if (gridScreen.activeSelf == true) {
                gridScreen.SetActive(false);
                ResetGridScreen();
                break;
            }
            if (selectItemScreen.activeSelf == true) {
                selectItemScreen.SetActive(false);
                ResetSelectItemScreen();
                break;
            }
            if (inventoryScreen.activeSelf == true) {
                inventoryScreen.SetActive(false);
                ResetInventoryScreen();
                break;
            }
            if (equipScreen.activeSelf == true) {
                equipScreen.SetActive(false);
                ResetEquipScreen();
                break;
            }
            if (useItemScreen.activeSelf == true) {
                useItemScreen.SetActive(false);
                break;
            }
            if (listScreen.activeSelf == true) {
                listScreen.SetActive(false);
                break;
            }
            if (storeMenu.activeSelf == true) {
                storeMenu.SetActive(false);
                break;
            }
            if (charInfoScreen.activeSelf == true) {
                charInfoScreen.SetActive(false);
                ResetCharInfoScreen();
                break;
            }
            if (inventoryMenu.activeSelf == true) {
                inventoryMenu.SetActive(false);
                break;
            }
            if (settingsMenu.activeSelf == true) {
                settingsMenu.SetActive(false);
                break;
            }
            // The NPC screen is a top level opened from the map, so closing it also hides the
            // canvas, clears the store, select-item and spell lists it filled, returns touch to
            // the map and forgets currentNPC.
            if (npcScreen.activeSelf == true) {
                npcScreen.SetActive(false);
                mainCanvas.SetActive(false);
                ResetStore();
                ResetSelectItemScreen();
                ResetSpellScreen();
                TouchManager.TouchOnOff("on");
                currentNPC = null;
                break;
            }
            if (townMagicScreen.activeSelf == true) {
                townMagicScreen.SetActive(false);
                break;
            }
            if (templeScreen.activeSelf == true) {
                templeScreen.SetActive(false);
                templeHP = 0;
                templeDonation = 0;
                break;
            }
            // Like the NPC screen, the town screen is opened straight from the map, so closing it
            // hides the whole canvas and hands touch back to the map.
            if (townScreen.activeSelf == true) {
                townScreen.SetActive(false);
                mainCanvas.SetActive(false);
                ResetTownScreen();
                TouchManager.TouchOnOff("on");
                break;
            }

            // With no sub-screen open, the press closes the menu itself; mainMenu is reactivated
            // first so it is already visible the next time the canvas is turned on.
            mainMenu.SetActive(true);
            mainCanvas.SetActive(false);
            TouchManager.TouchOnOff("on");
            break;

        }

    }

    /// <summary>
    /// Any value other than "on", including null, hides the close button.
    /// </summary>
    public void CloseButtonOnOff(string onOff) {
        if (onOff == "on") {
            closeButton.SetActive(true);
        } else {
            closeButton.SetActive(false);
        }
    }

    /// <summary>
    /// Hides every screen, mainCanvas included; it does not destroy generated rows, so screens
    /// still need their own Reset before they are rebuilt.
    /// </summary>
    public void CloseAllMenus() {
        mainMenu.SetActive(false);
        settingsMenu.SetActive(false);
        inventoryMenu.SetActive(false);
        charInfoScreen.SetActive(false);
        npcScreen.SetActive(false);
        storeMenu.SetActive(false);
        listScreen.SetActive(false);
        useItemScreen.SetActive(false);
        equipScreen.SetActive(false);
        inventoryScreen.SetActive(false);
        selectItemScreen.SetActive(false);
        gridScreen.SetActive(false);
        abilityScreen.SetActive(false);
        awardScreen.SetActive(false);
        spellScreen.SetActive(false);
        justTextScreen.SetActive(false);
        itemScreen.SetActive(false);
        mainCanvas.SetActive(false);
    }

    /// <summary>
    /// Setters used to report the state of the leaderboard fetch from outside this class.
    /// </summary>
    public void SetLeaderWaiting(bool status) {
        queryLeaderWaiting = status;
    }
    public void SetLeaderQueryTimeout(bool status) {
        queryLeaderTimeout = status;
    }
    /// <summary>
    /// The menu counts as open exactly when mainCanvas is active, the same test Update uses.
    /// </summary>
    public bool GetMenuOpen() {
        return mainCanvas.activeSelf;
    }



    // MAIN MENU
    //
	public void OpenMainMenu(){
		// BuildMainMenu closes all menus, mainCanvas included, so the main menu and canvas must be
		// activated after it, never before.
		BuildMainMenu ();
		TouchManager.TouchOnOff ("off");
        mainMenu.SetActive(true);
        mainCanvas.SetActive (true);
    }

    /// <summary>
    /// Brings the main menu back to its base state: all screens hidden, the level-up and
    /// learn-spell buttons hidden, and the rest and developer buttons chosen from current state.
    /// </summary>
    public void BuildMainMenu() {

        CloseAllMenus();

        levelUpButton.SetActive(false);
        learnSpellsButton.SetActive(false);

        // Both resting states show Stop and hide Start; any other status, unconscious included,
        // shows Start.
        if (chm.pc.charStatus == "restopen" || chm.pc.charStatus == "restinn") {
            restStopButton.SetActive(true);
            restStartButton.SetActive(false);
        } else {
            restStopButton.SetActive(false);
            restStartButton.SetActive(true);
        }

        // The seven developer buttons (recover, XP, gold, save, items, dev info, notification)
        // show only when GameBoss.devMode is set.
        if (GameBoss.devMode) {
            recoverCharButton.SetActive(true);
			increaseXPButton.SetActive(true);
			increaseGoldButton.SetActive(true);
			saveButton.SetActive(true);
			itemsButton.SetActive(true);
            devInfoButton.SetActive(true);
			localNotifyButton.SetActive(true);
        } else {
            recoverCharButton.SetActive(false);
            increaseXPButton.SetActive(false);
			increaseGoldButton.SetActive(false);
			saveButton.SetActive(false);
			itemsButton.SetActive(false);
            devInfoButton.SetActive(false);
			localNotifyButton.SetActive(false);
        }

    }

    /// <summary>
    /// Builds one equip row for each of the six slots: body, primary hand, off hand and three magic
    /// slots. An empty slot, null or empty string, shows "empty slot"; a filled one shows the
    /// stored item name. ResetEquipScreen runs first so rows from an earlier build do not stack up.
    /// </summary>
    public void BuildEquipScreen() {

        ResetEquipScreen();
        

        // build body
        if (chm.pc.bodyItem == string.Empty || chm.pc.bodyItem == null) {
            GameObject go = Instantiate(listItemNoDescFramePrefab, equipBodyContent.transform);
            ListItem script = go.GetComponent<ListItem>();
            script.SetupEquip("equip", "empty slot", "body");
        } else {
            GameObject go = Instantiate(listItemNoDescFramePrefab, equipBodyContent.transform);
            ListItem script = go.GetComponent<ListItem>();
            script.SetupEquip("equip", chm.pc.bodyItem, "body");
        }

        // build primary hand
        if (chm.pc.primaryHandItem == string.Empty || chm.pc.primaryHandItem == null) {

            // An empty hand slot shows "slot full" rather than "empty slot" when TotalWeaponHands
            // reports 2, since a two-handed weapon in the other hand also takes this one.
            if (GameBoss.instance.TotalWeaponHands() == 2) { // two-handed weapon is equipped
                GameObject go = Instantiate(listItemNoDescFramePrefab, equipPrimaryHandContent.transform);
                ListItem script = go.GetComponent<ListItem>();
                script.SetupEquip("equip", "slot full", "primaryHand");
            } else {
                GameObject go = Instantiate(listItemNoDescFramePrefab, equipPrimaryHandContent.transform);
                ListItem script = go.GetComponent<ListItem>();
                script.SetupEquip("equip", "empty slot", "primaryHand");
            }

        } else {
            GameObject go = Instantiate(listItemNoDescFramePrefab, equipPrimaryHandContent.transform);
            ListItem script = go.GetComponent<ListItem>();
            script.SetupEquip("equip", chm.pc.primaryHandItem, "primaryHand");
        }

        // build off hand
        if (chm.pc.offHandItem == string.Empty || chm.pc.offHandItem == null) {

            if (GameBoss.instance.TotalWeaponHands() == 2) { // two-handed weapon is equipped
                GameObject go = Instantiate(listItemNoDescFramePrefab, equipOffHandContent.transform);
                ListItem script = go.GetComponent<ListItem>();
                script.SetupEquip("equip", "slot full", "offHand");
            } else {
                GameObject go = Instantiate(listItemNoDescFramePrefab, equipOffHandContent.transform);
                ListItem script = go.GetComponent<ListItem>();
                script.SetupEquip("equip", "empty slot", "offHand");
            }

        } else {
            GameObject go = Instantiate(listItemNoDescFramePrefab, equipOffHandContent.transform);
            ListItem script = go.GetComponent<ListItem>();
            script.SetupEquip("equip", chm.pc.offHandItem, "offHand");
        }

        // magic item 1
        if (chm.pc.magicSlot1 == string.Empty || chm.pc.magicSlot1 == null) {
            GameObject go = Instantiate(listItemNoDescFramePrefab, equipMagicItem1.transform);
            ListItem script = go.GetComponent<ListItem>();
            script.SetupEquip("equip", "empty slot", "magicSlot1");
        } else {
            GameObject go = Instantiate(listItemNoDescFramePrefab, equipMagicItem1.transform);
            ListItem script = go.GetComponent<ListItem>();
            script.SetupEquip("equip", chm.pc.magicSlot1, "magicSlot1");
        }

        // magic item 2
        if (chm.pc.magicSlot2 == string.Empty || chm.pc.magicSlot2 == null) {
            GameObject go = Instantiate(listItemNoDescFramePrefab, equipMagicItem2.transform);
            ListItem script = go.GetComponent<ListItem>();
            script.SetupEquip("equip", "empty slot", "magicSlot2");
        } else {
            GameObject go = Instantiate(listItemNoDescFramePrefab, equipMagicItem2.transform);
            ListItem script = go.GetComponent<ListItem>();
            script.SetupEquip("equip", chm.pc.magicSlot2, "magicSlot2");
        }

        // magic item 3
        if (chm.pc.magicSlot3 == string.Empty || chm.pc.magicSlot3 == null) {
            GameObject go = Instantiate(listItemNoDescFramePrefab, equipMagicItem3.transform);
            ListItem script = go.GetComponent<ListItem>();
            script.SetupEquip("equip", "empty slot", "magicSlot3");
        } else {
            GameObject go = Instantiate(listItemNoDescFramePrefab, equipMagicItem3.transform);
            ListItem script = go.GetComponent<ListItem>();
            script.SetupEquip("equip", chm.pc.magicSlot3, "magicSlot3");
        }

    }

    /// <summary>
    /// Clears the rows under all six equip slot containers. Destroy in Unity only takes effect at
    /// the end of the frame, so childCount and the child indexes stay fixed while each loop runs
    /// and every child is reached.
    /// </summary>
    public void ResetEquipScreen() {

        // reset content
        if (equipBodyContent.transform.childCount > 0) {
            int numChildren = equipBodyContent.transform.childCount;
            for (int i = 0; i < numChildren; i++) {
                // Deferred destruction means the children still exist until the frame ends; code
                // that counts children straight after a reset in the same frame would still see
                // them.
                Destroy(equipBodyContent.transform.GetChild(i).gameObject);
            }
        }
        if (equipPrimaryHandContent.transform.childCount > 0) {
            int numChildren = equipPrimaryHandContent.transform.childCount;
            for (int i = 0; i < numChildren; i++) {
                Destroy(equipPrimaryHandContent.transform.GetChild(i).gameObject);
            }
        }
        if (equipOffHandContent.transform.childCount > 0) {
            int numChildren = equipOffHandContent.transform.childCount;
            for (int i = 0; i < numChildren; i++) {
                Destroy(equipOffHandContent.transform.GetChild(i).gameObject);
            }
        }
        if (equipMagicItem1.transform.childCount > 0) {
            int numChildren = equipMagicItem1.transform.childCount;
            for (int i = 0; i < numChildren; i++) {
                Destroy(equipMagicItem1.transform.GetChild(i).gameObject);
            }
        }
        if (equipMagicItem2.transform.childCount > 0) {
            int numChildren = equipMagicItem2.transform.childCount;
            for (int i = 0; i < numChildren; i++) {
                Destroy(equipMagicItem2.transform.GetChild(i).gameObject);
            }
        }
        if (equipMagicItem3.transform.childCount > 0) {
            int numChildren = equipMagicItem3.transform.childCount;
            for (int i = 0; i < numChildren; i++) {
                Destroy(equipMagicItem3.transform.GetChild(i).gameObject);
            }
        }

    }

    public void ResetSpellScreen() {
        // reset content
        if (spellScreenContent.transform.childCount > 0) {
            int numChildren = spellScreenContent.transform.childCount;
            for (int i = 0; i < numChildren; i++) {
                Destroy(spellScreenContent.transform.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Fills the spell screen in one of three modes. A caster with spell slots who knows no spells
    /// may pick only from spells costing one spell point; a caster with cantrip slots who knows no
    /// cantrips may pick only cantrips; otherwise every spell in the table is listed in table
    /// order. The first two lists are sorted by short name. Spell choice takes priority, so a
    /// character needing both sees cantrips only once a spell is known.
    /// </summary>
    public void BuildSpellScreen() {
        ResetSpellScreen();

        List<string> spellChoice = new List<string>();

        // The pick modes trigger only when the known count is exactly 0, so a character who has
        // learned one spell but still has free slots falls through to the full list.
        if (chm.pc.spellSlots > 0 && GameBoss.instance.SpellsKnown() == 0) { // spell(s) to pick!
            spellScreenHeader.text = LocalizationManager.instance.GetLocalizedValue("spellScreenPickSpell");
            // go through spell table and append to list... level 1 spells ONLY!
            for (int i = 0; i < DataManager.spellData.items.Count; i++) {
                if (DataManager.spellData.items[i].spellPoints == 1) {
                    spellChoice.Add(DataManager.spellData.items[i].itemShortName);
                }
            }
            spellChoice.Sort();
            for (int i = 0; i < spellChoice.Count; i++) {
                GameObject go = Instantiate(listItemFramePrefab, spellScreenContent.transform);
                ListItem script = go.GetComponent<ListItem>();
                script.Setup("exploreSpell", spellChoice[i], null);
            }

        } else if (chm.pc.cantripSlots > 0 && GameBoss.instance.CantripsKnown() == 0) { // cantrip(s) to pick!
            spellScreenHeader.text = LocalizationManager.instance.GetLocalizedValue("spellScreenPickCantrip");
            // go through spell table and append to list... cantrips ONLY!
            for (int i = 0; i < DataManager.spellData.items.Count; i++) {
                if (DataManager.spellData.items[i].isCantrip == true) {
                    spellChoice.Add(DataManager.spellData.items[i].itemShortName);
                }
            }
            spellChoice.Sort();
            for (int i = 0; i < spellChoice.Count; i++) {
                GameObject go = Instantiate(listItemFramePrefab, spellScreenContent.transform);
                ListItem script = go.GetComponent<ListItem>();
                script.Setup("exploreSpell", spellChoice[i], null);
            }

        } else {
            // The browse mode is not sorted; rows follow the order of DataManager.spellData.items.
            spellScreenHeader.text = LocalizationManager.instance.GetLocalizedValue("spellScreenDefault");
            for (int i = 0; i < DataManager.spellData.items.Count; i++) {
                GameObject go = Instantiate(listItemFramePrefab, spellScreenContent.transform);
                ListItem script = go.GetComponent<ListItem>();
                script.Setup("exploreSpell", DataManager.spellData.items[i].itemShortName, null);
            }
        }

        SetSpellScreenFooter();

    }

    /// <summary>
    /// Shows free slots as slots minus known, for spells and cantrips. For example 3 spell slots
    /// with 1 known and 2 cantrip slots with 2 known gives 2 and 0.
    /// </summary>
    public void SetSpellScreenFooter() {
        spellScreenFooter.text = string.Format(LocalizationManager.instance.GetLocalizedValue("playerSpellSlots"), (chm.pc.spellSlots - GameBoss.instance.SpellsKnown()), (chm.pc.cantripSlots - GameBoss.instance.CantripsKnown()));
    }

    /// <summary>
    /// Lists every entry of the shop table as a use row, whatever the player owns; the old rows are
    /// cleared first.
    /// </summary>
    public void BuildUseItemScreen() {

        ResetUseItemScreen();

        for (int i = 0; i < DataManager.shopData.items.Count; i++) {
            GameObject go = Instantiate(listItemNoDescPrefab, useContent.transform);
            ListItem script = go.GetComponent<ListItem>();
            script.Setup("use", DataManager.shopData.items[i].itemShortName, null);
        }

    }

    public void ResetUseItemScreen() {

        if (useContent.transform.childCount > 0) {
            int numChildren = useContent.transform.childCount;
            for (int i = 0; i < numChildren; i++) {
                Destroy(useContent.transform.GetChild(i).gameObject);
            }
        }
    }



    // ITEM SCREEN ***********************
    //
    public void BuildItemScreenGeneric(string itemList, string itemShortName, string storeType = null) {
        // Each item screen builder clears itemScreen first, so only one item panel is ever
        // present; the variants differ only in prefab (framed or unframed, plain or store) and in
        // which ItemScreenItem setup they call. None of them activate the screen; ShowItemScreen
        // does that.
        ResetItemScreen();

        GameObject go = Instantiate(itemScreenFramePrefab, itemScreen.transform);
        ItemScreenItem script = go.GetComponent<ItemScreenItem>();
        script.Setup(itemList, itemShortName, storeType);
    }

    public void BuildItemScreenGenericNoFrame(string itemList, string itemShortName, string storeType = null) {
        ResetItemScreen();

        GameObject go = Instantiate(itemScreenPrefab, itemScreen.transform);
        ItemScreenItem script = go.GetComponent<ItemScreenItem>();
        script.Setup(itemList, itemShortName, storeType);
    }

    public void BuildItemScreenShop(string itemList, string itemShortName, string storeType = null) {
        ResetItemScreen();

        GameObject go = Instantiate(itemScreenStorePrefab, itemScreen.transform);
        ItemScreenItem script = go.GetComponent<ItemScreenItem>();
        script.Setup(itemList, itemShortName, storeType);
    }

    public void BuildItemScreenShopFrame(string itemList, string itemShortName, string storeType = null) {
        ResetItemScreen();

        GameObject go = Instantiate(itemScreenFrameStorePrefab, itemScreen.transform);
        ItemScreenItem script = go.GetComponent<ItemScreenItem>();
        script.Setup(itemList, itemShortName, storeType);
    }

    /// <summary>
    /// Uses the framed store prefab, as BuildItemScreenShopFrame does, but also passes the NPC name
    /// to SetupNPC.
    /// </summary>
    public void BuildItemScreenNPCFrame(string itemList, string itemShortName, string npcName, string storeType = null) {
        ResetItemScreen();

        GameObject go = Instantiate(itemScreenFrameStorePrefab, itemScreen.transform);
        ItemScreenItem script = go.GetComponent<ItemScreenItem>();
        script.SetupNPC(itemList, itemShortName, npcName, storeType);
    }

    /// <summary>
    /// Used for equip rows: the body location tells the panel which slot the item belongs to.
    /// </summary>
    public void BuildItemScreenEquip(string itemList, string itemShortName, string itemBodyLocation) {
        ResetItemScreen();

        GameObject go = Instantiate(itemScreenFramePrefab, itemScreen.transform);
        ItemScreenItem script = go.GetComponent<ItemScreenItem>();
        script.SetupEquip(itemList, itemShortName, itemBodyLocation);
    }

    public void ShowItemScreen() {
        itemScreen.SetActive(true);
    }

    public void ResetItemScreen() {

        // reset content
        if (itemScreen.transform.childCount > 0) {
            int numChildren = itemScreen.transform.childCount;
            for (int i = 0; i < numChildren; i++) {
                Destroy(itemScreen.transform.GetChild(i).gameObject);
            }
        }
    }

    public void CloseItemScreen() {
        itemScreen.SetActive(false);
        ResetItemScreen();
    }


    //
    // END ITEM SCREEN



    public void BuildCharInfoScreen() {

        // Rebuilds the character sheet. Button visibility is worked out from current state on each
        // build: level-up when CheckLevelUp is true, learn-spells on the same pick conditions as
        // BuildSpellScreen, spellbook for any character with spell slots and abilities when at
        // least one ability is held.
        ResetCharInfoScreen();

        if (GameBoss.instance.CheckLevelUp()) {
            levelUpButton.SetActive(true);
        } else {
            levelUpButton.SetActive(false);
        }
        // The same two conditions that put BuildSpellScreen into a pick mode; keep them in step,
        // or the button could open a list the player cannot learn from.
        if ((chm.pc.spellSlots > 0 && GameBoss.instance.SpellsKnown() == 0) || (chm.pc.cantripSlots > 0 && GameBoss.instance.CantripsKnown() == 0)) { // spell(s) or cantrip(s) to pick!
            learnSpellsButton.SetActive(true);
        } else {
            learnSpellsButton.SetActive(false);
        }

        if (chm.pc.spellSlots > 0) { // you are a spellcaster
            charInfoSpellbook.SetActive(true);
        } else {
            charInfoSpellbook.SetActive(false);
        }

        if (chm.ability.Count >= 1) { // you have abilities
            charInfoAbilities.SetActive(true);
        } else {
            charInfoAbilities.SetActive(false);
        }

        // setup avatar image
        string avatarPath = chm.pc.charAvatar;
        // Sprites are cached in GameBoss.spriteObjects under their key, so Resources.Load runs
        // only the first time a key is seen. Resources.Load returns null for a missing path, and
        // that null is then cached under the key.
        if (!GameBoss.spriteObjects.ContainsKey(avatarPath)) { // is frame image in dictionary?
            Sprite s = Resources.Load<Sprite>(avatarPath);
            GameBoss.spriteObjects.Add(avatarPath, s);
        }
        charInfoAvatar.sprite = GameBoss.spriteObjects[avatarPath];
        charInfoName.text = chm.pc.charName;

        // setup frame image
        if (!GameBoss.spriteObjects.ContainsKey(GameBoss.avatarFrame)) { // is image in dictionary?
            Sprite sh = Resources.Load<Sprite>(GameBoss.avatarFrame);
            GameBoss.spriteObjects.Add(GameBoss.avatarFrame, sh);
        }
        charFrame.sprite = GameBoss.spriteObjects[GameBoss.avatarFrame];
        // Example: current 12, max 20, temporary 5 shows "12 / 20 (5)", the temporary value in
        // italic rich text.
        charInfoHP.text = chm.pc.currentHP + " / " + chm.pc.maxHP + " <i>(" + chm.pc.tempHP + ")</i>";
        charInfoGold.text = chm.pc.charGold.ToString("N0");
        charInfoAC.text = GameBoss.instance.GetCharAC().ToString();
        charInfoSP.text = chm.pc.currentSpellPoints + " / " + chm.pc.maxSpellPoints;

        //block of text
        GameObject go = Instantiate(textItemPrefab, charInfoContent.transform);
        TextItem thisInfo = go.GetComponent<TextItem>();
        thisInfo.Setup(BuildCharInfoText());


    }

    public void ResetCharInfoScreen() {
        // reset content portion
        if (charInfoContent.transform.childCount > 0) {
            int numChildren = charInfoContent.transform.childCount;
            for (int i = 0; i < numChildren; i++) {
                Destroy(charInfoContent.transform.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Builds the text block of the character sheet by joining localized format strings in a fixed
    /// order: level, gender and race, XP, proficiency bonus, status, the six base stats with
    /// modifiers, slot counts, then weapon and armor proficiencies.
    /// </summary>
    public string BuildCharInfoText() {

        string charInfo = string.Empty;
        string statusText = string.Empty;

        // Status codes map to display text; any code not listed here shows "Unknown".
        if (chm.pc.charStatus == "normal") {
            statusText = "OK";
        } else if (chm.pc.charStatus == "uncon") {
            statusText = "<color=red>Unconscious</color>";
        } else if (chm.pc.charStatus == "restopen" || chm.pc.charStatus == "restinn") {
            statusText = "Resting";
        } else {
            statusText = "Unknown";
        }

        charInfo += string.Format(LocalizationManager.instance.GetLocalizedValue("info1"), chm.pc.charLevel, chm.pc.charGender, chm.pc.charRace);
        charInfo += string.Format(LocalizationManager.instance.GetLocalizedValue("info2"), chm.pc.charXP.ToString("N0"));
        charInfo += string.Format(LocalizationManager.instance.GetLocalizedValue("info7"), chm.pc.charProfBonus);
        charInfo += string.Format(LocalizationManager.instance.GetLocalizedValue("info5"), statusText);
        charInfo += "\n";
        // "+0;-#" gives a sign in both cases: a modifier of 2 shows "+2", 0 shows "+0", and -1
        // shows "-1". The format string must take twelve arguments, six base scores followed by
        // six modifiers in the same stat order.
        charInfo += string.Format(LocalizationManager.instance.GetLocalizedValue("infoStats"), chm.pc.charStrBase, chm.pc.charConBase, chm.pc.charDexBase, chm.pc.charIntBase, chm.pc.charWisBase, chm.pc.charChaBase, GameCalc.StatMod(chm.pc.charStrBase).ToString("+0;-#"), GameCalc.StatMod(chm.pc.charConBase).ToString("+0;-#"), GameCalc.StatMod(chm.pc.charDexBase).ToString("+0;-#"), GameCalc.StatMod(chm.pc.charIntBase).ToString("+0;-#"), GameCalc.StatMod(chm.pc.charWisBase).ToString("+0;-#"), GameCalc.StatMod(chm.pc.charChaBase).ToString("+0;-#"));
        charInfo += "\n";
        charInfo += string.Format(LocalizationManager.instance.GetLocalizedValue("info3"), chm.pc.spellSlots, chm.pc.cantripSlots);
        charInfo += "\n";

        // weapon proficiencies
        charInfo += LocalizationManager.instance.GetLocalizedValue("infoWeaponProficiencies");
        // count starts at 1 so a comma follows every entry but the last: with three proficiencies,
        // counts 1 and 2 are below max 3 and get ", ", and count 3 does not, giving "a, b, c". An
        // empty list adds nothing after the label.
        int count = 1;
        foreach (string prof in chm.pc.weaponProficiencies) {
            int max = chm.pc.weaponProficiencies.Count; // need inside loop when col array changes!
            charInfo += prof;
            if (count < max) {
                charInfo += ", ";
            }
            count++;
        }
        charInfo += "\n" + LocalizationManager.instance.GetLocalizedValue("infoArmorProficiencies");
        count = 1;
        foreach (string prof in chm.pc.armorProficiencies) {
            int max = chm.pc.armorProficiencies.Count; // need inside loop when col array changes!
            charInfo += prof;
            if (count < max) {
                charInfo += ", ";
            }
            count++;
        }

        return charInfo;

    }


    // grid screen build and reset
    //
    private void BuildAvatarGrid() {

        //set the gridScreen header
        gridScreenHeader.text = LocalizationManager.instance.GetLocalizedValue("changeAvatarScreenTitle");

        // Avatar paths are numbered from 1: with numCharAvatars set to 3 the grid shows avatar1,
        // avatar2 and avatar3 under Icons/charAvatars. The grid is not cleared here;
        // ChangeAvatarButton resets it first.
        for (int i = 0; i < GameBoss.numCharAvatars; i++) {

            // create a new grid item object
            string avatarName = "Icons/charAvatars/avatar" + (i + 1);
            GameObject go = Instantiate(gridItemPrefab, gridScreenContent.transform);
            GridItem script = go.GetComponent<GridItem>();
            script.Setup("charavatar", avatarName);

        }

    }


    /// <summary>
    /// Uses the select-item screen as a plain list, one row per held ability in the order
    /// chm.ability stores them.
    /// </summary>
    private void BuildYourAbilityScreen() {
        ResetSelectItemScreen();

        selectItemScreenHeader.text = LocalizationManager.instance.GetLocalizedValue("yourAbilityListTitle");

        for (int i = 0; i < chm.ability.Count; i++) {
            GameObject go = Instantiate(listItemNoDescPrefab, selectItemScreenContent.transform);
            ListItem script = go.GetComponent<ListItem>();
            script.Setup("abilityList", chm.ability[i].abilityShortName, null); // itemList, itemShortName, itemType
        }
    }

    /// <summary>
    /// Copies the known spells into a new list before sorting, so the alphabetical order is used
    /// only for display and the order in chm.pc.spellsKnown is left as it was.
    /// </summary>
    private void BuildYourSpellbookScreen() {
        ResetSpellScreen();

        SetSpellScreenFooter();

        spellScreenHeader.text = LocalizationManager.instance.GetLocalizedValue("spellScreenSpellbook");


        List<string> sortedSpellsKnown = new List<string>();
        foreach (string shortName in chm.pc.spellsKnown) {
            sortedSpellsKnown.Add(shortName);
        }
        sortedSpellsKnown.Sort();

        foreach (string shortName in sortedSpellsKnown) {
            GameObject go = Instantiate(listItemNoDescFramePrefab, spellScreenContent.transform);
            ListItem script = go.GetComponent<ListItem>();
            script.Setup("spellbook", shortName, null); // itemList, itemShortName, itemType
        }
    }

    /// <summary>
    /// Lists owned items sorted by short name. Entries with a count below 1 are skipped, so items
    /// sold or used down to zero drop out of the list while their records stay in chm.inv.
    /// </summary>
    public void BuildInventoryScreen() {
        ResetInventoryScreen();

        //create a sorted list of inventory items
        List<string> sorted = new List<string>();
        for (int i = 0; i < chm.inv.Count; i++) {
            if (chm.inv[i].itemCount >= 1) { // make sure the inventory item is not zero
                sorted.Add(chm.inv[i].itemShortName);
            }
        }
        sorted.Sort();

        foreach (string shortName in sorted) {
            GameObject go = Instantiate(listItemNoDescFramePrefab, inventoryContent.transform);
            ListItem script = go.GetComponent<ListItem>();
            script.Setup("inv", shortName, null);
        }

    }

    public void ResetInventoryScreen() {
        // reset content
        if (inventoryContent.transform.childCount > 0) {
            int numChildren = inventoryContent.transform.childCount;
            for (int i = 0; i < numChildren; i++) {
                Destroy(inventoryContent.transform.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// The game store lists the shop table first as "shop" rows, then the app store table as
    /// "shopGold" rows. Each table keeps its own order, and the two are not merged or sorted.
    /// </summary>
    public void BuildStore() {

        ResetStore();

        storeHeader.text = LocalizationManager.instance.GetLocalizedValue("gameStoreTitle");

        // weapons and armor  --- IAP
        for (int i = 0; i < DataManager.shopData.items.Count; i++) {

            // create a new list item object
            GameObject go = Instantiate(listItemStoreNoFrame, storeContent.transform);
            ListItem script = go.GetComponent<ListItem>();
            script.Setup("shop", DataManager.shopData.items[i].itemShortName, null);

        }

        // gold and gems! --- App Store
        for (int i = 0; i < DataManager.appStoreData.items.Count; i++) {

            // create a new list item object
            GameObject go = Instantiate(listItemStoreNoFrame, storeContent.transform);
            ListItem script = go.GetComponent<ListItem>();
            script.Setup("shopGold", DataManager.appStoreData.items[i].itemShortName, null);

        }


        SetStoreFooter();

    }

    /// <summary>
    /// Resets the Store screen and related properties.
    /// </summary>
    public void ResetStore() {

        // Also cleared when an NPC screen closes and before each NPC or town store build, since
        // those reuse storeContent.
        if (storeContent.transform.childCount > 0) {
            int numChildren = storeContent.transform.childCount;
            for (int i = 0; i < numChildren; i++) {
                Destroy(storeContent.transform.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Refreshed by each store builder and by NPCBuyButton, so the gold shown matches the amount at
    /// the moment the store opens.
    /// </summary>
    public void SetStoreFooter() {
        storeFooter.text = string.Format(LocalizationManager.instance.GetLocalizedValue("playerGold"), chm.pc.charGold);
    }

    // SELECT ITEM SCREEN BUILD
    //
    public void BuildSelectItemScreen(string itemBodyLocation) {

        // Builds the choices for one equip slot. itemBodyLocation must be "body", "primaryHand",
        // "offHand" or contain "magic"; any other value gives an empty list. A filled magic slot
        // first gets a "remove item" row; the fitting inventory items follow, sorted by short
        // name.
        ResetSelectItemScreen();

        // check to see if magic item hand is empty
        bool legit = false;
        // Only the three magic slots get a remove entry; body and hand slots have no row for
        // emptying them.
        if (itemBodyLocation == "magicSlot1") {
            if (chm.pc.magicSlot1 != null && chm.pc.magicSlot1 != string.Empty) {
                legit = true;
            }
        } else if (itemBodyLocation == "magicSlot2") {
            if (chm.pc.magicSlot2 != null && chm.pc.magicSlot2 != string.Empty) {
                legit = true;
            }
        } else if (itemBodyLocation == "magicSlot3") {
            if (chm.pc.magicSlot3 != null && chm.pc.magicSlot3 != string.Empty) {
                legit = true;
            }
        }
        // create "remove item" entry for the magic hand (if there's something in it)
        if (legit) {
            GameObject go = Instantiate(listItemNoDescFramePrefab, selectItemScreenContent.transform);
            ListItem script = go.GetComponent<ListItem>();
            script.SetupEquip("selectItem", "remove item", itemBodyLocation);
        }

        // create list of unsorted items
        List<string> unsorted = new List<string>();
        for (int i = 0; i < chm.inv.Count; i++) {

            // Body accepts armor whose armType is anything but "Shields"; shields go to the hand
            // slots.
            if (itemBodyLocation == "body" && chm.inv[i].itemType == "armor") {
                ArmorStats armor = DataManager.instance.GetArmorData(chm.inv[i].itemShortName);
                if (armor.armType != "Shields") {
                    unsorted.Add(chm.inv[i].itemShortName);
                }
            }

            // weapons and shields for the hands
            if (itemBodyLocation == "primaryHand" || itemBodyLocation == "offHand") {
                // Either hand accepts any weapon or a shield; the two hand slots are given the
                // same list.
                if (chm.inv[i].itemType == "weapon") {
                    unsorted.Add(chm.inv[i].itemShortName);
                } else if (chm.inv[i].itemType == "armor") {
                    ArmorStats armor = DataManager.instance.GetArmorData(chm.inv[i].itemShortName);
                    if (armor.armType == "Shields") {
                        unsorted.Add(chm.inv[i].itemShortName);
                    }
                }
            }

            // Magic slots accept only unequipped entries of type "item" that are marked magical in
            // the item table, so an item already in one magic slot is not offered for another.
            if (itemBodyLocation.Contains("magic")) {
                if (chm.inv[i].itemType == "item") {
                    if (!chm.inv[i].isEquipped) { // check for duplicates
                        ItemItem thisItem = DataManager.instance.GetItemData(chm.inv[i].itemShortName);
                        if (thisItem.isMagical) {
                            unsorted.Add(chm.inv[i].itemShortName);
                        }
                    }
                }
            }
        }

        // alphabetize list
        unsorted.Sort();
        // send the alphabetized list to build function
        for (int i = 0; i < unsorted.Count; i++) {
            GameObject go = Instantiate(listItemNoDescFramePrefab, selectItemScreenContent.transform);
            ListItem script = go.GetComponent<ListItem>();
            script.SetupEquip("selectItem", unsorted[i], itemBodyLocation);
        }

    }

    /// <summary>
    /// Resets the Select Item screen.
    /// </summary>
    public void ResetSelectItemScreen() {
        // reset content portion
        if (selectItemScreenContent.transform.childCount > 0) {
            int numChildren = selectItemScreenContent.transform.childCount;
            for (int i = 0; i < numChildren; i++) {
                Destroy(selectItemScreenContent.transform.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Resets the Select Item screen header to a string.
    /// </summary>
    public void SetSelectItemHeader(string headerText) {
        selectItemScreenHeader.text = headerText;
    }

    public void ItemSelectionStart(string itemBodyLocation) {
        BuildSelectItemScreen(itemBodyLocation);

        // All three magic slots share the localized "magic" label for the header; for example
        // "magicSlot2" becomes "magic", while "offHand" is looked up as it is.
        string itemType = itemBodyLocation;
        if (itemBodyLocation.Contains("magic")) {
            itemType = "magic";
        }

        SetSelectItemHeader(string.Format(LocalizationManager.instance.GetLocalizedValue("selectItemEquipHeader"), LocalizationManager.instance.GetLocalizedValue(itemType)));
        selectItemScreen.SetActive(true);
    }

    public void CloseItemSelectScreen() {
        selectItemScreen.SetActive(false);
        ResetSelectItemScreen();
    }


    // NPC BUTTON
    //
    // for Out Of Combat
    public void BuildNPCScreen(GameObject _touchedObject) {

        // Remembers the tapped NPC so the buy, sell and learn-spell builders can read its type,
        // rarity, name and special items after this screen opens.
        currentNPC = _touchedObject.GetComponent<GOData>();

        // All four action buttons start hidden, and the branch below shows only the ones that type
        // uses: merchant buy and sell, trainer train, wizard spells and buy. A ShortName matching
        // none of them gets no buttons and no header text, but the screen still opens.
        npcSpellButton.SetActive(false);
        npcTrainButton.SetActive(false);
        npcBuyButton.SetActive(false);
        npcSellButton.SetActive(false);

        // The frame sprite is cached once under its own key, the same pattern BuildCharInfoScreen
        // uses for the avatar frame.
        if (!GameBoss.spriteObjects.ContainsKey(GameBoss.npcFrame)) { // is image in dictionary?
            Sprite s = Resources.Load<Sprite>(GameBoss.npcFrame);
            GameBoss.spriteObjects.Add(GameBoss.npcFrame, s);
        }
        npcFrame.sprite = GameBoss.spriteObjects[GameBoss.npcFrame];


        // The merchant and wizard branches also prebuild the store list, so NPCBuyButton only has
        // to refresh the footer and show the store.
        if (currentNPC.ShortName == "merchant") {
            npcHeaderText.text = string.Format(LocalizationManager.instance.GetLocalizedValue("npcScreenHeader"), currentNPC.ShortName);
            npcStoryText.text = string.Format(LocalizationManager.instance.GetLocalizedValue("npcMerchantStory"), currentNPC.npcName);

            if (!GameBoss.spriteObjects.ContainsKey("npcMerchant")) { // is image in dictionary?
                Sprite s = Resources.Load<Sprite>("Icons/charAvatars/merchant");
                GameBoss.spriteObjects.Add("npcMerchant", s);
            }
            npcImage.sprite = GameBoss.spriteObjects["npcMerchant"];

            npcBuyButton.SetActive(true);
            npcSellButton.SetActive(true);
            BuildNPCBuyScreen();
        } else if (currentNPC.ShortName == "trainer") {
            npcHeaderText.text = string.Format(LocalizationManager.instance.GetLocalizedValue("npcScreenHeader"), currentNPC.ShortName);
            npcStoryText.text = LocalizationManager.instance.GetLocalizedValue("npcTrainerStory");

            if (!GameBoss.spriteObjects.ContainsKey("npcTrainer")) { // is image in dictionary?
                Sprite s = Resources.Load<Sprite>("Icons/charAvatars/merchant");
                GameBoss.spriteObjects.Add("npcTrainer", s);
            }
            npcImage.sprite = GameBoss.spriteObjects["npcTrainer"];

            npcTrainButton.SetActive(true);
        } else if (currentNPC.ShortName == "wizard") {
            npcHeaderText.text = string.Format(LocalizationManager.instance.GetLocalizedValue("npcScreenHeader"), currentNPC.ShortName);
            npcStoryText.text = string.Format(LocalizationManager.instance.GetLocalizedValue("npcWizardStory"), currentNPC.npcName);

            if (!GameBoss.spriteObjects.ContainsKey("npcWizard")) { // is image in dictionary?
                Sprite s = Resources.Load<Sprite>("Icons/charAvatars/wizard");
                GameBoss.spriteObjects.Add("npcWizard", s);
            }
            npcImage.sprite = GameBoss.spriteObjects["npcWizard"];

            npcSpellButton.SetActive(true);
            npcBuyButton.SetActive(true);
            BuildNPCBuyScreen();
        }

        mainCanvas.SetActive(true);
        mainMenu.SetActive(false);
        TouchManager.TouchOnOff("off");
        npcScreen.SetActive(true);

    }

    /// <summary>
    /// Fills the shared store list for currentNPC. A merchant starts from the items DataManager
    /// picks for its rarity; any other NPC starts empty. Both then add the NPC's special items, and
    /// the whole list is sorted by short name.
    /// </summary>
    public void BuildNPCBuyScreen() {

        ResetStore();

        List<string> tempArray = new List<string>(); // for creating sortable list

        // Only merchants get rarity-based stock, so a wizard's buy list comes from specialItems
        // alone and is empty when that is null.
        if (currentNPC.ShortName == "merchant") {
            //get the rarity of the NPC to get the appropriate number of items
            tempArray = DataManager.instance.MerchantItemsByRarityType(currentNPC.Rarity);

            storeHeader.text = LocalizationManager.instance.GetLocalizedValue("npcMerchantBuyHeader");
        } else {
            storeHeader.text = LocalizationManager.instance.GetLocalizedValue("npcWizardItemBuyHeader");
        }

        if (currentNPC.specialItems != null) { // determines if the npc has any "special" items
            foreach (string shortName in currentNPC.specialItems) {
                tempArray.Add(shortName);
            }
        }

        tempArray.Sort(); // sort the list of item short names

        foreach (string shortName in tempArray) {
			GameObject go = Instantiate(listItemStorePrefab,storeContent.transform);
			ListItem script = go.GetComponent<ListItem>();
            script.SetupNPCBuy("npcBuy", shortName, currentNPC.npcName, currentNPC.ShortName);
        }
        SetStoreFooter();
    }

    /// <summary>
    /// Builds the sell list in the select-item screen from the player's inventory.
    /// </summary>
    public void BuildNPCSellScreen() {

        ResetSelectItemScreen();

        selectItemScreenHeader.text = LocalizationManager.instance.GetLocalizedValue("npcMerchantSellHeader");

        for (int i = 0; i < chm.inv.Count; i++) {
            if (chm.inv[i].itemType != "shop") { // can't sell shop items!
                // An unequipped item is offered once it has at least one copy, an equipped one
                // only from two copies up, so the copy being worn is never sold. For example, an
                // equipped sword with count 1 is left out, and with count 2 it is listed.
                if ((!chm.inv[i].isEquipped && chm.inv[i].itemCount >= 1) || (chm.inv[i].isEquipped && chm.inv[i].itemCount >= 2)) {
                    GameObject go = Instantiate(listItemNoDescFramePrefab, selectItemScreenContent.transform);
                    ListItem script = go.GetComponent<ListItem>();
                    script.SetupNPCBuy("npcSell", chm.inv[i].itemShortName, currentNPC.npcName, null); // itemList, itemShortName, npcName, itemType
                }
            }
        }

    }

    /// <summary>
    /// Lists spells a wizard NPC teaches, rarity by rarity, up to and including the NPC's own
    /// rarity.
    /// </summary>
    public void BuildNPCLearnSpellScreen() {

        ResetSpellScreen();

        List<string> tempArray = new List<string>(); // for creating sortable list

        //get the rarity of the NPC to get the appropriate number of spells
        // go through the ladder of a master list from low to high... do this to keep the list sorted
        SetSpellScreenFooter();

        spellScreenHeader.text = LocalizationManager.instance.GetLocalizedValue("npcWizardBuyHeader");
        // Walks GameBoss.rarityLevels from the first level up, adding every spell of each level,
        // and stops after the level equal to currentNPC.Rarity. With three levels and an NPC at
        // the second, spells of the first two levels are listed. If the rarity matches no level,
        // spells of all levels are included. The list is sorted by name afterwards.
        for (int t = 0; t < GameBoss.rarityLevels.Count; t++) {
            string type = GameBoss.rarityLevels[t];
            for (int s = 0; s < DataManager.spellData.items.Count; s++) {
                if (DataManager.spellData.items[s].itemRarity == type) { // match
                    tempArray.Add(DataManager.spellData.items[s].itemShortName);
                }

            }
            if (type == currentNPC.Rarity) { // match the NPC rarity level to shop level
                break;
            }
        }

        tempArray.Sort(); // sort the list of item short names

        foreach (string shortName in tempArray) {

            GameObject go = Instantiate(listItemStorePrefab, spellScreenContent.transform);
            ListItem script = go.GetComponent<ListItem>();
            script.SetupNPCBuy("npcLearnSpell", shortName, currentNPC.npcName, null);
        }

    }

    /// <summary>
    /// Relies on BuildNPCScreen having already filled the store list; only the gold footer is
    /// refreshed here.
    /// </summary>
    public void NPCBuyButton() {
        SetStoreFooter();
        storeMenu.SetActive(true);
    }

    public void NPCSellButton() {
        BuildNPCSellScreen();
        selectItemScreen.SetActive(true);
    }

    public void NPCTrainButton() {

    }

    /// <summary>
    /// Characters with no spell slots get a popup instead of the list.
    /// </summary>
    public void NPCSpellButton() {

        if (chm.pc.spellSlots == 0) {
            ExploreManager.instance.PopUpMessage(LocalizationManager.instance.GetLocalizedValue("cantLearnSpellNotSpellcaster"));
        } else {
            BuildNPCLearnSpellScreen();
            spellScreen.SetActive(true);
        }
    }


    // GRID SCREEN  (also build functions up near the top)
    //
    public void ResetGridScreen() {
        // reset content
        if (gridScreenContent.transform.childCount > 0) {
            int numChildren = gridScreenContent.transform.childCount;
            for (int i = 0; i < numChildren; i++) {
                Destroy(gridScreenContent.transform.GetChild(i).gameObject);
            }
        }
    }

    public void CloseGridScreen() {
        gridScreen.SetActive(false);
        ResetGridScreen();
    }


    // PLAYER LIST SCREEN //

    public void StartLeaderScreen() { // from main menu

        // Shows the loading panel and starts the fetch coroutine; the list screen is shown only
        // later, by FinishLeaderScreen.
        ExploreManager.instance.LoadingPanel(true);
        listScreenHeader.text = LocalizationManager.instance.GetLocalizedValue("leaderboardHeader");
        listScreenFooter.text = string.Empty;
        StartCoroutine(GetLeaderQueryResult());

    }

    /// <summary>
    /// Draws the experience leaderboard once the fetch has finished, or, when the timeout flag is
    /// set, hides the loading panel and shows the backend timeout message instead.
    /// </summary>
    public void FinishLeaderScreen() {

        if (!queryLeaderTimeout) {
            bool inThere = false;
            ResetListScreen();

            List<Character> leaders = Leaderboard.instance.GetLeaders();

            if (leaders != null) {
                for (int i = 0; i < leaders.Count; i++) {

                    bool isItMe = false;
                    // The player's own row is found by matching the leader's playerId object ID to
                    // GameBoss.parseUserId, and is flagged so LeaderItem can mark it.
                    if (leaders[i].playerId.ObjectId == GameBoss.parseUserId) {
                        isItMe = true;
                        inThere = true;
                    }

                    GameObject go = Instantiate(leaderPrefab, listScreenContent.transform);
                    LeaderItem script = go.GetComponent<LeaderItem>();
                    script.Setup((i + 1), leaders[i].charName, leaders[i].charXP.ToString("N0"), isItMe);

                }
                // When the player is not among the fetched leaders, a flagged row for the local
                // character is added at the end with rank 11, whatever the number of rows above
                // it. With a null leader list, neither the leaders nor this row is added, and the
                // list stays empty.
                if (inThere == false) { // if the player isn't in the list, add them at the end
                    GameObject go = Instantiate(leaderPrefab, listScreenContent.transform);
                    LeaderItem script = go.GetComponent<LeaderItem>();
                    script.Setup(11, chm.pc.charName, chm.pc.charXP.ToString("N0"), true);
                }
            }

            listScreenCol3.text = LocalizationManager.instance.GetLocalizedValue("experience");
            listScreen.SetActive(true);
            ExploreManager.instance.LoadingPanel(false);
        } else {
            ExploreManager.instance.LoadingPanel(false);
            queryLeaderTimeout = true;
            ExploreManager.instance.PopUpMessage(LocalizationManager.instance.GetLocalizedValue("backendTimeout"));
        }
    }

    /// <summary>
    /// Rebuilds only when the third column header is not already the localized "experience" text,
    /// so pressing the tab that is already showing does nothing.
    /// </summary>
    public void totalExperienceButton() {
        if (listScreenCol3.text != LocalizationManager.instance.GetLocalizedValue("experience")) { // make sure it's not totalExperience Screen
            FinishLeaderScreen();
        }
    }

    /// <summary>
    /// Switches the list to weekly victories, using the same header-text guard as
    /// totalExperienceButton. Unlike the experience view, ranks run on from the last listed row, so
    /// a missing player is numbered one past the final leader.
    /// </summary>
    public void weeklyVictoriesButton() {

        if (listScreenCol3.text != LocalizationManager.instance.GetLocalizedValue("victories")) { // make sure it's not weeklyVictories Screen
            bool inThere = false;
            ResetListScreen();
            listScreenCol3.text = LocalizationManager.instance.GetLocalizedValue("victories");
            List<Dictionary<string, object>> leaders = Leaderboard.instance.GetLeadersWeekly();

            if (leaders != null) {
                int listNumber = 1;
                for (int i = 0; i < leaders.Count; i++) {
                    bool isItMe = false;

                    // Each weekly entry is a dictionary that must have playerId, charName and
                    // totalKillsWeek keys; indexing a missing key throws KeyNotFoundException.
                    string playerId = leaders[i]["playerId"].ToString();
                    string playerName = leaders[i]["charName"].ToString();
                    string playerWeekly = leaders[i]["totalKillsWeek"].ToString();

                    if (playerId == GameBoss.parseUserId) {
                        isItMe = true;
                        inThere = true;
                    }

                    GameObject go = Instantiate(leaderPrefab, listScreenContent.transform);
                    LeaderItem script = go.GetComponent<LeaderItem>();
                    script.Setup(listNumber, playerName, playerWeekly, isItMe);

                    listNumber++;
                }
                if (inThere == false) { // if the player isn't in the list, add them at the end
                    GameObject go = Instantiate(leaderPrefab, listScreenContent.transform);
                    LeaderItem script = go.GetComponent<LeaderItem>();
                    script.Setup(listNumber, chm.pc.charName, chm.record.totalKillsWeek.ToString(), true);
                }
            }
        }
    }

    // * end leaders Screen *

    // RESET SCREENS

    public void ResetJustText() {
        justText.text = string.Empty;
    }

    public void ResetListScreen() {
        // reset content
        if (listScreenContent.transform.childCount > 0) {
            int numChildren = listScreenContent.transform.childCount;
            for (int i = 0; i < numChildren; i++) {
                Destroy(listScreenContent.transform.GetChild(i).gameObject);
            }
        }
    }


    // SETTINGS MENU

    public void BuildSettings() {

        // PlayerPrefs.GetFloat returns 0 for a key never saved, so on first run both sliders start
        // at zero. Volumes are stored as 0 to 1 and shown times 100, so 0.75 shows "75".
        settingsSFXslider.value = PlayerPrefs.GetFloat("sfxVolume");
        settingsMusicslider.value = PlayerPrefs.GetFloat("musicVolume");
        settingsSFXvolume.text = (settingsSFXslider.value * 100).ToString("N0");
        settingsMusicvolume.text = (settingsMusicslider.value * 100).ToString("N0");

        // Flags are stored as the strings "true" and "false"; a missing key reads as an empty
        // string, which leaves the toggle off.
        if (PlayerPrefs.GetString("sfxOn") == "true") {
            settingsSFXon.isOn = true;
        } else {
            settingsSFXon.isOn = false;
        }
        if (PlayerPrefs.GetString("sfxVibrate") == "true") {
            settingsSFXvibrate.isOn = true;
        } else {
            settingsSFXvibrate.isOn = false;
        }
        if (PlayerPrefs.GetString("musicOn") == "true") {
            settingsMusicon.isOn = true;
        } else {
            settingsMusicon.isOn = false;
        }
        if (PlayerPrefs.GetString("rollCombat") == "true") {
            settingsCombatRollon.isOn = true;
        } else {
            settingsCombatRollon.isOn = false;
        }

    }

	/// <summary>
	/// Slider handler: updates the label, persists the value and copies it into GameBoss.sfxVolume,
	/// where the rest of the game reads it.
	/// </summary>
	public void SetSFXVolume() {
		settingsSFXvolume.text = (settingsSFXslider.value * 100).ToString("N0");
		PlayerPrefs.SetFloat("sfxVolume", settingsSFXslider.value);
        GameBoss.sfxVolume = settingsSFXslider.value;
    }

    public void ToggleSFXOn() {
        if (settingsSFXon.isOn) {
            PlayerPrefs.SetString("sfxOn", "true");
            GameBoss.sfxOn = true;
        } else {
            PlayerPrefs.SetString("sfxOn", "false");
            GameBoss.sfxOn = false;
        }
    }

    public void ToggleSFXVibrate() {
        if (settingsSFXvibrate.isOn) {
            PlayerPrefs.SetString("sfxVibrate", "true");
            GameBoss.sfxVibrate = true;
        } else {
            PlayerPrefs.SetString("sfxVibrate", "false");
            GameBoss.sfxVibrate = false;
        }
    }

    /// <summary>
    /// Besides saving the flag, music playback is started or paused straight away through MrSound.
    /// </summary>
    public void ToggleMusicOn() {
        if (settingsMusicon.isOn) {
            PlayerPrefs.SetString("musicOn", "true");
            GameBoss.musicOn = true;
            MrSound.instance.StartMusic();
        } else {
            PlayerPrefs.SetString("musicOn", "false");
            GameBoss.musicOn = false;
            MrSound.instance.PauseMusic();
        }
    }

    /// <summary>
    /// Saves the combat roll toggle as "true" or "false" and mirrors it into GameBoss.rollCombat.
    /// </summary>
    public void TobbleCombatRoll() {
        if (settingsCombatRollon.isOn) {
            PlayerPrefs.SetString("rollCombat", "true");
            GameBoss.rollCombat = true;
        } else {
            PlayerPrefs.SetString("rollCombat", "false");
            GameBoss.rollCombat = false;
        }
    }

    /// <summary>
    /// Unlike the SFX slider, the music slider also pushes the new volume straight to MrSound so
    /// playing music changes at once.
    /// </summary>
    public void SetMusicVolume() {
        settingsMusicvolume.text = (settingsMusicslider.value * 100).ToString("N0");
        PlayerPrefs.SetFloat("musicVolume", settingsMusicslider.value);
        GameBoss.musicVolume = settingsMusicslider.value;
		MrSound.instance.ChangeMusicVolume (settingsMusicslider.value);
    }



    // AWARDS
    // 
    public void BuildAwardGrid() {

        // Adds a grid cell for each award whose isActive flag is set, in table order; each cell
        // gets the itemScreen object to show award details in.
        ResetAwardGrid();

        for (int i = 0; i < DataManager.awardData.items.Count; i++) {
            if (DataManager.awardData.items[i].isActive) {
                GameObject go = Instantiate(awardGridPrefab, awardGridContent.transform);
                AwardGrid script = go.GetComponent<AwardGrid>();
                script.SetupGrid(DataManager.awardData.items[i].awardShortName, itemScreen);
            }
        }
    }


    public void ResetAwardGrid() {
        // reset content
        if (awardGridContent.transform.childCount > 0) {
            int numChildren = awardGridContent.transform.childCount;
            for (int i = 0; i < numChildren; i++) {
                Destroy(awardGridContent.transform.GetChild(i).gameObject);
            }
        }
    }

    public void AwardGridButton() {
        ResetItemScreen();
    }


    // TOWN STUFF

    public void ResetTownScreen() {
        // Clears the town reference and hides the healer button; BuildTownScreen shows it again
        // only when the new town has a temple.
        currentTown = null;
        townName.text = string.Empty;
        townHealerButton.SetActive(false);
    }

    /// <summary>
    /// Fills the town screen from the tapped town data, then opens the canvas with touch off, the
    /// same way BuildNPCScreen does.
    /// </summary>
    public void BuildTownScreen(GOTownData _town) {

        ResetTownScreen();
        currentTown = _town;
        if (currentTown.hasTemple) {
            townHealerButton.SetActive(true);
            townHealer.text = "Visit the Temple of " + currentTown.templeGodName;
        }
        townName.text = currentTown.townName;
        townStory.text = string.Format(LocalizationManager.instance.GetLocalizedValue("townStory"), currentTown.townName);
        townWeaponName.text = "Visit " + currentTown.merchantName + "'s Arms and Armor";
        townMagicName.text = "Visit " + currentTown.wizardName + "'s House of Magic";
        mainCanvas.SetActive(true);
        mainMenu.SetActive(false);
        TouchManager.TouchOnOff("off");
        townScreen.SetActive(true);
    }

    /// <summary>
    /// Shows the temple with its current templeHP and templeDonation, so a choice made before the
    /// screen was last closed would still show if it had not been reset.
    /// </summary>
    public void TempleButton() {

        templeName.text = "Temple of " + currentTown.templeGodName;
        templeStory.text = string.Format(LocalizationManager.instance.GetLocalizedValue("templeStory"), currentTown.healerName, currentTown.templeGodName);
        templeHPtoHeal.text = templeHP.ToString();
        templeCost.text = templeDonation.ToString();
        templeScreen.SetActive(true);

    }

    public void HealUp() {

        // Allows one more point only while the current HP plus the chosen amount is below max: at
        // 18 of 20 with 1 chosen, 19 is below 20 and a second point is allowed; at 2 chosen, 20 is
        // not below 20 and the over-heal message shows.
        if ((chm.pc.currentHP + templeHP) < chm.pc.maxHP) {
            // Checks the price of templeHP + 1 before adding the point. With a price per HP of 3
            // and 10 gold, 3 points cost 9 and are allowed, while a fourth would cost 12 and shows
            // the cannot-afford message.
            if ((int)((templeHP + 1) * (GameBoss.templeHealGold * GameBoss.templeHealMultiplier)) <= chm.pc.charGold) {
                templeHP++;
                templeDonation = (int)(templeHP * (GameBoss.templeHealGold * GameBoss.templeHealMultiplier));
                templeHPtoHeal.text = templeHP.ToString();
                templeCost.text = templeDonation.ToString();
            } else {
                ExploreManager.instance.PopUpMessage(LocalizationManager.instance.GetLocalizedValue("templeCantAfford"));
            }
        } else {
            ExploreManager.instance.PopUpMessage(string.Format(LocalizationManager.instance.GetLocalizedValue("templeOverHeal"), currentTown.healerName));
        }
    }

    /// <summary>
    /// At 0 the amount cannot go lower, and the player gets a message instead.
    /// </summary>
    public void HealDown() {
        if (templeHP > 0) {
            templeHP--;
            templeDonation = (int)(templeHP * (GameBoss.templeHealGold * GameBoss.templeHealMultiplier));
            templeHPtoHeal.text = templeHP.ToString();
            templeCost.text = templeDonation.ToString();
        } else {
            ExploreManager.instance.PopUpMessage(string.Format(LocalizationManager.instance.GetLocalizedValue("templeHurt"), currentTown.healerName, currentTown.templeGodName));
        }

    }

    public void HealMax() {
        // Picks the largest heal the player can afford. With 20 HP missing, a price per HP of 3
        // and 25 gold, the full heal costs 60, so the amount drops to 25 / 3 = 8 HP for 24 gold.
        int missingHP = chm.pc.maxHP - chm.pc.currentHP;
        int totalCost = (int)(missingHP * (GameBoss.templeHealGold * GameBoss.templeHealMultiplier));
        // The per-HP price is recomputed from the reduced amount after the cut, so the donation
        // never exceeds the gold on hand.
        if (totalCost > chm.pc.charGold) {
            missingHP = (int)(chm.pc.charGold / (GameBoss.templeHealGold * GameBoss.templeHealMultiplier));
            totalCost = (int)(missingHP * (GameBoss.templeHealGold * GameBoss.templeHealMultiplier));
        }
        templeHP = missingHP;
        templeDonation = totalCost;
        templeHPtoHeal.text = templeHP.ToString();
        templeCost.text = templeDonation.ToString();
    }

    public void HealApply() {
        // The heal is applied only when an amount is chosen, the gold covers the donation and the
        // heal would not pass max HP; otherwise the method does nothing and keeps the chosen
        // amount.
        if (templeHP > 0) {
            if (chm.pc.charGold >= templeDonation) {
                if ((chm.pc.currentHP + templeHP) <= chm.pc.maxHP) {
                    chm.pc.currentHP += templeHP;
                    chm.pc.charGold -= templeDonation;
                    // The character is saved right after HP and gold change, before any events or
                    // messages, so the new values are stored.
                    chm.instance.SaveChar(); // so health bar updates!

					if(GameBoss.unityAnalytics){
						Dictionary<string, object> templeHealDict = new Dictionary<string, object>();
						templeHealDict.Add ("HP", templeHP); // how much was healed?
						UnityEngine.Analytics.Analytics.CustomEvent("temple heal", templeHealDict);
					}

                    // * FACEBOOK EVENT TEMPLE HEAL
                    var templeHealParameters = new Dictionary<string,object>();
                    // The Facebook event sends the healed amount both as the event value and as an
                    // "HP" parameter.
                    templeHealParameters["HP"] = templeHP;
                    FB.LogAppEvent("templeHeal", (float?)templeHP, templeHealParameters);

                    ExploreManager.instance.PopUpMessage(string.Format(LocalizationManager.instance.GetLocalizedValue("templeHeal"), currentTown.healerName, currentTown.templeGodName));
                    MrSound.instance.PlayTempleHeal();
                    ExploreManager.instance.StatusUpdate();
                    // Counters and labels go back to zero after a heal, so the next visit starts
                    // from nothing.
                    templeHP = 0;
                    templeDonation = 0;
                    templeHPtoHeal.text = templeHP.ToString();
                    templeCost.text = templeDonation.ToString();
                }
            }
        }
    }

    public void TownWeaponButton() {
        
        // Fills the shared store with the town merchant's stock for the town's weapon rarity,
        // sorted by short name, then opens it. currentTown must have been set by BuildTownScreen.
        ResetStore();

        List<string> tempArray = new List<string>(); // for creating sortable list
        tempArray = DataManager.instance.TownWeaponsByRarityType(currentTown.weaponRarityLevel);

        storeHeader.text = currentTown.merchantName + "'s Arms and Armor";

        tempArray.Sort(); // sort the list of item short names

        foreach (string shortName in tempArray) {
            GameObject go = Instantiate(listItemStorePrefab, storeContent.transform);
            ListItem script = go.GetComponent<ListItem>();
            script.SetupNPCBuy("npcBuy", shortName, currentTown.merchantName, null);
        }
        SetStoreFooter();

        storeMenu.SetActive(true);

    }

    public void TownMagicButton() {
        townMagicHeader.text = currentTown.wizardName + "'s House of Magic";
        townMagicStory.text = string.Format(LocalizationManager.instance.GetLocalizedValue("townMagicStory"), currentTown.wizardName);
        townMagicScreen.SetActive(true);
    }

    public void TownMagicItemsButton() {

        // Same flow as TownWeaponButton, but the stock comes from the town's magic rarity level
        // and the rows carry the wizard's name.
        ResetStore();
        List<string> tempArray = new List<string>(); // for creating sortable list
        tempArray = DataManager.instance.TownMagicItemsByRarityType(currentTown.magicRarityLevel);

        storeHeader.text = currentTown.wizardName + "'s House of Magic";

        tempArray.Sort(); // sort the list of item short names

        foreach (string shortName in tempArray) {
            GameObject go = Instantiate(listItemStorePrefab, storeContent.transform);
            ListItem script = go.GetComponent<ListItem>();
            script.SetupNPCBuy("npcBuy", shortName, currentTown.wizardName, null);
        }
        SetStoreFooter();

        storeMenu.SetActive(true);
    }

    public void TownMagicSpellsButton() {

        // Town version of BuildNPCLearnSpellScreen: spells of each rarity from the lowest up to
        // and including the town's magic rarity level, sorted by name, with the spell screen
        // opened at the end.
        ResetSpellScreen();

        List<string> tempArray = new List<string>(); // for creating sortable list
        //get the rarity of the town wizard to get the appropriate number of spells
        // go through the ladder of a master list from low to high... do this to keep the list sorted
        SetSpellScreenFooter();

        spellScreenHeader.text = currentTown.wizardName + "'s House of Magic";
        for (int t = 0; t < GameBoss.rarityLevels.Count; t++) {
            string type = GameBoss.rarityLevels[t];
            for (int s = 0; s < DataManager.spellData.items.Count; s++) {
                if (DataManager.spellData.items[s].itemRarity == type) { // match
                    tempArray.Add(DataManager.spellData.items[s].itemShortName);
                }

            }
            if (type == currentTown.magicRarityLevel) { // match the town magic rarity level to shop level
                break;
            }
        }

        tempArray.Sort(); // sort the list of item short names

        foreach (string shortName in tempArray) {

            GameObject go = Instantiate(listItemStorePrefab, spellScreenContent.transform);
            ListItem script = go.GetComponent<ListItem>();
            script.SetupNPCBuy("npcLearnSpell", shortName, currentTown.wizardName, null);
        }
        spellScreen.SetActive(true);
    }


    // BUTTONS FROM MAIN MENU BUILD
    //
    public void RestButton() {

        // Toggles resting: either resting state stops it; any other status starts resting in the
        // open.
        if (chm.pc.charStatus == "restopen" || chm.pc.charStatus == "restinn") {
            // player is resting ... stop it!
            ExploreManager.instance.StopResting();
        } else {
            ExploreManager.instance.RestInOpen();
        }
        // BuildMainMenu runs CloseAllMenus, which also hides mainCanvas, so after this call the
        // canvas stays hidden until it is turned on again.
        BuildMainMenu();

    }

    public void InventoryMenuButton() {
        inventoryMenu.SetActive(true);
    }

    public void StoreMenuButton() {
        BuildStore();
        storeMenu.SetActive(true);
    }

    public void AbilityButton() {

    }

    /// <summary>
    /// Opens the spell screen over the main menu; the menu is hidden so CloseButton2 closes the
    /// spell screen first.
    /// </summary>
    public void SpellButton() {
        BuildSpellScreen();
        mainMenu.SetActive(false);
        spellScreen.SetActive(true);
    }

    public void CharInfoButton() {
        BuildCharInfoScreen();
        charInfoScreen.SetActive(true);
    }

    public void UseButton() {
        BuildUseItemScreen();
        useItemScreen.SetActive(true);
    }

    public void LeadersButton() {
        StartLeaderScreen();
    }

    public void SettingsButton() {
        BuildSettings();
        settingsMenu.SetActive(true);
    }

    public void AwardsButton() {
        BuildAwardGrid();
        awardScreen.SetActive(true);
    }



    // FROM INVENTORY MENU BUILD BUTTONS

    public void EquipButton() {
        BuildEquipScreen();
        equipScreen.SetActive(true);
    }

    public void MagicItemButton() {

    }

    public void AllItemsButton() {
        BuildInventoryScreen();
        inventoryScreen.SetActive(true);
    }




    // FROM CHARINFOSCREEN BUILD
    //
    public void LevelUpButton() {
        // Unconscious characters cannot level up and get a message instead.
        if (chm.pc.charStatus == "uncon") {
            ExploreManager.instance.PopUpMessage(LocalizationManager.instance.GetLocalizedValue("unconsciousCantDo"));
        } else {
            // The canvas may be hidden when leveling starts outside the menu, so it is turned on
            // before LevelUp takes over.
            if (mainCanvas.activeInHierarchy == false) { // if leveler happens after a monster encounter
                mainCanvas.SetActive(true);
            }
            LevelUp.instance.LevelUpStart();

        }
    }

    /// <summary>
    /// The grid is reset and rebuilt on each press, so avatar cells never stack up.
    /// </summary>
    public void ChangeAvatarButton() {

        // reset
        ResetGridScreen();

        // build
        BuildAvatarGrid();  //actual charAvatars
        gridScreen.SetActive(true);
    }

    public void LearnSpellButton() {
        BuildSpellScreen();
        mainMenu.SetActive(false);
        spellScreen.SetActive(true);
    }

    public void YourAbilitiesButton() {
        BuildYourAbilityScreen();
        selectItemScreen.SetActive(true);
    }

    public void YourSpellbookButton() {
        BuildYourSpellbookScreen();
        spellScreen.SetActive(true);
    }

	/// <summary>
	/// Developer action: wakes an unconscious character, stamping the status start time with the
	/// current UTC time, and restores HP and spell points to max.
	/// </summary>
	public void RecoverCharacter(){
		if (chm.pc.charStatus == "uncon") {
			chm.pc.charStatus = "normal";
            chm.pc.charStatusStartTime = DateTime.UtcNow.ToString();
        }
		chm.pc.currentHP = chm.pc.maxHP;
        chm.pc.currentSpellPoints = chm.pc.maxSpellPoints;

		// heal the special ability if player has one
		int abilityIndex = chm.GetAbilityIndex ("battle rage 1");
		// GetAbilityIndex returns a negative value when the ability is not held, so the refill
		// runs only for characters who have it.
		if (abilityIndex >= 0) {
			chm.ability [abilityIndex].abilityCountCurrent = chm.ability [abilityIndex].abilityCountMax;
		}
		ExploreManager.instance.StatusUpdate ();
	}

	/// <summary>
	/// Developer action: adds one copy of every active armor, weapon and item from the data tables
	/// to the inventory.
	/// </summary>
	public void GetItems(){
		for (int i = 0; i < DataManager.armorData.items.Count; i++) {
			if (DataManager.armorData.items [i].isActive == true) {
				chm.AdjustInventoryByShortName (DataManager.armorData.items [i].itemShortName, 1);
			}
		}
		for (int i = 0; i < DataManager.weaponData.items.Count; i++) {
			if (DataManager.weaponData.items [i].isActive == true) {
				chm.AdjustInventoryByShortName (DataManager.weaponData.items [i].itemShortName, 1);
			}
		}
		for (int i = 0; i < DataManager.itemData.items.Count; i++) {
			if (DataManager.itemData.items [i].isActive == true) {
				chm.AdjustInventoryByShortName (DataManager.itemData.items [i].itemShortName, 1);
			}
		}
	}

	/// <summary>
	/// Developer actions: each press adds 10 XP or 100 gold straight to the character; nothing is
	/// saved here.
	/// </summary>
	public void IncreaseExperience(){
		chm.pc.charXP += 10;
	}

	public void IncreaseGold(){
		chm.pc.charGold += 100;
	}

	public void SaveCharacter(){
		chm.instance.SaveChar();
	}

    /// <summary>
    /// Developer readout: collects spawn, nearby query and save status values plus the current UTC
    /// time into one text block and shows it on the plain text screen.
    /// </summary>
    public void DevInfo() {

        string testPrint = "CurrentTime = " + DateTime.UtcNow.ToString();
        testPrint += "\n\nSReady = " + SpawnMob2.instance.CheckSpawnReady();
        testPrint += "\nSOnOff = " + SpawnController.GetSpawnOnOff() + "\nSRunning = " + SpawnController.GetSpawnRunning();
        testPrint += "\nNS = " + SpawnController.GetNextSpawnTime() + "\nLS = " + SpawnController.GetLastSpawnTime();
        testPrint += "\nLastNMQTry = " + NearbyMobQuery.instance.GetLastQueryAttempt();
        testPrint += "\nLastNMQRun = " + NearbyMobQuery.instance.GetLastQueryTime() + "\nNMQErr = " + NearbyMobQuery.instance.GetIsQueryError();
        testPrint += "\nNMQErrCnt = " + NearbyMobQuery.instance.GetQueryErrorCount() + "\nNMQErrMsg : " + NearbyMobQuery.instance.GetErrorMessage();
        testPrint += "\nNMQRun = " + SpawnController.NMQRun + "\nNMQRunning = " + NearbyMobQuery.instance.GetIsQueryRunning();
        testPrint += "\nRMSRun = " + SpawnController.RMSRun + "\nRMSRunning = " + SpawnMob2.instance.GetIsRMSRunning();
        testPrint += "\nMS = " + SpawnMob2.instance.GetMobsRandomlySpawnedCount() + "  NS = " + SpawnMob2.instance.GetNpcsRandomlySpawnedCount();

        testPrint += "\n\nlastSLoad = " + chm.lastSuccessfulLoadTime + "\nSErr = " + chm.GetIsSaveError();
        testPrint += "\nSErrMsg : " + chm.GetSaveErrorMsg();
        testPrint += "\nS = " + chm.isSaving + "\nlastS = " + chm.lastSuccessfulSaveTime + "\nlastSTry = " + chm.lastSaveAttemptTime;

        testPrint += "\n\nTC = " + GameBoss.treasureChecked;

        justText.text = testPrint;
        mainMenu.SetActive(false);
        justTextScreen.SetActive(true);

    }

	/// <summary>
	/// Developer action: schedules a one-off local notification, passing 60 and no repeat interval,
	/// with the localized recovery text for the character's name.
	/// </summary>
	public void LocalNotification(){
		
		MrNotifier.MNCreateLocalNotification(60, string.Format(LocalizationManager.instance.GetLocalizedValue("alertUnconRecovery"), chm.pc.charName), eNotificationRepeatInterval.NONE);

	}



    /* ///////////////// QUERY ///////////////// */

    private IEnumerator GetLeaderQueryResult() {

        // The waiting flag is set before FetchLeaders is called, so a reply that clears it during
        // the call is not lost.
        queryLeaderWaiting = true;
        Leaderboard.instance.FetchLeaders();
        // Yields one frame at a time until SetLeaderWaiting(false) is called; there is no time
        // limit here, and FinishLeaderScreen reads the separate timeout flag to decide what to
        // show.
        while (queryLeaderWaiting) { // loop till finish
            yield return null;
        }

        FinishLeaderScreen();

    }



}
