using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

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

    public static bool unityAnalytics = true;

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
}
