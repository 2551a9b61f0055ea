/*
 * Builds the explore scene and the prefab helpers the combat scene also uses. WorldPrefab makes
 * the tagged map objects that MobPrefabRef collects, PrefabScript, ListRow and ItemScreen make UI
 * prefabs with their fields filled, and ExploreScene lays out the map, the Player with its two
 * trigger spheres, ExploreManager's canvases, the sky and notifications before ExpMainMenuObjects
 * builds the menu. A parent is always filled before any Fill that places children under it, and
 * screens are switched off only after their contents exist.
 */
using System.Linq;
using Mapbox.Unity.Map;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The explore scene: the map, the Player, the spawners, the menus and their prefabs.</summary>
public static partial class Scenes
{
    static GameObject UnderNew(GameObject parent, string name)
    {
        return Child(parent.transform, name);
    }

    /// <summary>A prefab holding the script, its UI fields filled under it.</summary>
    static T PrefabScript<T>(string name) where T : Component
    {
        // Fill runs with no names and no parent, so every public UI field still unset is created
        // as a child of the prefab itself.
        T script = EngineLoop.Prefab(name).AddComponent<T>();
        Fill(script);
        return script;
    }

    static GameObject ListRow(string name)
    {
        ListItem row = PrefabScript<ListItem>(name);
        row.itemButton.gameObject.AddComponent<ListItemData>();
        return row.gameObject;
    }

    static GameObject ItemScreen(string name)
    {
        ItemScreenItem screen = PrefabScript<ItemScreenItem>(name);
        screen.itemName.gameObject.AddComponent<ListItemData>();
        Child(screen.itemAction1.transform, "label").AddComponent<Text>();
        Child(screen.itemAction2.transform, "label").AddComponent<Text>();
        return screen.gameObject;
    }

    /// <summary>A world object the map places: tagged, with a collider, GOData or GOTownData, a model and, for camps and towns, a fire.</summary>
    static GameObject WorldPrefab(string key, string tag, float radius)
    {
        GameObject prefab = EngineLoop.Prefab(key);
        prefab.tag = tag;
        prefab.AddComponent<SphereCollider>().radius = radius;
        if (tag == "town") prefab.AddComponent<GOTownData>();
        else prefab.AddComponent<GOData>();
        Child(prefab.transform, "model").AddComponent<MeshRenderer>();
        if (tag == "npc" || tag == "town") Child(prefab.transform, "campfire").AddComponent<Light>().enabled = false;
        return prefab;
    }

