using UnityEngine;
using UnityEngine.UI;

/// <summary>The combat scene: CombatManager's screens, the dice on their table, and its prefabs.</summary>
public static partial class Scenes
{
    /// <summary>A six-sided die: a box with a DieValue trigger on each face, resting off the table.</summary>
    static SillyDice Die(int index, int[] faces, Vector3 start)
    {
        GameObject go = new GameObject("die" + index);
        go.transform.position = start;
        go.AddComponent<BoxCollider>();
        go.AddComponent<Rigidbody>().useGravity = false;
        go.AddComponent<AudioSource>();
        go.AddComponent<MeshRenderer>();
        Vector3[] sides = { new Vector3(0, 0.5f, 0), new Vector3(0, -0.5f, 0), new Vector3(0.5f, 0, 0), new Vector3(-0.5f, 0, 0), new Vector3(0, 0, 0.5f), new Vector3(0, 0, -0.5f) };
        for (int i = 0; i < 6; i++)
        {
            GameObject face = Child(go.transform, "face" + faces[i]);
            face.transform.localPosition = sides[i];
            BoxCollider box = face.AddComponent<BoxCollider>();
            box.size = new Vector3(0.2f, 0.2f, 0.2f);
            box.isTrigger = true;
            face.AddComponent<DieValue>().dieValue = faces[i];
        }
        SillyDice die = go.AddComponent<SillyDice>();
        die.diceIndex = index;
        die.forceAmount = 5;
        die.torqueAmount = 10;
        die.forceMode = ForceMode.Impulse;
        die.dice1 = Resources.Load<AudioClip>("Sounds/dice1");
        die.dice2 = Resources.Load<AudioClip>("Sounds/dice2");
        die.dice3 = Resources.Load<AudioClip>("Sounds/dice3");
        return die;
    }

    static void CombatScene()
    {
        GameObject table = new GameObject("table");
        table.transform.position = new Vector3(0, -92.5f, -35);
        table.AddComponent<BoxCollider>().size = new Vector3(60, 1, 60);

        CombatManager combat = Script<CombatManager>("CombatManager");
        combat.attackDie = Die(0, new[] { 20, 1, 16, 5, 12, 8 }, new Vector3(0, -91.2f, -35));
        Die(1, new[] { 6, 1, 5, 2, 4, 3 }, new Vector3(-7.4f, -91.2f, -38.5f)).gameObject.SetActive(false);
        Die(2, new[] { 6, 1, 5, 2, 4, 3 }, new Vector3(9.9f, -91.2f, -34.1f)).gameObject.SetActive(false);

        MobInfoItem mobInfo = PrefabScript<MobInfoItem>("mobInfoItem");
        mobInfo.mobStatusImage.SetActive(false);
        combat.mobInfoPrefab = mobInfo.gameObject;
        combat.activeSpellPrefab = PrefabScript<ActiveSpellItem>("activeSpellItem").gameObject;
        combat.listItemPrefab = ListRow("combatListItem");
        combat.itemScreenPrefab = ItemScreen("combatItemScreen");
        Fill(combat, null, "combatCanvas");
        Fill(combat, combat.combatCanvas.transform, "mobInfoContent", "activeSpellContent", "combatLog", "playerHealth", "playerSpellPoints",
            "actionPanel", "spellScreen", "useScreen", "itemScreen", "dicePanel", "popupCanvas", "endPanel");
        Fill(combat, combat.actionPanel.transform, "attackButton", "spellButton", "useButton", "rageButton");
        Fill(combat, combat.spellScreen.transform, "spellContent");
        Fill(combat, combat.useScreen.transform, "useContent");
        Fill(combat, combat.dicePanel.transform, "rollButton");
        Fill(combat, combat.popupCanvas.transform, "popupText", "popupOkButton");
        Fill(combat, combat.endPanel.transform, "endText", "continueButton");
        foreach (GameObject screen in new[] { combat.spellScreen, combat.useScreen, combat.itemScreen, combat.dicePanel, combat.popupCanvas, combat.endPanel })
            screen.SetActive(false);
    }
}
