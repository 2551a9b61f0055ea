using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Parse;

/// <summary>
/// Game-wide settings and rules, kept across scenes as a singleton. It lives in the first scene,
/// and its Start loads the language file and then the nine catalogue tables, one at a time, before
/// the main scene opens.
/// </summary>
public class GameBoss : MonoBehaviour
{
    public static GameBoss instance;

    // Scene names
    public static string sceneMain = "main";
    public static string sceneSignIn = "signin";
    public static string sceneCreateAccount = "createaccount";
    public static string sceneForgotPassword = "forgotpassword";
    public static string sceneCharacterSelection = "characterselection";
    public static string sceneCharacterCreation = "charactercreation";
    public static string sceneExplore = "explore";
    public static string sceneCombat = "combat";

    /// <summary>
    /// The signed-in user's id; empty while nobody is signed in.
    /// </summary>
    public static string parseUserId = string.Empty;

    /// <summary>
    /// Version of the character data, like 1.2.3. A character saved under another version gets
    /// the one-off update when it loads.
    /// </summary>
    public static string characterVersion = "0.2.4";

    /// <summary>
    /// The newest version released, from the backend's config.
    /// </summary>
    public static string currentProdVersion = "0.2.4";

    /// <summary>
    /// Message of the day, from the backend's config; "nothing" means there is none.
    /// </summary>
    public static string motd = "nothing";

    public static bool devMode = false;
    public static bool unityAnalytics = true;
    public static bool useV2Combat = true;
    public static bool visibilityIndicator = false;
    public static bool mobDiscovery = true;

    public static int characterSlotActive = 0;
    public static int numCharAvatars = 24;
    public static int maxLevel = 20;

    // Sprite frames and icons in Resources
    public static string normalItemFrame = "Frames/normalItemFrame";
    public static string magicItemFrame = "Frames/magicItemFrame";
    public static string spellFrame = "Frames/spellFrame";
    public static string cantripFrame = "Frames/cantripFrame";
    public static string abilityFrame = "Frames/abilityFrame";
    public static string npcFrame = "Frames/npcFrame";
    public static string avatarFrame = "Frames/avatarFrame";
    public static string defaultAwardRankZeroIcon = "Icons/Awards/rank0";
    public static string motdNotifyIcon = "Icons/Notify/motd";
    public static string levelupNotifyIcon = "Icons/Notify/levelup";

    /// <summary>
    /// World units per metre of the map; zero until the map reports its scale.
    /// </summary>
    public static float mapScale = 0f;

    // Distances in feet
    public static int visibilityRadiusFt = 500;
    public static int interactionRadiusFt = 150;
    public static int randomSpawnRadiusFt = 1000;
    public static int townSpawnCheckRadius = 5280;
    public static int mobSpacingFt = 100;
    public static int npcSpacingFt = 200;

    // What one spawn round places
    public static int randomMobSpawnCount = 9;
    public static int randomTownSpawnCount = 1;
    public static int randomNPCSpawnCount = 2;

    // Chances in percent
    public static int treasureChance = 25;
    public static int npcRarityChance = 20;

    /// <summary>
    /// Treasure is rolled at most once while this stays false.
    /// </summary>
    public static bool treasureChecked = false;

    // Durations in minutes
    public static int recoveryInterval = 5;
    public static int unconRecoveryTime = 30;
    public static int rageDuration = 10;
    public static int rageRecoveryTime = 60;

    public static int notifyTimeoutSec = 8;

    /// <summary>
    /// The NPC types a spawn round picks from once a merchant and a wizard are about.
    /// </summary>
    public static List<string> npcTypes = new List<string> { "merchant", "wizard", "trainer" };

    public static List<string> randomSpawnDay = new List<string> { "twisted sapling", "goblin", "dust devil", "wolf", "ogre" };
    public static List<string> randomSpawnNight = new List<string> { "dragon kin", "imp", "wolf", "skeleton", "ogre" };