    static void ExploreScene()
    {
        // the map, the parent of everything spawned
        AbstractMap map = Script<AbstractMap>("Map");
        MobPrefabRef prefabs = Script<MobPrefabRef>("MobPrefabRef");
        // The list is built in a fixed order: every mob, then each npc type in every rarity, named
        // type plus rarity, then treasure and town; with two npc types and three rarities that is
        // six npc prefabs after the mobs. Collider radii are 2 for mobs and treasure, 3 for npcs
        // and 8 for the town.
        foreach (string mob in GameBoss.versionMobs) prefabs.prefabs.Add(WorldPrefab(mob, "mob", 2f));
        foreach (string npc in GameBoss.npcTypes)
            foreach (string rarity in GameBoss.rarityLevels) prefabs.prefabs.Add(WorldPrefab(npc + rarity, "npc", 3f));
        prefabs.prefabs.Add(WorldPrefab("treasure", "treasure", 2f));
        prefabs.prefabs.Add(WorldPrefab("town", "town", 8f));
        SpawnMob2 spawner = Script<SpawnMob2>("SpawnMob2");
        spawner._map = map;
        spawner.spawnParent = map.transform;
        Script<SpawnController>("SpawnController");
        Script<NearbyMobQuery>("NearbyMobQuery");
        Script<TouchManager>("TouchManager");
        Script<MrAnimator>("MrAnimator");
        Script<Leaderboard>("Leaderboard");

        // the Player, at the world origin
        AvatarManager avatar = Script<AvatarManager>("Player");
        // The model child must exist before the Fill below, which puts the three renderers under
        // it rather than under the Player object.
        avatar.playerModel = Child(avatar.transform, "model");
        avatar.playerModel.AddComponent<Animator>();
        Fill(avatar, avatar.playerModel.transform, "bodyRenderer", "hairRenderer", "earsRenderer");

        // ExploreManager and its canvases
        ExploreManager explore = Script<ExploreManager>("ExploreManager");
        // Only these roots are filled here, directly under ExploreManager's object; the calls that
        // follow place children under them, so they must come after.
        Fill(explore, null, "popupCanvas", "hudCanvas", "uiCanvas", "loadingPanel", "attributionCanvas", "exploreLight", "exploreCamera", "emptyObject");
        Fill(explore, explore.popupCanvas.transform, "popupText", "okButton", "exploreButton", "fightButton", "leaveButton");
        // exploreButton ends in Button, so Fill gave it a Button wired to a matching method; its
        // text object goes under that button.
        Fill(explore, explore.exploreButton.transform, "exploreButtonText");
        Fill(explore, explore.hudCanvas.transform, "playerHealth", "playerXPtoLevel", "devInfoBox", "timerArea");
        explore.playerHealth.maxValue = explore.playerXPtoLevel.maxValue = 100;
        Fill(explore, explore.timerArea.transform, "timerText", "timerTime");
        Fill(explore, explore.loadingPanel.transform, "panelText");
        explore.uiCanvasGroup = explore.uiCanvas.AddComponent<CanvasGroup>();
        explore.mapObject = map.gameObject;
        // mobVisibility and interactionRange are children of the Player object, so their trigger
        // spheres move with the Player, and their MeshRenderers stay disabled.
        explore.mobVisibility = UnderNew(avatar.gameObject, "mobVisibility");
        explore.mobVisibility.AddComponent<SphereCollider>().isTrigger = true;
        explore.mobVisibility.AddComponent<VisibilityTrigger>();
        explore.mobVisibility.AddComponent<MeshRenderer>().enabled = false;
        explore.interactionRange = UnderNew(avatar.gameObject, "interactionRange");
        explore.interactionRange.AddComponent<SphereCollider>().isTrigger = true;
        explore.interactionRange.AddComponent<InteractionRangeTrigger>();
        explore.interactionRange.AddComponent<MeshRenderer>().enabled = false;
        explore.popupCanvas.SetActive(false);
        explore.loadingPanel.SetActive(false);
        explore.exploreLight.AddComponent<Light>();
        // Camera.main looks for the MainCamera tag, and Host's tap command projects world objects
        // through Camera.main.
        explore.exploreCamera.tag = "MainCamera";
        explore.exploreCamera.AddComponent<Camera>();
        explore.exploreCamera.AddComponent<FreeCamera>().lookAt = avatar.transform;

        GPSinfo gps = explore.hudCanvas.AddComponent<GPSinfo>();
        gps.messageBox = Child(explore.hudCanvas.transform, "gpsInfo").AddComponent<Text>();
        SkyboxManager sky = Script<SkyboxManager>("SkyboxManager");
        sky.dawnSkybox = Resources.Load<Material>("Skyboxes/dawn");
        sky.daySkybox = Resources.Load<Material>("Skyboxes/day");
        sky.duskSkybox = Resources.Load<Material>("Skyboxes/dusk");
        sky.nightSkybox = Resources.Load<Material>("Skyboxes/night");
        // The Light was added to exploreLight above; if that line came after this one,
        // GetComponent would give mainLight null.
        sky.mainLight = explore.exploreLight.GetComponent<Light>();

        ExpMainMenuObjects();

        NotifyManager notify = Script<NotifyManager>("NotifyManager");
        Fill(notify, null, "notifyCanvas", "bigNotifyCanvas");
        // The three notification prefabs share the Notification script and differ only in the
        // prefab name they are made under.
        notify.notifyMessagePrefab = PrefabScript<Notification>("notifyMessage").gameObject;
        notify.notifyMessageButtonPrefab = PrefabScript<Notification>("notifyMessageButton").gameObject;
        notify.notifyBigMessagePrefab = PrefabScript<Notification>("notifyBigMessage").gameObject;
    }

