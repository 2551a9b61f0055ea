using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game started through the host, with a fresh backend data file and settings folder.</summary>
public sealed class GameRun : IDisposable
{
    public readonly string Dir;
    public Host Host;

    public GameRun()
    {
        Dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Dir);
        Restart();
    }

    /// <summary>Starts the player again on the same data, and waits for the main screen.</summary>
    public void Restart()
    {
        Host = new Host(Path.Combine(Dir, "parse-data.json"), Dir, TextWriter.Null);
        Host.Wait(1);
    }

    public void Do(params string[] commands)
    {
        foreach (string c in commands)
        {
            // The spawner may place one map object on top of another: for a tap, the others are set aside.
            List<Collider> aside = !c.StartsWith("tap ") ? new List<Collider>() : EngineLoop.SceneObjects()
                .Where(go => go.name != c.Substring(4) && (go.tag == "mob" || go.tag == "npc" || go.tag == "treasure" || go.tag == "town"))
                .SelectMany(go => go.GetComponents<Collider>()).Where(x => x.enabled).ToList();
            aside.ForEach(x => x.enabled = false);
            Host.Execute(c);
            aside.ForEach(x => x.enabled = true);
        }
    }

    /// <summary>What `show` prints.</summary>
    public List<string> Show()
    {
        int from = Host.Lines.Count + 1;
        Host.Execute("show");
        return Host.Lines.Skip(from).ToList();
    }

    /// <summary>The stand-in backend's data file as it stands.</summary>
    public Newtonsoft.Json.Linq.JObject Data
    {
        get { return Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(Dir, "parse-data.json"))); }
        set { File.WriteAllText(Path.Combine(Dir, "parse-data.json"), value.ToString()); }
    }

    /// <summary>Signs in with the seed account and waits for the character-selection scene.</summary>
    public void SignIn()
    {
        Do("press MainScreen.SignInButton", "wait 0.1", "type SignIn.userName adventurer", "type SignIn.userPassword quest123",
            "press SignIn.LogInAccount", "wait 0.1", "press ModalPanel.okButton", "wait 0.2");
    }

    /// <summary>From character selection: a new character with 15 in Str, Dex and Con, saved, then explore.</summary>
    public void CreateCharacter(string name, string race)
    {
        Do("press CharacterSelectionMenu.NewCharacter", "wait 0.1", "choose CharacterCreation.raceSelection " + race, "press CharacterCreation.RaceNext");
        foreach (string stat in new[] { "str", "dex", "con" })
            for (int i = 0; i < 7; i++) Do("press CharacterCreation.StatChangeUp " + stat);
        Do("press CharacterCreation.StatsNext", "type CharacterCreation.characterName " + name, "press CharacterCreation.Save",
            "wait 0.1", "press CharacterCreation.Continue", "wait 0.2");
    }

    /// <summary>Signs in, creates a character and waits in explore until the first spawn round is placed.</summary>
    public void EnterExplore(string name = "Aldo", string race = "Human")
    {
        SignIn();
        CreateCharacter(name, race);
        Do("wait 3.5");
        WaitForSpawns();
    }

    /// <summary>Lets time pass until the spawn round under way is placed.</summary>
    public void WaitForSpawns()
    {
        Do("wait 0.5");
        for (int i = 0; i < 240 && (!SpawnController.RMSRun || SpawnController.GetSpawnRunning()); i++) Host.Wait(0.5f);
    }

    /// <summary>The text shown at the end of that object path, or null.</summary>
    public string Text(string pathEnd)
    {
        string line = Show().FirstOrDefault(l => l.Contains(pathEnd + ": "));
        return line?.Substring(line.IndexOf(pathEnd + ": ") + pathEnd.Length + 2);
    }

    /// <summary>The path of the active row whose itemName reads that text, e.g. ".../listItemStore(Clone)#2".</summary>
    public string Row(string itemName)
    {
        string line = Show().First(l => l.EndsWith("/itemName: " + itemName));
        return line.Substring(0, line.IndexOf("/itemName: "));
    }

    /// <summary>Opens the row with that item name, then presses the item screen's first action.</summary>
    public void PickAndAct(string itemName)
    {
        Do("press " + Row(itemName) + "/itemButton");
        string action = Show().First(l => l.StartsWith("[button] ") && l.EndsWith("/itemAction1")).Substring(9);
        Do("press " + action);
    }

    public string Popup { get { return Text("ExploreManager/popupCanvas/popupText"); } }

    /// <summary>The stored rows of a backend class.</summary>
    public List<Newtonsoft.Json.Linq.JObject> Rows(string className)
    {
        Newtonsoft.Json.Linq.JObject table = Data[className] as Newtonsoft.Json.Linq.JObject;
        return table == null ? new List<Newtonsoft.Json.Linq.JObject>()
            : table.Properties().Select(p => { Newtonsoft.Json.Linq.JObject row = (Newtonsoft.Json.Linq.JObject)p.Value; row["objectId"] = p.Name; return row; }).ToList();
    }

    /// <summary>Moves the device onto a stored row's location and lets the map follow.</summary>
    public void GoTo(Newtonsoft.Json.Linq.JObject row)
    {
        Do("gps " + (double)row["location"]["latitude"] + " " + (double)row["location"]["longitude"], "wait 0.5");
    }

    public string ActiveScene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

    public void Dispose()
    {
        Directory.Delete(Dir, true);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