    // The mob handed to combat
    public static MobItem combatMob;
    public static string combatMobName = string.Empty;
    private static bool combatMobLoaded = false;

    // Rage, for the running game only
    public static bool isRaging = false;
    public static System.DateTime? rageStart = null;
    public static string rageNotifyID = string.Empty;

    // Temple healing costs templeHealGold * templeHealMultiplier per hit point
    public static int templeHealGold = 2;
    public static float templeHealMultiplier = 1.25f;

    /// <summary>
    /// Ordered from the lowest rarity to the highest.
    /// </summary>
    public static List<string> rarityLevels = new List<string> { "common", "uncommon", "rare", "very rare", "ultra rare", "legendary" };

    /// <summary>
    /// The mobs this version of the game spawns.
    /// </summary>
    public static List<string> versionMobs = new List<string> { "twisted sapling", "dragon kin", "goblin", "imp", "dust devil", "wolf", "skeleton", "ogre" };

    /// <summary>
    /// Sprites loaded once from Resources, by short name or path.
    /// </summary>
    public static Dictionary<string, Sprite> spriteObjects = new Dictionary<string, Sprite>();

    // Settings, mirrored into PlayerPrefs by the settings screen
    public static float sfxVolume = 1f;
    public static float musicVolume = 0.5f;
    public static bool sfxOn = true;
    public static bool sfxVibrate = true;
    public static bool musicOn = true;
    public static bool rollCombat = false;

    private bool deepDebug = false;

    // The language file and the catalogue tables in StreamingAssets
    private string languageFile = "language_en.json";
    private string[,] dataFiles = {
        { "mobs.json", "mob" }, { "weapons.json", "weapon" }, { "armor.json", "armor" },
        { "abilities.json", "ability" }, { "shop.json", "shop" }, { "items.json", "item" },
        { "spells.json", "spell" }, { "appstore.json", "appstore" }, { "awards.json", "award" } };

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        ParseObject.RegisterSubclass<Character>();
        ParseObject.RegisterSubclass<CharInventory>();
        ParseObject.RegisterSubclass<CharAbility>();
        ParseObject.RegisterSubclass<CharAward>();
        ParseObject.RegisterSubclass<CharRecord>();
        ParseObject.RegisterSubclass<CharDice>();
        ParseObject.RegisterSubclass<GeoMob>();
        ParseObject.RegisterSubclass<GeoTown>();

        Input.location.Start();
        LoadSettings();

        // The message of the day and the newest version come from the backend's config; without
        // an answer they keep the values above.
        ParseConfig.GetAsync().ContinueWith(t =>
        {
            if (!t.IsFaulted)
            {
                motd = t.Result.Get<string>("motd");
                currentProdVersion = t.Result.Get<string>("currentProdVersion");
            }
        });