    /// <summary>The main menu: its screens under mainCanvas, each holding its own fields.</summary>
    static void ExpMainMenuObjects()
    {
        ExpMainMenu menu = Script<ExpMainMenu>("ExpMainMenu");
        menu.listItemPrefab = ListRow("listItem");
        // This frame row is reused later as LevelUp's listItemPrefab, so both scripts share one
        // prefab object.
        menu.listItemFramePrefab = ListRow("listItemFrame");
        menu.listItemNoDescPrefab = ListRow("listItemNoDesc");
        menu.listItemNoDescFramePrefab = ListRow("listItemNoDescFrame");
        menu.listItemStorePrefab = ListRow("listItemStore");
        menu.listItemStoreNoFrame = ListRow("listItemStoreNoFrame");
        menu.itemScreenPrefab = ItemScreen("itemScreenItem");
        menu.itemScreenFramePrefab = ItemScreen("itemScreenItemFrame");
        menu.itemScreenStorePrefab = ItemScreen("itemScreenItemStore");
        menu.itemScreenFrameStorePrefab = ItemScreen("itemScreenItemFrameStore");
        menu.textItemPrefab = TextRow("textItem");
        menu.gridItemPrefab = PrefabScript<GridItem>("gridItem").gameObject;
        menu.leaderPrefab = PrefabScript<LeaderItem>("leaderItem").gameObject;
        AwardGrid awardCell = PrefabScript<AwardGrid>("awardGrid");
        AwardDetail awardDetail = PrefabScript<AwardDetail>("awardDetail");
        // awardProgress was created by PrefabScript, so it exists before its maximum is set; the
        // detail prefab is held by the award cell, not the menu.
        awardDetail.awardProgress.maxValue = 100;
        awardCell.awardDetailPrefab = awardDetail.gameObject;
        menu.awardGridPrefab = awardCell.gameObject;

        Fill(menu, null, "mainCanvas");
        menu.mainCanvasGroup = menu.mainCanvas.AddComponent<CanvasGroup>();
        // Each name must be a public GameObject field of ExpMainMenu, because the loops below read
        // them back by reflection and cast them to GameObject.
        string[] screens = { "mainMenu", "settingsMenu", "inventoryMenu", "storeMenu", "useItemScreen", "spellScreen", "abilityScreen",
            "charInfoScreen", "itemScreen", "equipScreen", "inventoryScreen", "selectItemScreen", "npcScreen", "gridScreen", "justTextScreen",
            "listScreen", "awardScreen", "townScreen", "templeScreen", "townMagicScreen", "closeButton" };
        Fill(menu, menu.mainCanvas.transform, screens);
        // Each row names the screen whose object becomes the parent, then the fields created under
        // it; inventoryMenu, abilityScreen, itemScreen and closeButton have no row and stay empty.
        string[][] parts = {
            new[] { "mainMenu", "restStartButton", "restStopButton", "versionInfo", "recoverCharButton", "increaseXPButton", "increaseGoldButton", "saveButton", "itemsButton", "devInfoButton", "localNotifyButton" },
            new[] { "settingsMenu", "settingsSFXvolume", "settingsSFXslider", "settingsSFXon", "settingsSFXvibrate", "settingsMusicvolume", "settingsMusicslider", "settingsMusicon", "settingsCombatRollon" },
            new[] { "useItemScreen", "useContent" },
            new[] { "spellScreen", "spellScreenHeader", "spellScreenContent", "spellScreenFooter" },
            new[] { "storeMenu", "storeContent", "storeFooter", "storeHeader" },
            new[] { "charInfoScreen", "levelUpButton", "learnSpellsButton", "charInfoContent", "charInfoAvatar", "charFrame", "charInfoName", "charInfoHP", "charInfoSP", "charInfoGold", "charInfoAC", "charInfoSpellbook", "charInfoAbilities" },
            new[] { "equipScreen", "equipBodyContent", "equipPrimaryHandContent", "equipOffHandContent", "equipMagicItem1", "equipMagicItem2", "equipMagicItem3" },
            new[] { "inventoryScreen", "inventoryContent" },
            new[] { "selectItemScreen", "selectItemScreenHeader", "selectItemScreenContent" },
            new[] { "npcScreen", "npcHeaderText", "npcStoryText", "npcImage", "npcFrame", "npcBuyButton", "npcSellButton", "npcSpellButton", "npcTrainButton" },
            new[] { "gridScreen", "gridScreenContent", "gridScreenHeader" },
            new[] { "justTextScreen", "justText" },
            new[] { "listScreen", "listScreenContent", "listScreenHeader", "listScreenFooter", "listScreenCol3" },
            new[] { "awardScreen", "awardGridContent" },
            new[] { "townScreen", "townHealerButton", "townName", "townHealer", "townStory", "townWeaponName", "townMagicName" },
            new[] { "templeScreen", "templeName", "templeStory", "templeHPtoHeal", "templeCost" },
            new[] { "townMagicScreen", "townMagicStory", "townMagicHeader" },
        };
        foreach (string[] screen in parts)
        {
            // GetField finds the public field of that name, which the screens Fill above has
            // already set, so the cast yields the screen's live object.
            GameObject parent = (GameObject)typeof(ExpMainMenu).GetField(screen[0]).GetValue(menu);
            Fill(menu, parent.transform, screen.Skip(1).ToArray());
        }
        // All screens but mainMenu and closeButton start hidden, so the menu opens on the main
        // menu with its close button.
        foreach (string screen in screens)
            if (screen != "mainMenu" && screen != "closeButton")
                ((GameObject)typeof(ExpMainMenu).GetField(screen).GetValue(menu)).SetActive(false);

        // Fill already wired each of these to a method named like the field, where one exists;
        // this table adds a second listener to a differently named method, so restStartButton and
        // restStopButton both call RestButton and closeButton calls CloseButton2.
        string[,] buttons = { { "recoverCharButton", "RecoverCharacter" }, { "increaseXPButton", "IncreaseExperience" },
            { "increaseGoldButton", "IncreaseGold" }, { "saveButton", "SaveCharacter" }, { "itemsButton", "GetItems" },
            { "devInfoButton", "DevInfo" }, { "localNotifyButton", "LocalNotification" }, { "restStartButton", "RestButton" },
            { "restStopButton", "RestButton" }, { "learnSpellsButton", "LearnSpellButton" }, { "townHealerButton", "TempleButton" },
            { "closeButton", "CloseButton2" } };
        for (int i = 0; i < buttons.GetLength(0); i++)
            Wire(((GameObject)typeof(ExpMainMenu).GetField(buttons[i, 0]).GetValue(menu)).GetComponent<Button>(), menu, buttons[i, 1]);
        // the developer tools start hidden, as BuildMainMenu leaves them with devMode off
        foreach (GameObject devButton in new[] { menu.recoverCharButton, menu.increaseXPButton, menu.increaseGoldButton, menu.saveButton,
            menu.itemsButton, menu.devInfoButton, menu.localNotifyButton })
            devButton.SetActive(false);
        // The toggles and sliders were created by the settingsMenu row above; each passes its new
        // value straight to the menu's handler.
        menu.settingsSFXon.onValueChanged.AddListener(menu.ToggleSFXOn);
        menu.settingsSFXvibrate.onValueChanged.AddListener(menu.ToggleSFXVibrate);
        menu.settingsMusicon.onValueChanged.AddListener(menu.ToggleMusicOn);
        menu.settingsCombatRollon.onValueChanged.AddListener(menu.TobbleCombatRoll);
        menu.settingsSFXslider.onValueChanged.AddListener(menu.SetSFXVolume);
        menu.settingsMusicslider.onValueChanged.AddListener(menu.SetMusicVolume);

        LevelUp levelUp = Child(menu.mainCanvas.transform, "LevelUp").AddComponent<LevelUp>();
        levelUp.listItemPrefab = menu.listItemFramePrefab;
        Fill(levelUp, null, "levelUpScreen1", "levelUpScreen2");
        Fill(levelUp, levelUp.levelUpScreen1.transform, "levelUpText", "selectedAbility", "levelUpButtonText", "levelUpContent");
        // With no names, this fills every LevelUp UI field still unset under levelUpScreen2, so it
        // must follow the screen 1 call or those four fields would land under screen 2.
        Fill(levelUp, levelUp.levelUpScreen2.transform);
        levelUp.levelUpScreen1.SetActive(false);
        levelUp.levelUpScreen2.SetActive(false);
    }
}
