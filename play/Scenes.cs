/*
 * Builds every scene in code: Register maps each scene name to a builder, and the builders create
 * root objects with Script, children with Child, and fill scripts' UI fields with Fill. Fill makes
 * a child for each unset GameObject or Component field and hands GameObject fields ending in
 * Button to Wire, which binds their click to a matching public method. Label, ModalPanel and
 * TextRow are small pieces the menu scenes share.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the editor's scene files hold: each scene's objects, their scripts and the UI objects
/// their fields point at.
/// </summary>
public static partial class Scenes
{
    public static void Register()
    {
        EngineLoop.RegisterScene("boot", Boot);
        EngineLoop.RegisterScene(GameBoss.sceneMain, MainScene);
        EngineLoop.RegisterScene(GameBoss.sceneSignIn, SignInScene);
        // The create account and forgot password scenes register empty builders, so loading them
        // creates no objects.
        EngineLoop.RegisterScene(GameBoss.sceneCreateAccount, () => { });
        EngineLoop.RegisterScene(GameBoss.sceneForgotPassword, () => { });
        EngineLoop.RegisterScene(GameBoss.sceneCharacterSelection, CharacterSelectionScene);
        EngineLoop.RegisterScene(GameBoss.sceneCharacterCreation, CharacterCreationScene);
        EngineLoop.RegisterScene(GameBoss.sceneExplore, ExploreScene);
        EngineLoop.RegisterScene(GameBoss.sceneCombat, CombatScene);
    }

    static T Script<T>(string name) where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }

    static GameObject Child(Transform parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        return go;
    }

    /// <summary>
    /// Fills the script's unset UI fields with fresh objects named after the fields, under the
    /// given parent (the script's own object by default). A GameObject field named "...Button"
    /// holds a Button, as in the editor.
    /// </summary>
    public static void Fill(Component script, Transform under = null, params string[] names)
    {
        foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            bool ui = f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType);
            // A field is skipped when it is neither a GameObject nor a Component, when it already
            // holds a live object (tested through UnityEngine.Object's bool conversion), or when a
            // name list is given without it; an empty list means every field.
            if (!ui || f.GetValue(script) as UnityEngine.Object || (names.Length > 0 && Array.IndexOf(names, f.Name) < 0)) continue;
            // Each field gets its own child named after it: a GameObject field holds that child,
            // and a Component field holds a component of exactly its type added to it.
            GameObject go = Child(under ?? script.transform, f.Name);
            if (f.FieldType == typeof(GameObject))
            {
                // E.g. CombatManager's rollButton becomes a rollButton child with a Button that
                // calls a parameterless method named rollButton in any letter case, if the script
                // has one.
                if (f.Name.EndsWith("Button")) Wire(go.AddComponent<Button>(), script, f.Name);
                f.SetValue(script, go);
            }
            else f.SetValue(script, go.AddComponent(f.FieldType));
        }
    }

    /// <summary>The editor's OnClick: the script's public method of the button's name, if it has one.</summary>
    static void Wire(Button button, Component script, string name)
    {
        MethodInfo method = script.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .FirstOrDefault(m => m.GetParameters().Length == 0 && string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));
        // The call goes through reflection, so an exception in the method arrives wrapped in
        // TargetInvocationException.
        if (method != null) button.onClick.AddListener(() => method.Invoke(script, null));
    }

    /// <summary>A Text child whose LocalizedText shows the language file's value for the key.</summary>
    static void Label(GameObject parent, string key)
    {
        GameObject label = Child(parent.transform, "label");
        label.AddComponent<Text>();
        label.AddComponent<LocalizedText>().key = key;
    }

    static void ModalPanel()
    {
        ModalPanel panel = Script<ModalPanel>("ModalPanel");
        panel.modalPanelObject = Child(panel.transform, "modalPanelObject");
        // modalPanelObject is already set, so this fills the panel's remaining UI fields under it.
        Fill(panel, panel.modalPanelObject.transform);
        panel.modalPanelObject.SetActive(false);
    }

    static void Boot()
    {
        Script<GameBoss>("GameBoss");
        Script<DataManager>("DataManager");
        Script<LocalizationManager>("LocalizationManager");
        Script<chm>("chm");
        Script<Purchaser>("Purchaser");
        MrSound sound = Script<MrSound>("MrSound");
        // Fill must create musicSource before its clip is set; AudioClip fields are neither
        // GameObjects nor Components, so the clips are loaded into them separately.
        Fill(sound);
        sound.musicSource.clip = Resources.Load<AudioClip>("Sounds/music");
        sound.templeHeal = Resources.Load<AudioClip>("Sounds/templeHeal");
        sound.levelUp = Resources.Load<AudioClip>("Sounds/levelUp");
        sound.achievement = Resources.Load<AudioClip>("Sounds/achievement");
        sound.chestOpen = Resources.Load<AudioClip>("Sounds/chestOpen");
        sound.objectFound = Resources.Load<AudioClip>("Sounds/objectFound");
        Script<EventSystemSpawner>("EventSystemSpawner");
    }

    static void MainScene()
    {
        MainScreen main = Script<MainScreen>("MainScreen");
        Fill(main);
        // Each Label goes under a button or panel object that Fill just made, so Fill must run
        // first.
        Label(main.createAccountButton, "mainCreateAccount");
        Label(main.signInButton, "mainSignIn");
        Label(main.signOutButton, "mainSignOut");
        Label(main.selectCharacterButton, "mainSelectCharacter");
        Label(main.loadingPanel, "loading");
        main.loadingPanel.SetActive(false);
        ModalPanel();
    }

    /// <summary>A list row: a TextItem whose Text is the row itself.</summary>
    static GameObject TextRow(string name)
    {
        GameObject row = EngineLoop.Prefab(name);
        TextItem item = row.AddComponent<TextItem>();
        item.textItem = row.AddComponent<Text>();
        return row;
    }

    static void CharacterSelectionScene()
    {
        CharacterSelectionMenu menu = Script<CharacterSelectionMenu>("CharacterSelectionMenu");
        menu.characterItemPrefab = TextRow("characterItem");
        Fill(menu);
        Label(menu.loadingPanel, "loading");
        menu.loadingPanel.SetActive(false);
        ModalPanel();
    }

    static void CharacterCreationScene()
    {
        CharacterCreation creation = Script<CharacterCreation>("CharacterCreation");
        Fill(creation, null, "raceCanvas", "statsCanvas", "nameCanvas", "welcomeCanvas", "popupCanvas", "loadingPanel", "allCanvas");
        Fill(creation, creation.raceCanvas.transform, "raceSelection", "raceHeading", "raceDescription");
        Fill(creation, creation.statsCanvas.transform, "statsStr", "statsDex", "statsCon", "statsInt", "statsWis", "statsCha", "statsPoints");
        Fill(creation, creation.nameCanvas.transform, "genderSelection", "characterName");
        Fill(creation, creation.welcomeCanvas.transform, "welcomePageDescription");
        Fill(creation, creation.popupCanvas.transform, "popupText");

        Dropdown races = creation.raceSelection.AddComponent<Dropdown>();
        foreach (string race in new[] { "Human", "Elf", "Dwarf", "Halfling", "Gnome" })
            races.options.Add(new Dropdown.OptionData(race));
        // RaceInfo is called with the new option index each time the race selection changes.
        races.onValueChanged.AddListener(creation.RaceInfo);

        foreach (string gender in new[] { "Male", "Female" })
        {
            Toggle toggle = Child(creation.genderSelection.transform, gender).AddComponent<Toggle>();
            // genderSelection is the ToggleGroup that Fill created; the two toggles join it with
            // Male on, named so that Host's choose command can pick them.
            toggle.group = creation.genderSelection;
            toggle.isOn = gender == "Male";
        }
        Label(creation.loadingPanel, "loading");
        creation.loadingPanel.SetActive(false);
    }

    static void SignInScene()
    {
        SignIn signIn = Script<SignIn>("SignIn");
        Fill(signIn);
        Label(signIn.loadingPanel, "loading");
        signIn.loadingPanel.SetActive(false);
        ModalPanel();
    }
}
