/*
 * Runs fights against nearby mobs from explore and checks the combat log, end screen, character
 * state, mob state and stored rows. StartFight taps a mob and enters combat, and FightToTheEnd
 * presses attack until the end panel shows. Tests steer the outcome by raising the character's HP
 * or by editing GameBoss.combatMob once the fight has started.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class CombatTests
{
    /// <summary>Taps a nearby newbie mob and chooses Fight; returns its stored row.</summary>
    static JObject StartFight(GameRun game)
    {
        // First throws if the seeded world has neither a twisted sapling nor a dragon kin, so
        // every test relying on this needs one of them near the start.
        JObject near = game.Rows("GeoMob").First(r => (string)r["itemShortName"] == "twisted sapling" || (string)r["itemShortName"] == "dragon kin");
        game.Do("tap " + near["objectId"], "wait 0.1", "press ExploreManager.PopUpFight", "wait 0.2");
        return near;
    }

    static void FightToTheEnd(GameRun game)
    {
        // Stops after 100 attacks even if the fight has not ended, so callers must assert the
        // outcome themselves.
        for (int i = 0; i < 100 && !CombatManager.instance.endPanel.activeSelf; i++) game.Do("press CombatManager.AttackButton");
    }

    [Fact]
    public void FightAndWin()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            // 500 HP lets the character outlast the newbie mob.
            chm.pc.maxHP = chm.pc.currentHP = 500;
            JObject mob = StartFight(game);
            string name = DataManager.instance.GetMobName((string)mob["itemShortName"]);
            Assert.Equal(name, game.Text("mobInfoItem(Clone)/mobName"));
            Assert.Contains("[slider] CombatManager/combatCanvas/mobInfoContent/mobInfoItem(Clone)/mobHealth: 100", game.Show());

            FightToTheEnd(game);
            string log = game.Text("CombatManager/combatCanvas/combatLog");
            Assert.Contains("You roll ", log);
            // The win gives 50 XP from a start of 0. It also adds gold above the starting 10 and
            // items beyond the four starting rows.
            Assert.StartsWith("You defeated the " + name + "! You gain 50 XP and ", game.Text("endText"));
            Assert.Equal(50, chm.pc.charXP);
            Assert.True(chm.pc.charGold > 10);
            Assert.True(chm.inv.Sum(i => i.itemCount) > 4);
            Assert.Contains((string)mob["itemShortName"], chm.pc.knownMobs);
            Assert.Equal(1, chm.record.totalKillsWeek);
            Assert.True(chm.record.TryGetValue("totalKills", out int kills) && kills == 1);
            // The first kill earns exactly one award.
            Assert.Single(chm.award);

            // After continue and a 1.1-second wait, the combat scene is unloaded and the mob
            // object is gone. The Victory animation flag is set, touch input is back on, and the
            // stored mob row is marked inactive.
            game.Do("press CombatManager/combatCanvas/endPanel/continueButton", "wait 1.1");
            Assert.Null(GameObject.Find((string)mob["objectId"]));
            Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName("combat").isLoaded);
            Assert.True(Object.FindObjectOfType<Animator>().GetBool("Victory"));
            Assert.True(TouchManager.GetOnOff());
            JObject stored = game.Rows("GeoMob").Single(r => (string)r["objectId"] == (string)mob["objectId"]);
            Assert.Equal("inactive", (string)stored["itemStatus"]);
            Assert.Equal(1, (int)game.Rows("CharRecord").Single()["totalKillsWeek"]);
        }
    }

    [Fact]
    public void AMobDefeatedPastTheFirstHundredRowsStaysGone()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            JObject data = game.Data;
            JObject rows = new JObject();
            // Places 100 inactive wolf rows ahead of the existing GeoMob rows, since JObject keeps
            // insertion order. The mob fought here therefore sits after the first hundred rows.
            for (int i = 0; i < 100; i++)
                rows["far" + i] = new JObject { ["itemShortName"] = "wolf", ["itemType"] = "mob", ["itemStatus"] = "inactive",
                    ["location"] = new JObject { ["__type"] = "GeoPoint", ["latitude"] = 0, ["longitude"] = 0 } };
            foreach (JProperty row in ((JObject)data["GeoMob"]).Properties()) rows[row.Name] = row.Value;
            data["GeoMob"] = rows;
            game.Data = data;
            chm.pc.maxHP = chm.pc.currentHP = 500;
            JObject mob = StartFight(game);
            FightToTheEnd(game);
            game.Do("press CombatManager.ContinueButton", "wait 1.1");
            Assert.Equal("inactive", (string)game.Rows("GeoMob").Single(r => (string)r["objectId"] == (string)mob["objectId"])["itemStatus"]);

            game.Restart();
            game.SignIn();
            game.Do("press CharacterSelectionMenu.SelectCharacter 1", "wait 3.5");
            game.WaitForSpawns();
            // After a reload and spawning, the defeated mob must still not be placed in the scene.
            Assert.Null(GameObject.Find((string)mob["objectId"]));
        }
    }

    [Fact]
    public void LosingLeavesTheCharacterUnconscious()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            JObject mob = StartFight(game);
            // A 1000-HP mob with +100 to attack makes sure the character loses.
            GameBoss.combatMob.currentHP = GameBoss.combatMob.maxHP = 1000;
            GameBoss.combatMob.mobAttackBonus = 100;
            FightToTheEnd(game);
            Assert.Equal(0, chm.pc.currentHP);
            Assert.Equal("uncon", chm.pc.charStatus);
            Assert.EndsWith("knocks you unconscious.", game.Text("endText"));
            string alert = game.Host.Lines.Last(l => l.StartsWith("[Notification] "));
            Assert.EndsWith(": Aldo has recovered consciousness.", alert);
            // Takes the 20 characters after " at " in the notification line and parses them in the
            // "u" format, e.g. "2000-01-01 12:00:00Z". The fire time must fall between
            // unconRecoveryTime − 1 and unconRecoveryTime minutes from now.
            System.DateTime fire = System.DateTime.ParseExact(alert.Split(" at ")[1].Substring(0, 20), "u", System.Globalization.CultureInfo.InvariantCulture);
            Assert.InRange((fire - System.DateTime.Now).TotalMinutes, GameBoss.unconRecoveryTime - 1, GameBoss.unconRecoveryTime);

            // While unconscious, tapping a mob is refused, and the stored row keeps "uncon".
            game.Do("press CombatManager.ContinueButton", "wait 1.1", "tap " + mob["objectId"], "wait 0.1");
            Assert.Equal("You are unconscious and can't do that right now.", game.Popup);
            Assert.Equal("uncon", (string)game.Rows("Character").Single()["charStatus"]);
        }
    }

    [Fact]
    public void WithCombatRollTheDieGivesTheAttackRoll()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            // With rollCombat on, an attack waits for the dice panel roll instead of rolling at
            // once.
            GameBoss.rollCombat = true;
            StartFight(game);
            while (!CombatManager.instance.actionPanel.activeSelf) game.Do("wait 0.1");
            game.Do("press CombatManager.AttackButton");
            Assert.Contains("[button] CombatManager/combatCanvas/dicePanel/rollButton", game.Show());
            game.Do("press CombatManager/combatCanvas/dicePanel/rollButton");
            SillyDice die = CombatManager.instance.attackDie;
            // Polls every 0.25 s, up to 40 times (10 s), until the die records its value.
            for (int i = 0; i < 40 && !die.valueRecorded; i++) game.Do("wait 0.25");
            Assert.InRange(die.value, 1, 20);
            // The log line uses the die's value as the attack roll, and the dice panel closes
            // afterwards.
            Assert.Contains("You roll " + die.value + " (", game.Text("CombatManager/combatCanvas/combatLog"));
            Assert.False(CombatManager.instance.dicePanel.activeSelf);
        }
    }

    [Fact]
    public void SpellsCostPointsAndAPotionEndsTheTurn()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            chm.pc.spellSlots = 1;
            // A single spell point pays for exactly one Magic Missile, so the second cast is
            // refused.
            chm.pc.maxSpellPoints = chm.pc.currentSpellPoints = 1;
            chm.pc.AddToList("spellsKnown", "magic missile");
            chm.pc.maxHP = 500;
            chm.pc.currentHP = 400;
            StartFight(game);
            GameBoss.combatMob.currentHP = GameBoss.combatMob.maxHP = 1000;
            while (!CombatManager.instance.actionPanel.activeSelf) game.Do("wait 0.1");

            game.Do("press CombatManager.SpellButton");
            game.PickAndAct("Magic Missile");
            Assert.Equal(0, chm.pc.currentSpellPoints);
            Assert.True(GameBoss.combatMob.currentHP < 1000);
            Assert.Contains("Magic Missile hits for ", game.Text("CombatManager/combatCanvas/combatLog"));
            Assert.Equal("Magic Missile", game.Text("activeSpellItem(Clone)/spellName"));

            game.Do("press CombatManager.SpellButton");
            game.PickAndAct("Magic Missile");
            Assert.Equal("You don't have enough spell points.", game.Text("CombatManager/combatCanvas/popupCanvas/popupText"));

            // Using a potion spends the turn, so the mob acts and its line ends the log.
            game.Do("press CombatManager.PopupOkButton", "press CombatManager.UseButton");
            int hp = chm.pc.currentHP;
            game.PickAndAct("Healing Potion");
            Assert.Equal(0, chm.GetItemCountByShortName("healing potion"));
            string log = game.Text("CombatManager/combatCanvas/combatLog");
            Assert.Contains("You use an item.\nThe ", log);
            string mobTurn = log.Trim().Split('\n').Last();
            // Reads the damage number after " hits you for ", or 0 if the mob missed. For example,
            // with hp 400 and a hit of 6, the 10-point potion gives 400 + 10 − 6 = 404. The 500
            // max HP keeps the heal from being capped.
            int hit = mobTurn.Contains(" hits you for ") ? int.Parse(mobTurn.Split(" hits you for ")[1].Split(' ')[0]) : 0;
            Assert.Equal(hp + 10 - hit, chm.pc.currentHP);
        }
    }

    [Fact]
    public void RageResistsAndOutlastsTheFight()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            // One use of battle rage 1, so a second rage in the same fight is refused.
            chm.ability.Add(new CharAbility { abilityShortName = "battle rage 1", abilityCountCurrent = 1, abilityCountMax = 1, characterId = chm.pc });
            chm.pc.maxHP = chm.pc.currentHP = 500;
            StartFight(game);
            MobItem mob = GameBoss.combatMob;
            // Forced damage is 1d1 + 9 = 10 slashing with a +100 hit bonus, so every mob attack
            // lands for 10.
            mob.mobDamageType = "slashing";
            mob.mobAttackBonus = 100;
            mob.mobDamageDiceCount = 1;
            mob.mobDamageDiceSize = 1;
            mob.mobDamageBonus = 9;
            while (!CombatManager.instance.actionPanel.activeSelf) game.Do("wait 0.1");

            game.Do("press CombatManager.RageButton");
            Assert.True(GameBoss.isRaging);
            // Raging adds three physical resistances, slashing among them, and uses up the
            // ability's single charge.
            Assert.Equal(new[] { "slashing", "piercing", "bludgeoning" }, chm.pc.tempResistances);
            Assert.Equal(0, chm.ability.Single().abilityCountCurrent);
            game.Do("press CombatManager.RageButton");
            Assert.Equal("You can't rage again yet.", game.Text("CombatManager/combatCanvas/popupCanvas/popupText"));

            mob.currentHP = 1000;
            game.Do("press CombatManager.PopupOkButton");
            int hp = chm.pc.currentHP;
            // Attacks until the mob has hit at least once, up to 20 tries. The resisted hit is
            // halved from 10 to 5.
            for (int i = 0; i < 20 && hp == chm.pc.currentHP; i++) game.Do("press CombatManager.AttackButton");
            Assert.EndsWith("hits you for 5 damage, halved by your resistance.", game.Text("CombatManager/combatCanvas/combatLog").Trim());
            Assert.Equal(hp - 5, chm.pc.currentHP);

            mob.currentHP = 1;
            FightToTheEnd(game);
            game.Do("press CombatManager.ContinueButton", "wait 1.1");
            // The rage is still active after the fight and shows in the explore timer.
            Assert.Contains("ExploreManager/hudCanvas/timerArea/timerText: <b><i>Raging!</i></b>", game.Show());
            // Moving rageStart back past rageDuration makes the next update end the rage. That
            // clears the temporary resistances and shows the popup.
            GameBoss.rageStart = System.DateTime.UtcNow.AddMinutes(-GameBoss.rageDuration - 1);
            game.Do("wait 0.1");
            Assert.False(GameBoss.isRaging);
            Assert.Empty(chm.pc.tempResistances);
            Assert.Equal("Your rage subsides.", game.Popup);
        }
    }
}