        StartCoroutine(LoadGame());
    }

    /// <summary>
    /// The tables share DataManager.readResult, so each load is finished before the next starts.
    /// </summary>
    IEnumerator LoadGame()
    {
        LocalizationManager.instance.LoadLocalizedText(languageFile);
        while (!LocalizationManager.instance.GetIsFinished())
        {
            yield return null;
        }

        for (int i = 0; i < dataFiles.GetLength(0); i++)
        {
            DataManager.instance.LoadData(dataFiles[i, 0], dataFiles[i, 1]);
            while (!IsTableLoaded(dataFiles[i, 1]))
            {
                yield return null;
            }
            if (deepDebug)
                Debug.Log("[GameBoss] Loaded " + dataFiles[i, 0]);
        }

        Debug.Log("[GameBoss] Language file and " + dataFiles.GetLength(0) + " tables loaded");

        SceneManager.LoadScene(sceneMain);
    }

    /// <summary>
    /// The settings screen keeps its values in PlayerPrefs; a value not kept yet is written there
    /// from the defaults above, so the screen shows what is in force. devMode is read from the
    /// "devMode" key and is off unless it says "true".
    /// </summary>
    private void LoadSettings()
    {
        sfxVolume = LoadFloat("sfxVolume", sfxVolume);
        musicVolume = LoadFloat("musicVolume", musicVolume);
        sfxOn = LoadBool("sfxOn", sfxOn);
        sfxVibrate = LoadBool("sfxVibrate", sfxVibrate);
        musicOn = LoadBool("musicOn", musicOn);
        rollCombat = LoadBool("rollCombat", rollCombat);
        devMode = PlayerPrefs.GetString("devMode") == "true";
    }

    private float LoadFloat(string key, float value)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.SetFloat(key, value);
        }
        return PlayerPrefs.GetFloat(key);
    }

    private bool LoadBool(string key, bool value)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.SetString(key, value ? "true" : "false");
        }
        return PlayerPrefs.GetString(key) == "true";
    }

    private bool IsTableLoaded(string dataType)
    {
        DataManager dm = DataManager.instance;
        switch (dataType)
        {
            case "mob": return dm.GetIsMobFinished();
            case "weapon": return dm.GetIsWeaponFinished();
            case "armor": return dm.GetIsArmorFinished();
            case "ability": return dm.GetIsAbilityFinished();
            case "shop": return dm.GetIsShopFinished();
            case "item": return dm.GetIsItemFinished();
            case "spell": return dm.GetIsSpellFinished();
            case "appstore": return dm.GetIsAppStoreFinished();
            default: return dm.GetIsAchievementFinished();
        }
    }

    /// <summary>
    /// The cumulative XP a character needs to reach a level; level 1 needs none.
    /// </summary>
    public int XPforLevel(int level)
    {
        int[] thresholds = { 0, 300, 900, 2700, 6500, 14000, 23000, 34000, 48000, 64000,
            85000, 100000, 120000, 140000, 165000, 195000, 225000, 265000, 305000, 355000 };
        if (level < 1)
        {
            return 0;
        }
        return thresholds[System.Math.Min(level, thresholds.Length) - 1];
    }

    public bool CheckLevelUp()
    {
        return chm.pc.charLevel < maxLevel && chm.pc.charXP >= XPforLevel(chm.pc.charLevel + 1);
    }

    /// <summary>
    /// What reaching a level brings besides the ability pick: hit points for the Con modifier at
    /// every level, a proficiency point at 5, 9, 13 and 17, and an ability score point at 4, 8, 12,
    /// 16 and 19.
    /// </summary>
    public List<string> StandardLevelBonus(int newLevel)
    {
        List<string> bonus = new List<string>();
        if (newLevel == 5 || newLevel == 9 || newLevel == 13 || newLevel == 17)
        {
            bonus.Add("1 prof");
        }
        bonus.Add("con mod hp");
        if (newLevel == 4 || newLevel == 8 || newLevel == 12 || newLevel == 16 || newLevel == 19)
        {
            bonus.Add("1 stat");
        }
        return bonus;
    }

    public int MaxSpellPoints()
    {
        return 10;
    }

    public int MaxSpellSlots()
    {
        return 5;
    }

    public List<string> ArmorProficiency()
    {
        return new List<string> { "Light Armor", "Medium Armor", "Heavy Armor", "Shields" };
    }

    public List<string> WeaponProficiency()
    {
        return new List<string> { "Simple Weapons", "Martial Weapons" };
    }

    /// <summary>
    /// The player's tier on the mob challenge-rating scale: one tier for every two levels.
    /// </summary>
    public int GetPlayerTier()
    {
        return GameCalc.IntDivRndUp(chm.pc.charLevel, 2);
    }

    /// <summary>
    /// "night" 22-5, "dawn" 6-8, "day" 9-17 and "dusk" 18-21, by the device's local hour.
    /// </summary>
    public string GetTimeOfDay()
    {
        int hour = System.DateTime.Now.Hour;
        if (hour >= 22 || hour <= 5)
        {
            return "night";
        }
        if (hour <= 8)
        {
            return "dawn";
        }
        if (hour <= 17)
        {
            return "day";
        }
        return "dusk";
    }

    /// <summary>
    /// Hit points and spell points come back each recoveryInterval: while resting, counted from the
    /// later of the rest start and the last recovery, and while recovering in the open from the last
    /// recovery. An unconscious character comes round with 1 HP once unconRecoveryTime has passed.
    /// With full points the recovery clock just follows the time, so a later loss starts a fresh
    /// interval. Battle rage comes back once rageRecoveryTime has passed since it was used.
    /// </summary>
    public void CheckForRecovery()
    {
        Character pc = chm.pc;
        System.DateTime now = System.DateTime.UtcNow;
        bool recovered = false;

        if (pc.charStatus == "uncon")
        {
            if (System.DateTime.Parse(pc.charStatusStartTime).AddMinutes(unconRecoveryTime) <= now)
            {
                pc.charStatus = "normal";
                pc.charStatusStartTime = now.ToString();
                pc.charLastRecoveryTime = now.ToString();
                if (pc.currentHP < 1)
                {
                    pc.currentHP = 1;
                }
                recovered = true;
            }
        }
        else
        {
            int hp = pc.currentHP;
            string hpTime = pc.charLastRecoveryTime;
            recovered = RecoverPoints(pc, ref hp, pc.maxHP, ref hpTime, now);
            pc.currentHP = hp;
            pc.charLastRecoveryTime = hpTime;
        }

        int sp = pc.currentSpellPoints;
        string spTime = pc.charLastSPRecoveryTime;
        recovered |= RecoverPoints(pc, ref sp, pc.maxSpellPoints, ref spTime, now);
        pc.currentSpellPoints = sp;
        pc.charLastSPRecoveryTime = spTime;

        int rage = chm.GetAbilityIndex("battle rage 1");
        if (rage >= 0 && !string.IsNullOrEmpty(chm.ability[rage].abilityLastUsed)
            && System.DateTime.Parse(chm.ability[rage].abilityLastUsed).AddMinutes(rageRecoveryTime) <= now)
        {
            chm.ability[rage].abilityCountCurrent = chm.ability[rage].abilityCountMax;
            chm.ability[rage].abilityLastUsed = string.Empty;
            chm.ability[rage].abilityLastRecovered = now.ToString();
            recovered = true;
        }

        if (recovered)
        {
            if (deepDebug)
                Debug.Log("[GameBoss] Recovery: " + pc.charStatus + ", HP " + pc.currentHP + "/" + pc.maxHP + ", SP " + pc.currentSpellPoints + "/" + pc.maxSpellPoints);
            chm.instance.SaveChar();
        }
    }

    /// <summary>
    /// Adds the points of the whole recoveryIntervals since lastTime, 1 a step, 2 resting in the
    /// open and 4 at an inn, up to max, and moves lastTime on by those steps; returns whether any
    /// came back. With full points lastTime just follows the time.
    /// </summary>
    private bool RecoverPoints(Character pc, ref int current, int max, ref string lastTime, System.DateTime now)
    {
        if (current >= max)
        {
            lastTime = now.ToString();
            return false;
        }

        bool resting = pc.charStatus == "restopen" || pc.charStatus == "restinn";
        System.DateTime from = System.DateTime.Parse(lastTime);
        if (resting)
        {
            System.DateTime restStart = System.DateTime.Parse(pc.charStatusStartTime);
            if (restStart > from)
            {
                from = restStart;
            }
        }

        int intervals = (int)((now - from).TotalMinutes / recoveryInterval);
        if (intervals <= 0)
        {
            return false;
        }
        int perInterval = pc.charStatus == "restinn" ? 4 : resting ? 2 : 1;
        current = System.Math.Min(max, current + intervals * perInterval);
        lastTime = from.AddMinutes(intervals * recoveryInterval).ToString();
        return true;
    }

    /// <summary>
    /// The spells (not cantrips) the character knows.
    /// </summary>
    public int SpellsKnown()
    {
        return CountSpells(false);
    }

    public int CantripsKnown()
    {
        return CountSpells(true);
    }

    private int CountSpells(bool cantrips)
    {
        int count = 0;
        foreach (string shortName in chm.pc.spellsKnown)
        {
            SpellItem spell = DataManager.instance.GetSpellData(shortName);
            if (spell != null && spell.isCantrip == cantrips)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// The catalogue price of any item or spell; 0 for a short name the catalogue lacks.
    /// </summary>
    public int GetItemBuyPrice(string shortName)
    {
        IAllItems item = DataManager.instance.GetItemByShortName(shortName);
        return item == null ? 0 : item.GetPrice();
    }

    /// <summary>
    /// What a merchant pays: half the buy price, rounded down, whether or not the item is held.
    /// </summary>
    public int GetItemSellPrice(string shortName)
    {
        return GetItemBuyPrice(shortName) / 2;
    }

    /// <summary>
    /// Takes the price from the character's gold; false when the gold is short. Goods go into the
    /// inventory; for a spell only the gold is taken, as the callers add the spell themselves.
    /// </summary>
    public bool BuyItem(string shortName)
    {
        int price = GetItemBuyPrice(shortName);
        if (chm.pc.charGold < price)
        {
            return false;
        }

        chm.pc.charGold -= price;
        if (DataManager.instance.GetItemTypeByShortName(shortName) != "spell")
        {
            chm.AdjustInventoryByShortName(shortName, 1);
            chm.instance.SaveChar();
        }
        return true;
    }

    /// <summary>
    /// Sells one of the item for GetItemSellPrice; false when none can be sold (none held, or only
    /// the one that is equipped).
    /// </summary>
    public bool SellItem(string shortName)
    {
        int index = chm.GetInvIndexByShortName(shortName);
        if (index < 0 || chm.inv[index].itemType == "shop" || chm.inv[index].itemCount < (chm.inv[index].isEquipped ? 2 : 1))
        {
            return false;
        }

        chm.pc.charGold += GetItemSellPrice(shortName);
        chm.AdjustInventoryByShortName(shortName, -1);
        chm.instance.SaveChar();
        return true;
    }

    /// <summary>
    /// A healing potion heals itemEffectAmount HP up to maxHP; a revive ward brings an unconscious
    /// character round with at least itemEffectAmount HP. One is taken from the inventory. False,
    /// with nothing used, when none is held or it would do nothing.
    /// </summary>
    public bool UseShopItem(string shortName)
    {
        ShopItem item = DataManager.instance.GetShopData(shortName);
        Character pc = chm.pc;
        if (item == null || chm.GetItemCountByShortName(shortName) < 1)
        {
            return false;
        }

        if (shortName == "healing potion" && pc.charStatus != "uncon" && pc.currentHP < pc.maxHP)
        {
            pc.currentHP = System.Math.Min(pc.maxHP, pc.currentHP + item.itemEffectAmount);
        }
        else if (shortName == "revive ward" && pc.charStatus == "uncon")
        {
            pc.charStatus = "normal";
            pc.charStatusStartTime = System.DateTime.UtcNow.ToString();
            pc.charLastRecoveryTime = pc.charStatusStartTime;
            pc.currentHP = System.Math.Max(pc.currentHP, item.itemEffectAmount);
        }
        else
        {
            return false;
        }

        chm.AdjustInventoryByShortName(shortName, -1);
        chm.instance.SaveChar();
        return true;
    }

    /// <summary>
    /// Marks the inventory row of an item equipped or not; an item still held in another slot stays
    /// equipped.
    /// </summary>
    private void SetEquipped(string shortName, bool equipped)
    {
        int index = chm.GetInvIndexByShortName(shortName);
        if (index >= 0)
        {
            chm.inv[index].isEquipped = equipped || chm.GetIsItemEquipped(shortName);
        }
    }

    private bool IsHeld(string shortName, string itemType)
    {
        int index = chm.GetInvIndexByShortName(shortName);
        return index >= 0 && chm.inv[index].itemCount > 0 && chm.inv[index].itemType == itemType;
    }

    private bool IsShield(string shortName)
    {
        ArmorStats armor = DataManager.instance.GetArmorData(shortName);
        return armor != null && armor.armType == "Shields";
    }

    /// <summary>
    /// Armour and shields are worn only with the proficiency their armType names.
    /// </summary>
    private bool IsProficient(string shortName)
    {
        ArmorStats armor = DataManager.instance.GetArmorData(shortName);
        return armor != null && chm.pc.armorProficiencies.Contains(armor.armType);
    }

    private int WeaponHands(string shortName)
    {
        if (string.IsNullOrEmpty(shortName))
        {
            return 0;
        }
        WeaponStats weapon = DataManager.instance.GetWeaponData(shortName);
        return weapon != null && weapon.weaponHands == 2 ? 2 : 1;
    }

    /// <summary>
    /// Wears held armour that is not a shield and that the character is proficient with, freeing
    /// the armour worn before.
    /// </summary>
    public bool ChangeArmor(string shortName)
    {
        if (!IsHeld(shortName, "armor") || IsShield(shortName) || !IsProficient(shortName) || chm.pc.bodyItem == shortName)
        {
            return false;
        }

        string previous = chm.pc.bodyItem;
        chm.pc.bodyItem = shortName;
        if (!string.IsNullOrEmpty(previous))
        {
            SetEquipped(previous, false);
        }
        SetEquipped(shortName, true);
        chm.instance.SaveChar();
        return true;
    }

    /// <summary>
    /// Puts a held weapon or shield in "primaryHand" or "offHand". A two-handed weapon fills both
    /// hands, so the other hand is freed; a one-handed item frees a two-handed weapon held in the
    /// other hand. One item held once can't be in both hands. A shield needs its proficiency.
    /// </summary>
    public bool ChangeHandItem(string shortName, string bodyLocation)
    {
        string otherLocation = bodyLocation == "primaryHand" ? "offHand" : "primaryHand";
        string current = Slot(bodyLocation);
        string other = Slot(otherLocation);
        bool held = IsHeld(shortName, "weapon") || (IsHeld(shortName, "armor") && IsShield(shortName) && IsProficient(shortName));
        if (!held || current == shortName || (other == shortName && chm.GetItemCountByShortName(shortName) < 2))
        {
            return false;
        }

        SetSlot(bodyLocation, shortName);
        if (WeaponHands(shortName) == 2 || WeaponHands(other) == 2)
        {
            SetSlot(otherLocation, string.Empty);
        }

        if (!string.IsNullOrEmpty(current))
        {
            SetEquipped(current, false);
        }
        if (!string.IsNullOrEmpty(other))
        {
            SetEquipped(other, false);
        }
        SetEquipped(shortName, true);
        chm.instance.SaveChar();
        return true;
    }

    /// <summary>
    /// Puts a held magic item that is not worn elsewhere in "magicSlot1", "magicSlot2" or
    /// "magicSlot3", freeing the item that slot held.
    /// </summary>
    public bool ChangeMagicItem(string shortName, string bodyLocation)
    {
        ItemItem item = DataManager.instance.GetItemData(shortName);
        if (!IsHeld(shortName, "item") || item == null || !item.isMagical || chm.GetIsItemEquipped(shortName) || !bodyLocation.StartsWith("magicSlot"))
        {
            return false;
        }

        string previous = Slot(bodyLocation);
        SetSlot(bodyLocation, shortName);
        if (!string.IsNullOrEmpty(previous))
        {
            SetEquipped(previous, false);
        }
        SetEquipped(shortName, true);
        chm.instance.SaveChar();
        return true;
    }

    /// <summary>
    /// The item in a body location ("body", "primaryHand", "offHand", "magicSlot1" to "magicSlot3");
    /// null for any other location.
    /// </summary>
    private string Slot(string bodyLocation)
    {
        Character pc = chm.pc;
        switch (bodyLocation)
        {
            case "body": return pc.bodyItem;
            case "primaryHand": return pc.primaryHandItem;
            case "offHand": return pc.offHandItem;
            case "magicSlot1": return pc.magicSlot1;
            case "magicSlot2": return pc.magicSlot2;
            case "magicSlot3": return pc.magicSlot3;
            default: return null;
        }
    }

    private void SetSlot(string bodyLocation, string shortName)
    {
        Character pc = chm.pc;
        switch (bodyLocation)
        {
            case "body": pc.bodyItem = shortName; break;
            case "primaryHand": pc.primaryHandItem = shortName; break;
            case "offHand": pc.offHandItem = shortName; break;
            case "magicSlot1": pc.magicSlot1 = shortName; break;
            case "magicSlot2": pc.magicSlot2 = shortName; break;
            case "magicSlot3": pc.magicSlot3 = shortName; break;
        }
    }

    /// <summary>
    /// Empties the slot holding the item; false when that slot does not hold it.
    /// </summary>
    public bool UnequipItem(string shortName, string bodyLocation)
    {
        if (string.IsNullOrEmpty(shortName) || Slot(bodyLocation) != shortName)
        {
            return false;
        }

        SetSlot(bodyLocation, string.Empty);
        SetEquipped(shortName, false);
        chm.instance.SaveChar();
        return true;
    }

    /// <summary>
    /// The hands the held weapons and shield use; 2 with a two-handed weapon.
    /// </summary>
    public int TotalWeaponHands()
    {
        return WeaponHands(chm.pc.primaryHandItem) + WeaponHands(chm.pc.offHandItem);
    }

    /// <summary>
    /// Worn armour gives its armACBonus plus the Dex modifier up to the armour's
    /// dexterityModifierMax; unarmoured it is 10 plus the Dex modifier. A shield adds its armACBonus
    /// once, in either hand or both, and each magic item worn adds its effect amount.
    /// </summary>
    public int GetCharAC()
    {
        Character pc = chm.pc;
        int dexMod = GameCalc.StatMod(pc.charDexBase);
        int ac = 10 + dexMod;

        ArmorStats armor = string.IsNullOrEmpty(pc.bodyItem) ? null : DataManager.instance.GetArmorData(pc.bodyItem);
        if (armor != null)
        {
            ac = armor.armACBonus + System.Math.Min(dexMod, armor.dexterityModifierMax);
        }
        string shield = IsShield(pc.primaryHandItem) ? pc.primaryHandItem : IsShield(pc.offHandItem) ? pc.offHandItem : null;
        if (shield != null)
        {
            ac += DataManager.instance.GetArmorData(shield).armACBonus;
        }
        foreach (string magicItem in new string[] { pc.magicSlot1, pc.magicSlot2, pc.magicSlot3 })
        {
            if (!string.IsNullOrEmpty(magicItem))
            {
                ac += DataManager.instance.GetMagicItemEffectAmount(magicItem);
            }
        }
        return ac;
    }

    /// <summary>
    /// Hands the touched mob to combat: its map object's name (its GeoMob id), and a fresh copy of
    /// the catalogue entry its GOData names, at full hit points.
    /// </summary>
    public void SetCombatMob(GameObject mob)
    {
        combatMobLoaded = false;
        combatMobName = mob.name;
        string shortName = mob.GetComponentInChildren<GOData>().ShortName;
        combatMob = JsonUtility.FromJson<MobItem>(JsonUtility.ToJson(DataManager.instance.GetMobData(shortName)));
        combatMob.currentHP = combatMob.maxHP;
        combatMobLoaded = true;
    }

    public bool GetIsCombatMobLoaded()
    {
        return combatMobLoaded;
    }
}
