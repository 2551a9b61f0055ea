/*
 * Runs the character creation wizard: race choice, point-buy stats, name and gender, then a
 * welcome page before the explore scene. Each step's Next and Back handlers toggle the canvases
 * and write into or clear the shared newChar built in Start. Save calls CharFinal, which fills in
 * starting values, gear and proficiencies and hands newChar to chm.instance.SaveNewChar. The
 * result comes back through the static NewCharSaved and NewCharSaveError flags, which Continue
 * polls each frame before loading the explore scene. Popups block the whole canvas until popupOK.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using Parse;

public class CharacterCreation : MonoBehaviour {
    public GameObject raceSelection;
    public Text raceHeading;
    public Text raceDescription;
    public Text statsStr;
    public Text statsDex;
    public Text statsCon;
    public Text statsInt;
    public Text statsWis;
    public Text statsCha;
    public Text statsPoints;
    public ToggleGroup genderSelection;
    public InputField characterName;
    public Text welcomePageDescription;
    public CanvasGroup allCanvas;
    public GameObject raceCanvas;
    public GameObject statsCanvas;
    public GameObject nameCanvas;
    public GameObject popupCanvas;
    public GameObject welcomeCanvas;
    public GameObject loadingPanel;
    public Text popupText;

    /// <summary>
    /// The character being assembled; Start creates it and every step writes into it, so each
    /// handler assumes Start has run.
    /// </summary>
    private Character newChar;

    /// <summary>
    /// Unspent points in the point-buy pool: StatSetup sets it to 27, StatChangeMath moves it, and
    /// StatsNext only proceeds when it is exactly 0.
    /// </summary>
    private int statPoints;
    /// <summary>
    /// The statStr to statCha fields hold the bought scores (8 to 15) without racial bonuses; the
    /// matching Mod fields hold the bonuses, and both the screen and the saved base stats use their
    /// sum.
    /// </summary>
    private int statStr;
    private int statDex;
    private int statCon;
    private int statInt;
    private int statWis;
    private int statCha;

    private int statStrMod;
    private int statDexMod;
    private int statConMod;
    private int statIntMod;
    private int statWisMod;
    private int statChaMod;

    /// <summary>
    /// Static so the save callbacks can set them without an instance; CharFinal clears both as each
    /// save starts, so a flag from an earlier creation in the same session does not carry over.
    /// </summary>
    private static bool newCharSavedToParse;
    private static bool newCharSaveError;
    /// <summary>
    /// Turns on per-frame logging while WaitUntilNewCharSaved waits.
    /// </summary>
    private bool deepDebug = false;

    #region methods
    void Start() {
        raceCanvas.SetActive(true);
        statsCanvas.SetActive(false);
        nameCanvas.SetActive(false);
        welcomeCanvas.SetActive(false);
        popupCanvas.SetActive(false);

        RaceInfo();

        newChar = new Character();
        newChar.charStatus = "building";

        // The player link is set only when GameBoss.parseUserId is set; otherwise playerId is left
        // unassigned.
        if(GameBoss.parseUserId != null) {
            newChar.playerId = ParseUser.CurrentUser;
        }

        newChar.charStatusStartTime = System.DateTime.UtcNow.ToString();
        newChar.charSlot = GameBoss.characterSlotActive;
        newChar.charLastLat = 0;
        newChar.charLastLon = 0;
    }

    /// <summary>
    /// A false argument is ignored, so nothing here can unset the flag once a save has reported
    /// success.
    /// </summary>
    public static void NewCharSaved(bool status) {
        if (status == true) {
            newCharSavedToParse = true;
        }
    }

    public static void NewCharSaveError(bool status) {
        if(status == true) {
            newCharSaveError = true;
        } 
    }

    /// <summary>
    /// Fills every field the player did not choose, builds the starting inventory and starts the
    /// save; it must run after Save has set the name and gender.
    /// </summary>
    private void CharFinal() {
        newChar.charGuild = string.Empty;

        newChar.charInitMod = GameCalc.StatMod(newChar.charDexBase);
        newChar.charLevel = 1;
        newChar.charXP = 0;
        // Starting HP is HPforLevel(1) plus GameCalc's Constitution modifier, and maxHP starts
        // equal to it.
        newChar.currentHP = GameCalc.HPforLevel(newChar.charLevel) + GameCalc.StatMod(newChar.charConBase);
        newChar.maxHP = newChar.currentHP;
        newChar.tempHP = 0;
        newChar.charProfBonus = 1;
        newChar.charGold = 10;
        newChar.charStatus = "normal";
        newChar.charStatusStartTime = System.DateTime.UtcNow.ToString();
        newChar.charLastRecoveryTime = System.DateTime.UtcNow.ToString();
        newChar.charLastSPRecoveryTime = System.DateTime.UtcNow.ToString();
        // Unlike the other timestamps, the creation time uses local time rather than UTC.
        newChar.charCreatedTime = System.DateTime.Now.ToString();

        List<string> charWeaponProf = new List<string>();
        charWeaponProf.Add("Simple Weapons");
        newChar.weaponProficiencies = charWeaponProf;

        List<string> charArmorProf = new List<string>();
        charArmorProf.Add("Light Armor");
        newChar.armorProficiencies = charArmorProf;

        List<string> charImmunities = new List<string>();
        newChar.Immunities = charImmunities;
        newChar.tempImmunities = charImmunities;
        newChar.Resistances = charImmunities;
        newChar.tempResistances = charImmunities;
        newChar.Vulnerabilities = charImmunities;
        newChar.tempVulnerabilities = charImmunities;
        newChar.conditionImmunities = charImmunities;

        newChar.knownMobs = charImmunities;

        newChar.spellsKnown = charImmunities;

        newChar.currentSpellPoints = 0;
        newChar.maxSpellPoints = 0;

        newChar.magicSlot1 = string.Empty;
        newChar.magicSlot2 = string.Empty;
        newChar.magicSlot3 = string.Empty;

        newChar.cantripSlots = 0;

        newChar.spellSlots = 0;

        // The gender string is the active toggle's GameObject name, taken in Save, so only a
        // toggle named exactly "Male" gets avatar24 and any other name gets avatar1.
        if(newChar.charGender == "Male") {
            newChar.charAvatar = "Icons/charAvatars/avatar24";
        } else {
            newChar.charAvatar = "Icons/charAvatars/avatar1";
        }

        List<CharInventory> charInventory = new List<CharInventory>();

        CharInventory tempItem1 = new CharInventory();
        tempItem1.isEquipped = true;
        tempItem1.itemCount = 1;
        tempItem1.itemType = "armor";
        tempItem1.itemShortName = "leather armor";
        newChar.bodyItem = tempItem1.itemShortName;
        charInventory.Add(tempItem1);

        CharInventory tempItem2 = new CharInventory();
        tempItem2.isEquipped = false;
        tempItem2.itemCount = 1;
        tempItem2.itemType = "shop";
        tempItem2.itemShortName = "healing potion";
        charInventory.Add(tempItem2);

        CharInventory tempItem3 = new CharInventory();
        tempItem3.isEquipped = false;
        tempItem3.itemCount = 1;
        tempItem3.itemType = "shop";
        tempItem3.itemShortName = "revive ward";
        charInventory.Add(tempItem3);

        // The starting weapon is equipped and chosen by race; a race outside these five leaves
        // itemShortName unassigned, and that value also becomes primaryHandItem.
        CharInventory tempItem4 = new CharInventory();
        tempItem4.isEquipped = true;
        tempItem4.itemCount = 1;
        tempItem4.itemType = "weapon";
        if(newChar.charRace == "Human") {
            tempItem4.itemShortName = "club";
        } else if(newChar.charRace == "Elf") {
            tempItem4.itemShortName = "dagger";
        } else if(newChar.charRace == "Dwarf") {
            tempItem4.itemShortName = "light hammer";
        } else if(newChar.charRace == "Halfling") {
            tempItem4.itemShortName = "whip";
        } else if(newChar.charRace == "Gnome") {
            tempItem4.itemShortName = "sling";
        }
        charInventory.Add(tempItem4);

        newChar.primaryHandItem = tempItem4.itemShortName;
        newChar.offHandItem = string.Empty;

        // Both flags are cleared before SaveNewChar rather than after, so a result reported during
        // the call itself is not wiped out.
        newCharSavedToParse = false;
        newCharSaveError = false;
        chm.instance.SaveNewChar(newChar, charInventory);
    }

    private void BuildWelcomeMessage() {
        // The localized template takes race as {0}, weapon as {1} and name as {2}; the weapon
        // comes from CharFinal, which therefore has to run first.
        welcomePageDescription.text = string.Format(LocalizationManager.instance.GetLocalizedValue("welcomePageMessage"),
                                                       newChar.charRace,
                                                       newChar.primaryHandItem,
                                                       newChar.charName);

    }

    private void popupMessage(string popMessage) {
        popupText.text = popMessage;
        popupCanvas.SetActive(true);
        // popupOK is the only method that turns interaction back on.
        allCanvas.interactable = false;
    }

    /// <summary>
    /// Reads a StreamingAssets file and returns its lines; a missing or unreadable file is logged
    /// and yields a one-element array holding an empty string, since that is what string.Empty
    /// split gives. Lines keep any trailing '\r' from CRLF files.
    /// </summary>
    private string[] ReadFile(string _fileName) {
        string filePath = Path.Combine(Application.streamingAssetsPath, _fileName);
        string fileText = string.Empty;

        // A path containing "://" is a URL, such as a packed StreamingAssets folder, which File
        // cannot open; it is fetched with WWW and the empty loop spins until the download
        // finishes, holding up the frame.
        if(filePath.Contains("://")) {
            WWW www = new WWW(filePath);
            while(!www.isDone) {
            }
            if(string.IsNullOrEmpty(www.error) == true) {
                fileText = www.text;
            } else {
                Debug.LogError("<color=red>[DM] Could not read " + filePath + "</color>");
            }
            www.Dispose();
        } else if(File.Exists(filePath) == true) {
            fileText = File.ReadAllText(filePath);
        } else {
            Debug.LogError("<color=red>[DM] Cannot find " + filePath + "</color>");
        }

        return fileText.Split('\n');
    }
    #endregion

    #region user inputs
    public void SuggestName() {
        // The file name joins the active gender toggle's GameObject name and the race, both
        // lowercased: a toggle "Female" with race "Elf" reads "femaleelfnames.txt".
        string namesFile = genderSelection.ActiveToggles().FirstOrDefault().gameObject.name.ToLower() + newChar.charRace.ToLower() + "names.txt";
        string[] sourceNames = ReadFile(namesFile);

        ProceduralNameGenerator nameGenerator = new ProceduralNameGenerator(sourceNames, 2);
        characterName.text = nameGenerator.GenerateRandomWord(4, 16);
    }

    /// <summary>
    /// Resets the pool to 27 and every score to 8, then applies the race's bonuses, speed and size;
    /// RaceNext calls it each time, so going back and choosing again discards the earlier
    /// allocation.
    /// </summary>
    private void StatSetup() {
        statPoints = 27;
        statStr = 8;
        statDex = 8;
        statCon = 8;
        statInt = 8;
        statWis = 8;
        statCha = 8;
        statStrMod = 0;
        statDexMod = 0;
        statConMod = 0;
        statIntMod = 0;
        statWisMod = 0;
        statChaMod = 0;

        // Race names must match the dropdown option text exactly; an unlisted race gets no bonuses
        // and keeps whatever speed and size were set before.
        if(newChar.charRace == "Human") {
            statStrMod += 1;
            statDexMod += 1;
            statConMod += 1;
            statIntMod += 1;
            statWisMod += 1;
            statChaMod += 1;

            newChar.charSpeedBase = 30;
            newChar.charSize = "medium";
        } else if(newChar.charRace == "Elf") {
            statDexMod += 2;
            statIntMod += 2;

            newChar.charSpeedBase = 30;
            newChar.charSize = "medium";
        } else if(newChar.charRace == "Dwarf") {
            statStrMod += 2;
            statConMod += 2;

            newChar.charSpeedBase = 25;
            newChar.charSize = "small";
        } else if(newChar.charRace == "Halfling") {
            statDexMod += 2;
            statChaMod += 2;

            newChar.charSpeedBase = 25;
            newChar.charSize = "small";
        } else if(newChar.charRace == "Gnome") {
            statConMod += 2;
            statIntMod += 2;

            newChar.charSpeedBase = 25;
            newChar.charSize = "small";
        }

        statsStr.text = (statStr + statStrMod).ToString();
        statsDex.text = (statDex + statDexMod).ToString();
        statsCon.text = (statCon + statConMod).ToString();
        statsInt.text = (statInt + statIntMod).ToString();
        statsWis.text = (statWis + statWisMod).ToString();
        statsCha.text = (statCha + statChaMod).ToString();
        statsPoints.text = statPoints.ToString();
    }

    public void StatChangeUp(string statName) {
        StatChange(statName, 1);
    }

    public void StatChangeDown(string statName) {
        StatChange(statName, -1);
    }

    /// <summary>
    /// Routes one button press to the matching score; an unknown statName changes nothing but still
    /// redraws the points label.
    /// </summary>
    private void StatChange(string statName, int dir) {
        int statCurrent = 0;
        int statModified = 0;

        if(statName == "str") {
            statCurrent = statStr;
            statModified = StatChangeMath(statCurrent, dir);
            statStr = statModified;
            statsStr.text = (statStr + statStrMod).ToString();
        } else if(statName == "dex") {
            statCurrent = statDex;
            statModified = StatChangeMath(statCurrent, dir);
            statDex = statModified;
            statsDex.text = (statDex + statDexMod).ToString();
        } else if(statName == "con") {
            statCurrent = statCon;
            statModified = StatChangeMath(statCurrent, dir);
            statCon = statModified;
            statsCon.text = (statCon + statConMod).ToString();
        } else if(statName == "int") {
            statCurrent = statInt;
            statModified = StatChangeMath(statCurrent, dir);
            statInt = statModified;
            statsInt.text = (statInt + statIntMod).ToString();
        } else if(statName == "wis") {
            statCurrent = statWis;
            statModified = StatChangeMath(statCurrent, dir);
            statWis = statModified;
            statsWis.text = (statWis + statWisMod).ToString();
        } else if(statName == "cha") {
            statCurrent = statCha;
            statModified = StatChangeMath(statCurrent, dir);
            statCha = statModified;
            statsCha.text = (statCha + statChaMod).ToString();
        } else {
            statCurrent = 0;
            statModified = 0;
        }

        statsPoints.text = statPoints.ToString();
    }

    /// <summary>
    /// Point-buy cost: raising a score from 8 through 12 costs 1 point per step and from 13 or 14
    /// costs 2, and lowering refunds the same amount, so scores stay within 8 to 15. For example, 8
    /// to 15 costs 5×1 + 2×2 = 9 of the 27 points. Every refused step shows a popup and returns the
    /// score unchanged, and a dir other than 1 or -1 returns 0.
    /// </summary>
    private int StatChangeMath(int statOrig, int dir) {
        int calcDelta = 0;
        int calcFinal = 0;

        // add an attribute
        if(dir == 1) {
            // check for 8 - 12
            if(statOrig >= 8 && statOrig <= 12) {
                calcDelta = -1;
                if(statPoints >= 1) {
                    statPoints += calcDelta;
                    calcFinal = statOrig + dir;
                } else {
                    // popup now out of points message
                    popupMessage(LocalizationManager.instance.GetLocalizedValue("creationNotEnoughPoints"));
                    calcFinal = statOrig;
                }
                // check for 13 and 14
            } else if(statOrig >= 13 && statOrig <= 14) {
                calcDelta = -2;
                if(statPoints >= 2) {
                    statPoints += calcDelta;
                    calcFinal = statOrig + dir;
                } else {
                    // popup now out of points message
                    popupMessage(LocalizationManager.instance.GetLocalizedValue("creationNotEnoughPoints"));
                    calcFinal = statOrig;
                }
                // else 15 (out of bounds for race) - print popup message say too high - no change
            } else {
                calcDelta = 0;
                calcFinal = statOrig;
                // popup message too high for race
                popupMessage(string.Format(LocalizationManager.instance.GetLocalizedValue("creationAbilityTooHigh"), newChar.charRace));
            }
        }

        // subtract an attribute
        if(dir == -1) {
            // check for 9 - 13
            if(statOrig >= 9 && statOrig <= 13) {
                calcDelta = 1;
                statPoints += calcDelta;
                calcFinal = statOrig + dir;
                // check for 14 to 15
            } else if(statOrig >= 14 && statOrig <= 15) {
                calcDelta = 2;
                statPoints += calcDelta;
                calcFinal = statOrig + dir;
                // else out of bounds for race - print popup message say too low - no change
            } else {
                calcDelta = 0;
                calcFinal = statOrig;
                // popup message too low for race
                popupMessage(string.Format(LocalizationManager.instance.GetLocalizedValue("creationAbilityTooLow"), newChar.charRace));
            }
        }

        return calcFinal;

    }

    public void RaceInfo() {
        // The selected option text is both the heading and the start of the localization key, so
        // "Elf" looks up "ElfDescription".
        int raceIndex = raceSelection.GetComponent<Dropdown>().value;
        List<Dropdown.OptionData> raceItems = raceSelection.GetComponent<Dropdown>().options;
        string optionName = raceItems[raceIndex].text;
        raceHeading.text = optionName;
        optionName += "Description";
        raceDescription.text = LocalizationManager.instance.GetLocalizedValue(optionName);
    }

    public void popupOK() {
        popupCanvas.SetActive(false);
        allCanvas.interactable = true;
    }

    public void RaceNext() {
        int raceIndex = raceSelection.GetComponent<Dropdown>().value;
        List<Dropdown.OptionData> raceItems = raceSelection.GetComponent<Dropdown>().options;
        string optionName = raceItems[raceIndex].text;
        // The option text becomes charRace, which StatSetup, CharFinal and SuggestName compare or
        // embed exactly as it is.
        newChar.charRace = optionName;
        StatSetup();
        statsCanvas.SetActive(true);
        raceCanvas.SetActive(false);
    }

    public void RaceBack() {
        newChar.charRace = null;
        // Leaving the first step abandons the unsaved character by loading the main scene.
        SceneManager.LoadScene(GameBoss.sceneMain);
    }

    public void StatsNext() {
        // Only a fully spent pool is accepted, and the stored base scores already include the
        // racial bonuses.
        if(statPoints == 0) {
            newChar.charStrBase = statStr + statStrMod;
            newChar.charDexBase = statDex + statDexMod;
            newChar.charConBase = statCon + statConMod;
            newChar.charIntBase = statInt + statIntMod;
            newChar.charWisBase = statWis + statWisMod;
            newChar.charChaBase = statCha + statChaMod;

            nameCanvas.SetActive(true);
            statsCanvas.SetActive(false);
        } else {
            // popup message to give attributes to add
            popupMessage(LocalizationManager.instance.GetLocalizedValue("creationRemainingPoints"));
        }
    }

    /// <summary>
    /// Clears what RaceNext and StatSetup wrote to newChar; the point allocation itself is reset by
    /// StatSetup on the next RaceNext.
    /// </summary>
    public void StatsBack() {
        newChar.charRace = null;
        newChar.charSize = null;
        newChar.charSpeedBase = 0;

        raceCanvas.SetActive(true);
        statsCanvas.SetActive(false);
    }

    /// <summary>
    /// Clears the base scores written by StatsNext but keeps the allocation fields and the empty
    /// pool, so the stats screen shows the previous choice and StatsNext can copy it again.
    /// </summary>
    public void NameBack() {
        newChar.charStrBase = 0;
        newChar.charDexBase = 0;
        newChar.charConBase = 0;
        newChar.charIntBase = 0;
        newChar.charWisBase = 0;
        newChar.charChaBase = 0;

        statsCanvas.SetActive(true);
        nameCanvas.SetActive(false);
    }

    public void Save() {
        // Only an exactly empty name is refused.
        if(characterName.text == string.Empty) {
            popupMessage(LocalizationManager.instance.GetLocalizedValue("creationNoName"));
        } else {
            newChar.charName = characterName.text;
            newChar.charGender = genderSelection.ActiveToggles().FirstOrDefault().gameObject.name;

            // The welcome page opens while the save may still be in progress; Continue waits for
            // its result.
            CharFinal();
            BuildWelcomeMessage();

            welcomeCanvas.SetActive(true);
            nameCanvas.SetActive(false);
        }
    }

    public void Continue() {
        StartCoroutine(WaitUntilNewCharSaved());
    }

    /// <summary>
    /// If the save already succeeded the scene loads at once; otherwise a loading panel shows and
    /// the flags are checked once per frame. On a save error the panel hides, a popup shows and the
    /// coroutine ends, leaving the player on the welcome page, so the explore scene loads only
    /// after success.
    /// </summary>
    IEnumerator WaitUntilNewCharSaved() {
        if(newCharSavedToParse != true) {
            loadingPanel.SetActive(true);
            while(newCharSavedToParse != true) {
                if(newCharSaveError == true) {
                    loadingPanel.SetActive(false);
                    string criticalMessage = LocalizationManager.instance.GetLocalizedValue("newCharSaveError");
                    popupMessage(criticalMessage);
                    yield break;
               }
                yield return null;
                if(deepDebug) {
                    Debug.Log("[CC] WaitUntilNewCharSaved - yielding");
                }
            }
        }

        welcomeCanvas.SetActive(false);
        SceneManager.LoadScene(GameBoss.sceneExplore);
    }
    #endregion
}
