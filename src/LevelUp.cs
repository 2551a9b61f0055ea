/*
 * Runs a two-screen level-up flow for the player character `chm.pc`. `LevelUpStart` resets the
 * shared pick state and reads the standard bonuses for the next level from `GameBoss`, which sets
 * the proficiency, constitution-HP and stat flags. It then fills screen 1 with one `ListItem` row
 * for each option the character qualifies for. The chosen ability arrives as a display name
 * through `SetPickedAbility`, and the stat buttons on screen 2 keep working copies in which at
 * most one stat is raised by one. `LevelUpButton` either moves to screen 2 while a stat raise is
 * owed and not yet chosen, or applies every gain to the character, raises the level, saves,
 * reports analytics and resets the screens. The flags are only ever set to true in
 * `BuildLevelUpScreen1Text`, so `ResetLevelUp` must run before each build.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using Facebook;
using Facebook.Unity;
using System.Linq;

/// <summary>
/// Screen controller reached through the static `instance`; other scripts call its public methods
/// from buttons and menus.
/// </summary>
public class LevelUp : MonoBehaviour
{
    // This class manages the character level up screens.
    // Upon gaining enough experience points the player can trigger character level up - and this is used
    // to show them the available abilities, perks, and / or stat that they can use their levels on.

    private bool deepDebug = false;

    /// <summary>
    /// Singleton reference that `Awake` assigns to the first instance.
    /// </summary>
    public static LevelUp instance = null;
    public Text levelUpText;
    public Text selectedAbility;
    public Text levelUpButtonText;
    public GameObject levelUpContent;
    public GameObject listItemPrefab;
    public GameObject levelUpScreen1;
    public GameObject levelUpScreen2;

    // Player state when leveling up
    private static string abilityPicked;
    /// <summary>
    /// Short code of the one stat raised on screen 2, from "str" to "cha", or empty when none is
    /// raised; `LevelUpButton` reads it only when `incStat` is true.
    /// </summary>
    private static string pickedStat;
    private static List<string> armorProficiencySelections;
    private static List<string> weaponProficiencySelections;
    /// <summary>
    /// Set to true by `BuildLevelUpScreen1Text` when the next level's standard bonus list contains
    /// "1 prof".
    /// </summary>
    private bool incProf;
    /// <summary>
    /// Set to true when the bonus list contains "con mod hp", which makes `LevelUpButton` add the
    /// constitution modifier to HP.
    /// </summary>
    private bool incConHP;
    /// <summary>
    /// Set to true when the bonus list contains "1 stat"; this adds screen 2 to the flow and
    /// changes the main button to "next".
    /// </summary>
    private bool incStat;
    /// <summary>
    /// True once one working stat sits one above its base value; it stops a second raise and allows
    /// a lowering.
    /// </summary>
    private bool statIncreased;

    // Working stats for person leveling up
    private int statStr, statDex, statCon, statInt, statWis, statCha;
    /// <summary>
    /// Labels on screen 2 that show the working stat values from above, one label for each stat.
    /// </summary>
    public Text statsStr, statsDex, statsCon, statsInt, statsWis, statsCha;


    // Use this for game flow
    public void Awake()
    {
        // The first instance becomes the singleton and any later copy destroys its own GameObject.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        // Both lists are static, so every `Awake` replaces them with new empty lists.
        armorProficiencySelections = new List<string>();
        weaponProficiencySelections = new List<string>();
    }

    //=========================================================================
    // SETUP METHODS
    //=========================================================================

    public void LevelUpStart()
    {
        if (deepDebug == true)
        { Debug.Log("[LevelUp] LevelUpStart called"); }

        // Order matters here: the reset clears the flags, the screen 1 build sets them from the
        // bonus list, and only after that can `incStat` decide whether screen 2 is prepared.
        ResetLevelUp();
        BuildLevelUpScreen1Text();
        UpdateSelectedAbility();
        BuildAbilitySelection();
        // This loads the character's current stats into the screen 2 labels ahead of time;
        // `LevelUpButton` loads them again before it shows that screen.
        if (incStat == true)
        {
            BuildLevelUpScreen2();
        }

        // The main menu close button stays off during level up; both `LevelUpButton` and the
        // back-out path in `BackButton` turn it on again.
        ExpMainMenu.instance.CloseButtonOnOff("off");
        levelUpScreen1.SetActive(true);
    }


    public void ResetLevelUp()
    {
        // deletes everything on display and objects from lists and resets pick counts
        if (levelUpContent.transform.childCount > 0)
        {
            // The count is read once before the loop. Unity's `Destroy` only takes effect at the
            // end of the frame, so `GetChild(i)` still sees every child while the loop runs.
            int count = levelUpContent.transform.childCount;
            for (int i = 0; i < count; i++)
            {
                Destroy(levelUpContent.transform.GetChild(i).gameObject);
            }
        }
        armorProficiencySelections.Clear();
        weaponProficiencySelections.Clear();
        // An empty `abilityPicked` is the state that `LevelUpButton` treats as "no ability
        // selected".
        abilityPicked = string.Empty;
        pickedStat = string.Empty;
        incProf = false;
        incConHP = false;
        incStat = false;
        statIncreased = false;
        // Both screens are hidden, and the caller decides which one to show again.
        levelUpScreen1.SetActive(false);
        levelUpScreen2.SetActive(false);
    }

    public void BuildLevelUpScreen1Text()
    {
        // Build text: Congratulations, reaching level X grants you the following: <list> and Select wow you must be able to choose.
        List<string> newStuff = GameBoss.instance.StandardLevelBonus(chm.pc.charLevel + 1);

        // The header is formatted with the next level. Each bonus key is then appended as its
        // localized text, and the key also sets its flag. For example, "1 prof" appends the text
        // for key "levelUp1 prof" and sets `incProf`.
        string congratTemp = string.Format(LocalizationManager.instance.GetLocalizedValue("levelUpText1"), (chm.pc.charLevel + 1));
        foreach (string x in newStuff)
        {
            congratTemp += LocalizationManager.instance.GetLocalizedValue("levelUp" + x);
            if (x == "1 prof")
            { incProf = true; }
            if (x == "con mod hp")
            { incConHP = true; }
            if (x == "1 stat")
            { incStat = true; }

            if (deepDebug == true)
            { Debug.Log("[LevelUp] Standard Bonus Item " + x + " evaluated"); }
        }
        congratTemp += LocalizationManager.instance.GetLocalizedValue("levelUpText2");
        levelUpText.text = congratTemp;

        // The button reads "next" when a stat screen will follow, and "level up" when screen 1 is
        // the last step.
        if (newStuff.Contains("1 stat"))
        { levelUpButtonText.text = LocalizationManager.instance.GetLocalizedValue("nextCaps"); }
        else
        { levelUpButtonText.text = LocalizationManager.instance.GetLocalizedValue("levelUpCaps"); }

    }

    // called by both LevelUpStart and the screenmanager when screen2 is called
    public void BuildLevelUpScreen2()
    {
        StatSetup();
    }

    public void BuildAbilitySelection()
    {
        // Get list of potential options
        List<string> options = new List<string>();

        // Get new level
        int newLevel;
        // Once the character is at `GameBoss.maxLevel`, the level used for requirement checks
        // stays at the current level instead of going one past the maximum.
        if (chm.pc.charLevel < GameBoss.maxLevel)
        { newLevel = chm.pc.charLevel + 1; }
        else
        { newLevel = chm.pc.charLevel; }
        if (deepDebug == true)
        { Debug.Log("[LevelUp] NewLevel set to: " + newLevel); }

        // Create list of character's current abilities and character's current armor proficiencies
        List<string> playerAbilities = new List<string>();
        // Ability short names and the armor and weapon proficiency names are merged into one list,
        // so a single `Contains` check covers owned abilities, requirements and exclusions.
        for (int x = 0; x < chm.ability.Count; x++)
        {
            playerAbilities.Add(chm.ability[x].abilityShortName);
        }
        foreach (string x in chm.pc.armorProficiencies)
        {
            playerAbilities.Add(x);
        }
        foreach (string x in chm.pc.weaponProficiencies)
        {
            playerAbilities.Add(x);
        }

        // Check: Add Standard every time abilities - Hit points 
        options.Add("+1 hit point");

        // Check: Add Standard every time abilities - Spell points and slots
        if (playerAbilities.Contains("spellcasting") == true)
        {
            // A spell point or spell slot is offered only to spellcasters and only while the
            // character is still under the matching `GameBoss` cap.
            if (chm.pc.maxSpellPoints < GameBoss.instance.MaxSpellPoints())
            { options.Add("+1 spell point"); }
            if (chm.pc.spellSlots < GameBoss.instance.MaxSpellSlots())
            { options.Add("+1 spell slot"); }
        }

        // Check: Ability list. Check level & requirements, check character current abilities, add new to list
        for (int x = 0; x < DataManager.abilityData.items.Count; x++)
        {
            // `statCheck` and `abilityCheck` start as false and must be proven true;
            // `exclusionCheck` starts as true and can only be turned off.
            bool statCheck = false;
            bool abilityCheck = false;
            bool exclusionCheck = true;

            // Data items that are not active are never offered and are only logged.
            if (DataManager.abilityData.items[x].isActive == true)
            {
                // check: if character has the ability already, skip
                if (playerAbilities.Contains(DataManager.abilityData.items[x].abilityShortName) == true)
                {
                    if (deepDebug == true)
                    { Debug.Log("[LevelUp] Character already has ability: " + DataManager.abilityData.items[x].abilityShortName); }
                }
                else
                {
                    // check: does character level allow access to ability
                    if (newLevel >= DataManager.abilityData.items[x].abilityReqLevel)
                    {
                        // check stat requirements, should build options of ability via multiple methods
                        if (DataManager.abilityData.items[x].abilityReqStats.Count > 0)
                        {
                            // Stat requirements work as an OR over the listed stats, all compared
                            // against one shared threshold. For example, stats [strength,
                            // dexterity] with value 13 pass when Str is 10 and Dex is 14. A stat
                            // name that matches none of the six branches is ignored, so a list
                            // made only of such names never passes.
                            foreach (string reqStat in DataManager.abilityData.items[x].abilityReqStats)
                            {
                                if (reqStat == "strength")
                                {
                                    if (chm.pc.charStrBase >= DataManager.abilityData.items[x].abilityReqStatValue)
                                    { statCheck = true; }
                                }
                                else if (reqStat == "dexterity")
                                {
                                    if (chm.pc.charDexBase >= DataManager.abilityData.items[x].abilityReqStatValue)
                                    { statCheck = true; }
                                }
                                else if (reqStat == "constitution")
                                {
                                    if (chm.pc.charConBase >= DataManager.abilityData.items[x].abilityReqStatValue)
                                    { statCheck = true; }
                                }
                                else if (reqStat == "intelligence")
                                {
                                    if (chm.pc.charIntBase >= DataManager.abilityData.items[x].abilityReqStatValue)
                                    { statCheck = true; }
                                }
                                else if (reqStat == "wisdom")
                                {
                                    if (chm.pc.charWisBase >= DataManager.abilityData.items[x].abilityReqStatValue)
                                    { statCheck = true; }
                                }
                                else if (reqStat == "charisma")
                                {
                                    if (chm.pc.charChaBase >= DataManager.abilityData.items[x].abilityReqStatValue)
                                    { statCheck = true; }
                                }
                            }
                        }
                        else
                        { statCheck = true; }

                        // Check ability requirements
                        if (statCheck == true)
                        {
                            // Only reached after the stats pass. If any one of the listed required
                            // abilities is owned, the check passes; an empty list passes outright.
                            if (DataManager.abilityData.items[x].abilityReqAbilities.Count > 0)
                            {
                                foreach (string reqAbility in DataManager.abilityData.items[x].abilityReqAbilities)
                                {
                                    if (playerAbilities.Contains(reqAbility) == true)
                                    { abilityCheck = true; }
                                }
                            }
                            else
                            { abilityCheck = true; }
                        }

                        // Check ability exclusions
                        if (statCheck == true)
                        {
                            if (abilityCheck == true)
                            {
                                if (DataManager.abilityData.items[x].abilityExclAbilities.Count > 0)
                                {
                                    // Owning any single excluded ability blocks the option. For
                                    // example, an item that excludes "spellcasting" is hidden from
                                    // a caster.
                                    foreach (string exclAbility in DataManager.abilityData.items[x].abilityExclAbilities)
                                    {
                                        if (playerAbilities.Contains(exclAbility) == true)
                                        { exclusionCheck = false; }
                                    }
                                }
                            }
                        }

                        // Final evaluation of ability adding
                        if (statCheck == true && abilityCheck != false && exclusionCheck != false)
                        {
                            // If the data holds the same short name more than once, or it matches
                            // one of the fixed options above, only one row is kept; `continue`
                            // just moves on to the next data item.
                            if (options.Contains(DataManager.abilityData.items[x].abilityShortName) == true)
                            { continue; }
                            else
                            {
                                options.Add(DataManager.abilityData.items[x].abilityShortName);
                                if (deepDebug == true)
                                { Debug.Log("[LU] Player met all checks for ability: " + DataManager.abilityData.items[x].abilityShortName); }
                            }
                        }
                        else
                        {
                            if (deepDebug == true)
                            { Debug.Log("[LU] Player failed checks for ability: " + DataManager.abilityData.items[x].abilityShortName + ", StatCheck: " + statCheck + ", AbilityCheck: " + abilityCheck + ", ExclusionCheck: " + exclusionCheck); }
                        }
                    }
                    else
                    {
                        if (deepDebug == true)
                        { Debug.Log("[LU] Player new level not sufficient for ability: " + DataManager.abilityData.items[x].abilityShortName); }
                    }
                }
            }
            else
            {
                if (deepDebug == true)
                { Debug.Log("[LU] Ability was not evaluated, it is marked as not active: " + DataManager.abilityData.items[x].abilityShortName); }
            }

        }

        // Print out list items
        foreach (string y in options)
        {

            // Each option becomes a `ListItem` row under `levelUpContent`, set up with the
            // "levelup" context and the option's short name; `ResetLevelUp` destroys these rows
            // again.
            GameObject newObject = Instantiate(listItemPrefab, levelUpContent.transform);
            ListItem item = newObject.GetComponent<ListItem>();

            item.Setup("levelup", y, null);
            if (deepDebug == true)
            { Debug.Log("[LevelUp] Instantiated ability list item for: " + y); }
        }

    }

    public void UpdateSelectedAbility()
    {
        // Shows the display name held in `abilityPicked`, which is empty right after a reset.
        selectedAbility.text = string.Format(LocalizationManager.instance.GetLocalizedValue("abilitySelection"), abilityPicked);
        if (deepDebug == true)
        { Debug.Log("[LevelUp] Ability: " + abilityPicked + " set to current pick"); }
    }

    public void SetPickedAbility(string itemShortName)
    {
        abilityPicked = string.Empty;

        // The lookup maps a short name to its data record. `abilityPicked` keeps the display name,
        // which `LevelUpButton` converts back to the short name before it applies the pick.
        AbilityItem ability = DataManager.instance.GetAbilityData(itemShortName);
        abilityPicked = ability.abilityName;
        UpdateSelectedAbility();
    }


    //=========================================================================
    // LEVEL UP BUTTON CLICKED
    //=========================================================================

    public void LevelUpButton()
    {
        string abilityShortName = string.Empty;

        if (deepDebug == true)
        { Debug.Log("[LevelUp] Level Up / Next button clicked"); }

        // determine if the player needs another screen as the next step
        if (incStat == true && statIncreased == false)
        {
            // While a stat raise is owed and not yet chosen, the first press moves from screen 1
            // to screen 2 and a press on screen 2 only shows a message. The ability pick is not
            // checked until the stat has been chosen.
            if (levelUpScreen2.activeSelf == true)
            {
                // player has not selected the ability to increase, message and return
                ExploreManager.instance.PopUpMessage(LocalizationManager.instance.GetLocalizedValue("levelUpStatNotSelected"));
                if (deepDebug == true)
                { Debug.Log("[LevelUp] Stat Increase not yet selected"); }
            }
            else
            {
                if (deepDebug == true)
                { Debug.Log("[LevelUp] Moving on to Stat Increase screen"); }
                BuildLevelUpScreen2();
                levelUpScreen1.SetActive(false);
                levelUpScreen2.SetActive(true);
            }
        }
        else
        {
            // Reached when no stat raise is owed or one has been chosen. Without an ability pick
            // the method returns before it changes anything on the character.
            if (abilityPicked == string.Empty || abilityPicked == null)
            {
                // ability has not been selected, return with message
                ExploreManager.instance.PopUpMessage(LocalizationManager.instance.GetLocalizedValue("levelUpAbilityNotSelected"));
                if (deepDebug == true)
                { Debug.Log("[LevelUp] Ability not yet selected"); }
                return;
            }

            // convert the ability selected back into the shortname
            abilityShortName = DataManager.instance.GetAbilityShortName(abilityPicked);

            // Alter player based on standard bonuses
            chm.pc.maxHP += 2;
            // Each level always grants a flat 2 max HP and then heals the character to full,
            // before any other HP gain below.
            chm.pc.currentHP = chm.pc.maxHP;
            if (deepDebug == true)
            { Debug.Log("[LevelUp] Standard HP increase added, character max HP now " + chm.pc.maxHP); }
            if (incProf == true)
            {
                // The proficiency bonus rises by one only on levels whose bonus list contains "1
                // prof".
                chm.pc.charProfBonus += 1;
                if (deepDebug == true)
                { Debug.Log("[LevelUp] Proficiency bonus added, character proficiency now " + chm.pc.charProfBonus); }
            }

            if (incStat == true)
            {
                // `pickedStat` can only be non-empty here because this branch needs
                // `statIncreased` to be true, and `StatChange` sets both together.
                if (pickedStat == "str")
                { chm.pc.charStrBase += 1; }
                else if (pickedStat == "dex")
                { chm.pc.charDexBase += 1; }
                else if (pickedStat == "con")
                { chm.pc.charConBase += 1; }
                else if (pickedStat == "int")
                { chm.pc.charIntBase += 1; }
                else if (pickedStat == "wis")
                { chm.pc.charWisBase += 1; }
                else if (pickedStat == "cha")
                { chm.pc.charChaBase += 1; }
            }

            int conMod;
            if (incConHP == true)
            {
                // The modifier is read after the stat raise above, so a constitution raise at this
                // level already counts. Only a positive modifier adds HP; a zero or negative one
                // never removes any.
                conMod = GameCalc.StatMod(chm.pc.charConBase);
                if (conMod > 0)
                {
                    chm.pc.maxHP += conMod;
                    chm.pc.currentHP += conMod;
                    if (deepDebug == true)
                    { Debug.Log("[LevelUp] Con Mod HP bonus added, character max HP now " + chm.pc.maxHP); }
                }
                else
                {
                    if (deepDebug == true)
                    { Debug.Log("[LevelUp] Character Con Mod bonus not greater than 0, no HP added"); }
                }
            }

            // Alter player based on ability / proficiency selection. Certain ablities need to be
            // excluded from being added to the playercharacter, but still created a unique stat
            // change - such as adding more hp.
            // Exclusions: Hit points, Armor, Weapon
            if (abilityShortName == "+1 hit point")
            {
                // The fixed "+1 hit point" option raises max HP and current HP by one, and it is
                // never stored as an ability record.
                chm.pc.maxHP += 1;
                chm.pc.currentHP += 1;
                if (deepDebug == true)
                { Debug.Log("[LevelUp] Character selected +1 hit point as ability, hit point added, character max HP now " + chm.pc.maxHP); }
            }
            else if (abilityShortName == "+1 spell point")
            {
                // Raises both the maximum and the current spell points, so the new point can be
                // used right away.
                chm.pc.maxSpellPoints += 1;
                chm.pc.currentSpellPoints += 1;
                if (deepDebug == true)
                { Debug.Log("[LevelUp] Character selected +1 spell point as ability, spell point added, character max SP now " + chm.pc.maxSpellPoints); }
            }
            else if (abilityShortName == "+1 spell slot")
            {
                // The fixed spell slot option raises `spellSlots` by one, and it is not stored as
                // an ability record.
                chm.pc.spellSlots += 1;
                if (deepDebug == true)
                { Debug.Log("[LevelUp] Character selected +1 spell slot as ability, spell slot added, character spell slots now " + chm.pc.spellSlots); }
            }
            else if (GameBoss.instance.ArmorProficiency().Contains(abilityShortName) == true)
            {
                // Proficiencies go into the character's own lists instead of `chm.ability`.
                // `BuildAbilitySelection` reads those lists, so the same proficiency is not
                // offered again.
                chm.pc.AddToList("armorProficiencies", abilityShortName);
                if (deepDebug == true)
                { Debug.Log("[LevelUp] Character selected armor proficiency as ability, added to character armor proficiency list: " + abilityShortName); }
            }
            else if (GameBoss.instance.WeaponProficiency().Contains(abilityShortName) == true)
            {
                // Weapon proficiencies are stored the same way in the character's weapon
                // proficiency list.
                chm.pc.AddToList("weaponProficiencies", abilityShortName);
                if (deepDebug == true)
                { Debug.Log("[LevelUp] Character selected weapon proficiency as ability, added to character weapon proficiency list: " + abilityShortName); }
            }
            else
            {
                // add ability object in list to chm list
                CharAbility newAbility = new CharAbility();
                // Every remaining pick becomes a new `CharAbility` record owned by the player
                // character; the special cases below only set up extra state.
                newAbility.abilityShortName = abilityShortName;
                newAbility.characterId = chm.pc;

                // additional states for certain abilities
                if (abilityShortName == "spellcasting")
                {
                    // Learning spellcasting sets spell points and slots to exactly 1 instead of
                    // adding to them, and it turns on the spell feature in the explore UI.
                    chm.pc.currentSpellPoints = 1;
                    chm.pc.maxSpellPoints = 1;
                    chm.pc.spellSlots = 1;
                    ExploreManager.instance.UpdateFSpell(true);
                }
                if (abilityShortName == "cantrip 1")
                {
                    // The first cantrip sets one slot and turns on the cantrip feature in the
                    // explore UI; each later tier below adds one more slot.
                    chm.pc.cantripSlots = 1;
                    ExploreManager.instance.UpdateFCantrip(true);
                }
                if (abilityShortName == "cantrip 2" || abilityShortName == "cantrip 3" || abilityShortName == "cantrip 4" || abilityShortName == "cantrip 5")
                {
                    chm.pc.cantripSlots += 1;
                }
                if (abilityShortName == "battle rage 1")
                {
                    // Abilities that have uses get a count of 1 for current and max uses.
                    newAbility.abilityCountCurrent = 1;
                    newAbility.abilityCountMax = 1;
                }
                if (abilityShortName == "battle rage 2" || abilityShortName == "battle rage 3" || abilityShortName == "battle rage 4" || abilityShortName == "battle rage 5")
                {
                    // Higher battle rage tiers add their uses to the "battle rage 1" record
                    // instead of their own, which relies on that record being present in
                    // `chm.ability`. The tier's own record is still added below with no count.
                    int rageIndex = chm.GetAbilityIndex("battle rage 1");
                    chm.ability[rageIndex].abilityCountCurrent += 1;
                    chm.ability[rageIndex].abilityCountMax += 1;
                }
                if (abilityShortName == "adrenaline rush")
                {
                    // "adrenaline rush" starts with one use, the same way as the first battle rage
                    // tier.
                    newAbility.abilityCountCurrent = 1;
                    newAbility.abilityCountMax = 1;
                }

                // add new record to playercharacter object
                chm.ability.Add(newAbility);
                if (deepDebug == true)
                { Debug.Log("[LevelUp] Added ability " + newAbility.abilityShortName + " to character"); }
            }

            // increment level
            chm.pc.charLevel += 1;
            if (deepDebug == true)
            { Debug.Log("[LevelUp] Character level set to " + chm.pc.charLevel); }

            // The level is raised before the save, so the saved character already has the new
            // level and all the gains above.
            chm.instance.SaveChar();


            // unity analytics with level and ability selected
            if (GameBoss.unityAnalytics == true)
            {
                // Unity Analytics gets the new level and the short name of the chosen option, but
                // only when `GameBoss.unityAnalytics` is on.
                Analytics.CustomEvent("character level up", new Dictionary<string, object>
                {
                    { "level", chm.pc.charLevel },
                    { "ability", abilityShortName }
                });
            }

            // facebook analytics with level and ability selected
            var levelParams = new Dictionary<string, object>();
            // The Facebook achieved-level event is sent on every completed level up, with no flag
            // guarding it.
            levelParams["fb_level"] = chm.pc.charLevel;
            levelParams["fb_description"] = abilityShortName;
            FB.LogAppEvent(AppEventName.AchievedLevel, null, levelParams);

            // closeout process
            ResetLevelUp();
            // After the reset hides both screens, the explore status and level-up state are
            // refreshed, menus are closed and touch input is turned back on.
            ExploreManager.instance.StatusUpdate();
            ExpMainMenu.instance.CloseButtonOnOff("on");
            ExploreManager.instance.UpdateLevelUpState();
            ExpMainMenu.instance.CloseAllMenus();
            TouchManager.TouchOnOff("on");
        }

    }


    // called by either button 2 on screens 1 & 2
    public void BackButton()
    {
        // if the user is on screen 2, back button will go back to screen one. IF on screen 1, will leave level up
        if (levelUpScreen2.activeSelf == true)
        {
            if (deepDebug == true)
            { Debug.Log("[LevelUp] Back button clicked, going back to ability selection screen"); }

            // Going back from screen 2 drops the stat pick flags. The working value stays on its
            // label until `BuildLevelUpScreen2` reloads it the next time screen 2 opens.
            levelUpScreen2.SetActive(false);
            levelUpScreen1.SetActive(true);

            // clear out the stat pick markers
            pickedStat = string.Empty;
            statIncreased = false;

        }
        else
        {
            if (deepDebug == true)
            { Debug.Log("[LevelUp] Back button clicked, leaving level up process"); }

            // Leaving from screen 1 abandons the level up; the character is not changed and all
            // screen state is reset.
            ResetLevelUp();
            ExpMainMenu.instance.CloseButtonOnOff("on");
            ExpMainMenu.instance.CloseAllMenus();
            TouchManager.TouchOnOff("on");
        }

    }

    //=========================================================================
    // STAT INCREASE METHODS
    //=========================================================================

    private void StatSetup()
    {
        // scrape the player character original stat settings
        statStr = chm.pc.charStrBase;
        // The working copies always start from the character's real base values, so each visit to
        // screen 2 begins with no stat raised.
        statDex = chm.pc.charDexBase;
        statCon = chm.pc.charConBase;
        statInt = chm.pc.charIntBase;
        statWis = chm.pc.charWisBase;
        statCha = chm.pc.charChaBase;

        // update the labels
        statsStr.text = statStr.ToString();
        statsDex.text = statDex.ToString();
        statsCon.text = statCon.ToString();
        statsInt.text = statInt.ToString();
        statsWis.text = statWis.ToString();
        statsCha.text = statCha.ToString();
    }

    /// <summary>
    /// The upper limit of 20 is enforced in `StatChangeMath`; this guard only blocks a second raise
    /// with a message.
    /// </summary>
    public void StatChangeUp(string statName)
    {
        // restrict certain actions - increasing a stat twice, increasing a stat above 20
        if (statIncreased == true)
        { ExploreManager.instance.PopUpMessage(LocalizationManager.instance.GetLocalizedValue("levelUpAbilityAlreadyIncreased")); }
        else
        { StatChange(statName, 1); }
    }

    public void StatChangeDown(string statName)
    {
        // Lowering is only allowed after a raise; otherwise the player gets a message instead.
        if (statIncreased == true)
        { StatChange(statName, -1); }
        else
        { ExploreManager.instance.PopUpMessage(LocalizationManager.instance.GetLocalizedValue("levelUpAbilityNotReduced")); }
    }
    /// <summary>
    /// `statName` picks the working stat, which is recalculated from the character's base value and
    /// pushed to its label. An unknown name leaves both values at 0, so the status below does not
    /// change.
    /// </summary>
    private void StatChange(string statName, int dir)
    {
        int origStat = 0;
        int newStat = 0;
        if (statName == "str")
        {
            origStat = statStr;
            newStat = StatChangeMath(origStat, chm.pc.charStrBase, dir);
            statStr = newStat;
            statsStr.text = statStr.ToString();
        }
        else if (statName == "dex")
        {
            origStat = statDex;
            newStat = StatChangeMath(origStat, chm.pc.charDexBase, dir);
            statDex = newStat;
            statsDex.text = statDex.ToString();
        }
        else if (statName == "con")
        {
            origStat = statCon;
            newStat = StatChangeMath(origStat, chm.pc.charConBase, dir);
            statCon = newStat;
            statsCon.text = statCon.ToString();
        }
        else if (statName == "int")
        {
            origStat = statInt;
            newStat = StatChangeMath(origStat, chm.pc.charIntBase, dir);
            statInt = newStat;
            statsInt.text = statInt.ToString();
        }
        else if (statName == "wis")
        {
            origStat = statWis;
            newStat = StatChangeMath(origStat, chm.pc.charWisBase, dir);
            statWis = newStat;
            statsWis.text = statWis.ToString();
        }
        else if (statName == "cha")
        {
            origStat = statCha;
            newStat = StatChangeMath(origStat, chm.pc.charChaBase, dir);
            statCha = newStat;
            statsCha.text = statCha.ToString();
        }
        else
        {
            origStat = 0;
            newStat = 0;
        }

        // update status
        if (newStat > origStat)
        {
            // The status changes only when the value really moved. A raise blocked at 20 leaves
            // `newStat` equal to `origStat`, so nothing is marked as picked.
            statIncreased = true;
            pickedStat = statName;
        }
        else if (newStat < origStat)
        {
            statIncreased = false;
            pickedStat = string.Empty;
        }
    }

    /// <summary>
    /// The first argument is the working value and the second is the character's base, despite the
    /// parameter names. A raise returns base + 1 while the base is 19 or less: base 19 gives 20,
    /// and base 20 stays 20 with a message. A lowering returns working − 1 only when the working
    /// value is above the base: Dex base 14 shown as 15 gives 14. Lowering a stat that was not
    /// raised leaves it unchanged and shows a message.
    /// </summary>
    private int StatChangeMath(int statBase, int statOrig, int dir)
    {
        int value = 0;

        if (dir == 1)
        {
            if (statIncreased == false)
            {
                if (statOrig <= 19)
                {
                    value = statOrig + dir;
                }
                else
                {
                    value = statOrig;
                    ExploreManager.instance.PopUpMessage(LocalizationManager.instance.GetLocalizedValue("levelUpAbilityTooHigh"));
                }

            }
            else
            {
                value = statOrig;
                ExploreManager.instance.PopUpMessage(LocalizationManager.instance.GetLocalizedValue("levelUpAbilityAlreadyIncreased"));
            }
        }

        if (dir == -1)
        {
            if (statIncreased == false)
            {
                value = statOrig;
                ExploreManager.instance.PopUpMessage(LocalizationManager.instance.GetLocalizedValue("levelUpAbilityNotReduced"));
            }
            else
            {
                if (statOrig < statBase)
                {
                    value = statBase + dir;
                }
                else
                {
                    value = statOrig;
                    ExploreManager.instance.PopUpMessage(LocalizationManager.instance.GetLocalizedValue("levelUpAbilityNotReduced"));
                }

            }
        }

        return value;
    }

}
