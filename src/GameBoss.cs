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

    public static string currentProdVersion = "0.2.4";

    /// <summary>
    /// Message of the day; "nothing" means there is none.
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

    public static List<string> randomSpawnDay = new List<string> { "twisted sapling", "goblin", "wolf", "ogre" };
    public static List<string> randomSpawnNight = new List<string> { "dragon kin", "wolf", "skeleton", "ogre" };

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
    public static List<string> versionMobs = new List<string> { "twisted sapling", "dragon kin", "goblin", "wolf", "skeleton", "ogre" };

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

    public List<string> StandardLevelBonus(int newLevel) { throw new System.NotImplementedException("Level up"); }
    public int MaxSpellPoints() { throw new System.NotImplementedException("Level up"); }
    public int MaxSpellSlots() { throw new System.NotImplementedException("Level up"); }
    public List<string> ArmorProficiency() { throw new System.NotImplementedException("Level up"); }
    public List<string> WeaponProficiency() { throw new System.NotImplementedException("Level up"); }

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
    /// Hit points come back each recoveryInterval: while resting, counted from the later of the rest
    /// start and the last recovery, and while recovering in the open from the last recovery. An
    /// unconscious character comes round with 1 HP once unconRecoveryTime has passed. With full HP
    /// the recovery clock just follows the time, so a later wound starts a fresh interval.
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
        else if (pc.currentHP < pc.maxHP)
        {
            bool resting = pc.charStatus == "restopen" || pc.charStatus == "restinn";
            System.DateTime from = System.DateTime.Parse(pc.charLastRecoveryTime);
            if (resting && System.DateTime.Parse(pc.charStatusStartTime) > from)
            {
                from = System.DateTime.Parse(pc.charStatusStartTime);
            }

            int intervals = (int)((now - from).TotalMinutes / recoveryInterval);
            if (intervals > 0)
            {
                int perInterval = pc.charStatus == "restinn" ? 4 : resting ? 2 : 1;
                pc.currentHP = System.Math.Min(pc.maxHP, pc.currentHP + intervals * perInterval);
                pc.charLastRecoveryTime = from.AddMinutes(intervals * recoveryInterval).ToString();
                recovered = true;
            }
        }
        else
        {
            pc.charLastRecoveryTime = now.ToString();
        }

        if (recovered)
        {
            if (deepDebug)
                Debug.Log("[GameBoss] Recovery: " + pc.charStatus + ", HP " + pc.currentHP + "/" + pc.maxHP);
            chm.instance.SaveChar();
        }
    }

    public int SpellsKnown() { throw new System.NotImplementedException("Character screens"); }
    public int CantripsKnown() { throw new System.NotImplementedException("Character screens"); }

    public int GetItemBuyPrice(string shortName) { throw new System.NotImplementedException("Items and trade"); }
    public int GetItemSellPrice(string shortName) { throw new System.NotImplementedException("Items and trade"); }
    public bool BuyItem(string shortName) { throw new System.NotImplementedException("Items and trade"); }
    public bool SellItem(string shortName) { throw new System.NotImplementedException("Items and trade"); }
    public bool UseShopItem(string shortName) { throw new System.NotImplementedException("Items and trade"); }
    public bool ChangeArmor(string shortName) { throw new System.NotImplementedException("Items and trade"); }
    public bool ChangeHandItem(string shortName, string bodyLocation) { throw new System.NotImplementedException("Items and trade"); }
    public bool ChangeMagicItem(string shortName, string bodyLocation) { throw new System.NotImplementedException("Items and trade"); }
    public bool UnequipItem(string shortName, string bodyLocation) { throw new System.NotImplementedException("Items and trade"); }
    public int TotalWeaponHands() { throw new System.NotImplementedException("Items and trade"); }
    public int GetCharAC() { throw new System.NotImplementedException("Items and trade"); }

    public void SetCombatMob(GameObject mob) { throw new System.NotImplementedException("Combat"); }
    public bool GetIsCombatMobLoaded() { throw new System.NotImplementedException("Combat"); }
}
