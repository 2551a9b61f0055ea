/*
 * Builds the combat scene in code: a table collider, three dice assembled from face triggers, and
 * the CombatManager with its prefabs and UI objects. TwentySides and cubeSides give face
 * positions, Die turns them into a die object, and CombatScene stores the twenty-sided die as
 * attackDie while the two six-sided ones stay inactive. UI is filled parent first, so each Fill
 * that places objects under a screen finds that screen's field already set by an earlier call.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The combat scene: CombatManager's screens, the dice on their table, and its prefabs.</summary>
public static partial class Scenes
{
    static readonly Vector3[] cubeSides = { new Vector3(0, 0.5f, 0), new Vector3(0, -0.5f, 0), new Vector3(0.5f, 0, 0), new Vector3(-0.5f, 0, 0), new Vector3(0, 0, 0.5f), new Vector3(0, 0, -0.5f) };

    /// <summary>The face centres of a twenty-sided die; face i + 10 is opposite face i.</summary>
    static Vector3[] TwentySides()
    {
        // p is the golden ratio and q its reciprocal, about 1.618 and 0.618; the ten vectors below
        // and their negatives are the twenty vertices of the dual dodecahedron, which point at the
        // icosahedron's face centres.
        float p = (1 + Mathf.Sqrt(5)) / 2, q = 1 / p;
        Vector3[] half = { new Vector3(1, 1, 1), new Vector3(1, 1, -1), new Vector3(1, -1, 1), new Vector3(-1, 1, 1), new Vector3(0, q, p),
            new Vector3(0, q, -p), new Vector3(q, p, 0), new Vector3(-q, p, 0), new Vector3(p, 0, q), new Vector3(-p, 0, q) };
        // Every vector is scaled to length 0.5, so each face trigger sits half a unit from the
        // centre: (1, 1, 1) has length about 1.732 and becomes about (0.289, 0.289, 0.289).
        return half.Select(v => v * (0.5f / v.magnitude)).Concat(half.Select(v => v * (-0.5f / v.magnitude))).ToArray();
    }

    /// <summary>A die: a body with a DieValue trigger on each face (faces[i] on sides[i]), resting off the table.</summary>
    static SillyDice Die(int index, int[] faces, Vector3[] sides, Vector3 start)
    {
        GameObject go = new GameObject("die" + index);
        go.transform.position = start;
        go.AddComponent<BoxCollider>();
        go.AddComponent<Rigidbody>().useGravity = false;
        go.AddComponent<AudioSource>();
        go.AddComponent<MeshRenderer>();
        // One trigger per entry in faces, placed at the matching entry of sides, so sides needs at
        // least as many entries as faces; each child is named after its value, e.g. face20.
        for (int i = 0; i < faces.Length; i++)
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
        // The table's collider is 1 unit thick and centred at y -92.5, so its top is at -92.0; the
        // dice start at -91.2, 0.8 above it.
        table.transform.position = new Vector3(0, -92.5f, -35);
        table.AddComponent<BoxCollider>().size = new Vector3(60, 1, 60);

        CombatManager combat = Script<CombatManager>("CombatManager");
        // Values 1 to 10 followed by 20 down to 11, so with TwentySides' ordering opposite faces
        // sum to 21: index 0 holds 1 and index 10 holds 20.
        int[] twenty = Enumerable.Range(1, 10).Concat(Enumerable.Range(11, 10).Reverse()).ToArray();
        combat.attackDie = Die(0, twenty, TwentySides(), new Vector3(0, -91.2f, -35));
        // Cube sides run up, down, +x, -x, +z, -z, so 6 and 1, 5 and 2, 4 and 3 lie opposite and
        // each pair sums to 7; these two dice are not stored on CombatManager.
        Die(1, new[] { 6, 1, 5, 2, 4, 3 }, cubeSides, new Vector3(-7.4f, -91.2f, -38.5f)).gameObject.SetActive(false);
        Die(2, new[] { 6, 1, 5, 2, 4, 3 }, cubeSides, new Vector3(9.9f, -91.2f, -34.1f)).gameObject.SetActive(false);

        MobInfoItem mobInfo = PrefabScript<MobInfoItem>("mobInfoItem");
        mobInfo.mobStatusImage.SetActive(false);
        mobInfo.mobHealth.maxValue = 100;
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
        // These six start hidden, while actionPanel and the canvas content stay visible.
        foreach (GameObject screen in new[] { combat.spellScreen, combat.useScreen, combat.itemScreen, combat.dicePanel, combat.popupCanvas, combat.endPanel })
            screen.SetActive(false);
    }
}
