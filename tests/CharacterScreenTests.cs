/*
 * Drives the character menus of an explore session through GameRun and checks what each screen
 * shows and what state it leaves behind. Each test opens its own GameRun in a using block and
 * calls EnterExplore. It then sends command strings such as "press", "choose" and "wait" through
 * Do. It reads single labels with Text and the flattened screen listing with Show. It also checks
 * the shared static chm and GameBoss state, or the stored tables through Rows and Data. The areas
 * covered are character info, avatars, spell learning, awards, leaderboards, settings kept across
 * Restart, and dev-mode tools.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class CharacterScreenTests
{
    /// <summary>
    /// Sets the current character to exactly one spell slot, one cantrip slot and one spell point,
    /// with that point full, so spell screens and NPC teachers treat it as a caster. It writes
    /// chm.pc directly, so call it only after EnterExplore has loaded a character.
    /// </summary>
    static void MakeCaster()
    {
        chm.pc.spellSlots = 1;
        chm.pc.cantripSlots = 1;
        chm.pc.maxSpellPoints = 1;
        chm.pc.currentSpellPoints = 1;
    }

    [Fact]
    public void TheCharacterScreenAvatarAbilitiesAndSpellbook()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            game.Do("press ExpMainMenu.OpenMainMenu", "press ExpMainMenu.CharInfoButton");
            Assert.Equal("Aldo", game.Text("charInfoName"));
            // The seeded character starts at 11 of 11 HP and has no spell points, so the spell
            // point label reads "0 / 0" until MakeCaster runs.
            Assert.Equal("11 / 11 <i>(0)</i>", game.Text("charInfoHP"));
            Assert.Equal("0 / 0", game.Text("charInfoSP"));
            Assert.Equal("10", game.Text("charInfoGold"));
            Assert.Equal("14", game.Text("charInfoAC"));
            Assert.StartsWith("Level 1 Male Human", game.Text("charInfoContent/textItem(Clone)"));
            Assert.Equal("Icons/charAvatars/avatar24", ExpMainMenu.instance.charInfoAvatar.sprite.name);

            game.Do("press ExpMainMenu.ChangeAvatarButton");
            // Only button lines under gridScreenContent are counted, so the avatar picker must
            // offer exactly one button per avatar, GameBoss.numCharAvatars in all.
            Assert.Equal(GameBoss.numCharAvatars, game.Show().Count(l => l.StartsWith("[button] ") && l.Contains("gridScreenContent/")));
            // "#5" addresses the fifth cloned grid item, which maps to avatar5. Pressing it stores
            // the sprite path on chm.pc, updates the info avatar and closes the grid.
            game.Do("press ExpMainMenu/mainCanvas/gridScreen/gridScreenContent/gridItem(Clone)#5/gridButton");
            Assert.Equal("Icons/charAvatars/avatar5", chm.pc.charAvatar);
            Assert.Equal("Icons/charAvatars/avatar5", ExpMainMenu.instance.charInfoAvatar.sprite.name);
            Assert.False(ExpMainMenu.instance.gridScreen.activeSelf);

            // The ability and spell are written straight into shared state. The screens are then
            // closed and reopened so their lists are rebuilt from it. For example, "battle rage 1"
            // is displayed as "Battle Rage I".
            chm.ability.Add(new CharAbility { abilityShortName = "battle rage 1", characterId = chm.pc });
            MakeCaster();
            chm.pc.AddToList("spellsKnown", "magic missile");
            game.Do("press ExpMainMenu.CloseButton2", "press ExpMainMenu.CharInfoButton", "press ExpMainMenu.YourAbilitiesButton");
            Assert.Contains(game.Show(), l => l.EndsWith("/itemName: Battle Rage I"));
            game.Do("press ExpMainMenu.CloseButton2", "press ExpMainMenu.YourSpellbookButton");
            Assert.Contains(game.Show(), l => l.EndsWith("/itemName: Magic Missile"));
            Assert.Equal("Your Spellbook", game.Text("spellScreenHeader"));
        }
    }

    [Fact]
    public void AFreeFirstSpellAndCantrip()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            MakeCaster();
            // No spell is known yet, so the learn button opens a free first pick, and that list
            // leaves out Fireball.
            game.Do("press ExpMainMenu.OpenMainMenu", "press ExpMainMenu.CharInfoButton", "press ExpMainMenu.LearnSpellButton");
            Assert.Equal("Pick your first spell", game.Text("spellScreenHeader"));
            Assert.DoesNotContain(game.Show(), l => l.EndsWith("/itemName: Fireball"));
            game.PickAndAct("Magic Missile");
            Assert.Equal("You learned the spell Magic Missile.", game.Popup);
            // The second visit presses learnSpellsButton by its full hierarchy path. With the
            // spell slot now filled, the header switches to the cantrip pick.
            game.Do("press ExploreManager.PopUpOK", "press ExpMainMenu.OpenMainMenu", "press ExpMainMenu.CharInfoButton", "press ExpMainMenu/mainCanvas/charInfoScreen/learnSpellsButton");
            Assert.Equal("Pick your first cantrip", game.Text("spellScreenHeader"));
            game.PickAndAct("Fire Bolt");
            Assert.Equal("You learned the cantrip Fire Bolt.", game.Popup);
            // Spells and cantrips share the spellsKnown list in the order they were learned, while
            // GameBoss counts each kind separately, one of each here.
            Assert.Equal(new[] { "magic missile", "fire bolt" }, chm.pc.spellsKnown);
            Assert.Equal(1, GameBoss.instance.SpellsKnown());
            Assert.Equal(1, GameBoss.instance.CantripsKnown());
            // The short wait lets the save reach the stored Character row, which then holds both
            // entries.
            game.Do("wait 0.1");
            Assert.Equal(2, game.Rows("Character").Single()["spellsKnown"].Count());
        }
    }

    [Fact]
    public void AWizardTeachesSpellsForGold()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            // First throws if no GeoMob row is a wizard, so the seeded world must contain one.
            JObject wizard = game.Rows("GeoMob").First(r => (string)r["itemShortName"] == "wizard");
            // Rarity is changed on the live scene object's GOData, not on the stored row.
            GameObject.Find((string)wizard["objectId"]).GetComponent<GOData>().Rarity = "rare";
            game.GoTo(wizard);
            game.Do("tap " + wizard["objectId"], "wait 0.1", "press ExploreManager.PopUpExplore", "press ExpMainMenu.NPCSpellButton");
            // Before MakeCaster the character has no spell slots, so the wizard refuses with a
            // popup.
            Assert.Equal("You need the spellcasting ability to learn spells.", game.Popup);

            MakeCaster();
            // With 60 gold, the three picks below each hit a different check. Fireball fails on
            // spell points, Burning Hands fails on gold, and Magic Missile succeeds, leaving 60 −
            // 50 = 10 gold.
            chm.pc.charGold = 60;
            game.Do("press ExploreManager.PopUpOK", "press ExpMainMenu.NPCSpellButton");
            game.PickAndAct("Fireball");
            Assert.Equal("You don't have enough spell points to learn Fireball.", game.Popup);
            game.Do("press ExploreManager.PopUpOK");
            game.PickAndAct("Burning Hands");
            Assert.Equal("You don't have enough gold to learn Burning Hands.", game.Popup);
            game.Do("press ExploreManager.PopUpOK");
            game.PickAndAct("Magic Missile");
            Assert.EndsWith("teaches you the spell Magic Missile.", game.Popup);
            Assert.Equal(10, chm.pc.charGold);
            // The only spell slot is now used, but the cantrip slot is still open.
            Assert.Equal("Open spell slots: 0   Open cantrip slots: 1", game.Text("spellScreenFooter"));
            game.Do("press ExploreManager.PopUpOK");
            // The slot check refuses Cure Wounds without charging anything, so gold stays at 10.
            game.PickAndAct("Cure Wounds");
            Assert.Equal("You have no open spell slot.", game.Popup);
            Assert.Equal(10, chm.pc.charGold);
        }
    }

    [Fact]
    public void AwardsGridAndDetail()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            // Three treasures found is enough for rank 1 of treasure hunter, and earning it raises
            // gold from the starting 10 to 20.
            chm.record.totalTreasureFound = 3;
            ExploreManager.instance.CheckEarnAchievement();
            Assert.Equal(1, chm.award.Single(a => a.awardShortName == "treasure hunter").awardRank);
            Assert.Equal(20, chm.pc.charGold);

            game.Do("press ExpMainMenu.OpenMainMenu", "press ExpMainMenu.AwardsButton");
            // Locked awards show "??????" as their name. Eight locked cells remain beside the one
            // earned award.
            List<string> cells = game.Show().Where(l => l.Contains("awardGridContent/") && l.EndsWith("/itemName: ??????")).ToList();
            Assert.Equal(8, cells.Count);
            Assert.Contains(game.Show(), l => l.Contains("awardGridContent/awardGrid(Clone)#1/itemName: TREASURE HUNTER"));
            // The earned award sits in the first child of the grid, and its icon name ends in the
            // rank, here 1.
            Assert.Equal("Icons/Awards/treasurehunter1", ExpMainMenu.instance.awardGridContent.transform.GetChild(0).GetComponent<AwardGrid>().awardIcon.sprite.name);

            // Pressing the grid cell spawns an awardDetail clone, whose texts are read below.
            game.Do("press ExpMainMenu/mainCanvas/awardScreen/awardGridContent/awardGrid(Clone)#1/gridButton");
            string date = game.Text("awardDetail(Clone)/dateText");
            Assert.StartsWith("Achieved on ", date);
            // The value after ": " on the awardProgress line of the listing is compared as a
            // string.
            Assert.Equal("60", game.Show().First(l => l.Contains("awardDetail(Clone)/awardProgress")).Split(": ")[1]);
            Assert.Equal("Find treasure chests out in the world.", game.Text("awardDetail(Clone)/descriptionText"));
        }
    }

    /// <summary>
    /// Builds a JObject from alternating name/value arguments, for example Row("charName", "Hero1",
    /// "charXP", 1000) gives {charName:"Hero1", charXP:1000}. An odd count throws at pairs[i + 1],
    /// and a non-string name throws on the cast. Values go through JToken.FromObject, so nested
    /// JObjects such as Pointer results are kept as objects.
    /// </summary>
    static JObject Row(params object[] pairs)
    {
        JObject row = new JObject();
        for (int i = 0; i < pairs.Length; i += 2) row[(string)pairs[i]] = JToken.FromObject(pairs[i + 1]);
        return row;
    }

    /// <summary>
    /// Builds a Parse-style pointer object that refers to the row id in the named class. The rows
    /// seeded below use it to link records to characters and characters to users.
    /// </summary>
    static JObject Pointer(string className, string id)
    {
        return new JObject { ["__type"] = "Pointer", ["className"] = className, ["objectId"] = id };
    }

    [Fact]
    public void LeaderboardsMarkThePlayerAndAddThemAtTheEnd()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            // The records below are keyed to the current week, so weekly boards count them.
            int week = chm.instance.GetCurrentWeek();
            JObject data = game.Data;
            // Seeds Hero1 to Hero10 with XP 1000·i and i weekly kills. The "old" record, with 99
            // kills from last week, and the deleted "gone" character, with 99000 XP, would top the
            // boards if counted. Hero10 coming first shows that both are left out.
            for (int i = 1; i <= 10; i++)
            {
                ((JObject)data["Character"])["other" + i] = Row("charName", "Hero" + i, "charXP", 1000 * i, "charStatus", "normal", "playerId", Pointer("_User", "user" + i));
                ((JObject)data["CharRecord"])["rec" + i] = Row("characterId", Pointer("Character", "other" + i), "thisWeek", week, "totalKillsWeek", i);
            }
            ((JObject)data["CharRecord"])["old"] = Row("characterId", Pointer("Character", "other1"), "thisWeek", week - 1, "totalKillsWeek", 99);
            ((JObject)data["Character"])["gone"] = Row("charName", "Gone", "charXP", 99000, "charStatus", "deleted", "playerId", Pointer("_User", "user0"));
            ((JObject)data["CharRecord"])["goneRec"] = Row("characterId", Pointer("Character", "gone"), "thisWeek", week, "totalKillsWeek", 50);
            // Data is read as a copy and must be assigned back for the edits to take effect.
            game.Data = data;
            // The player has 4 weekly kills, more than Hero1 to Hero3. Even so, Aldo appears as
            // row 11 in bold after the ten others on both boards, not ranked among them.
            chm.record.totalKillsWeek = 4;

            game.Do("press ExpMainMenu.OpenMainMenu", "press ExpMainMenu.LeadersButton", "wait 0.1");
            Assert.Equal("Hero10", game.Text("listScreenContent/leaderItem(Clone)#1/nameText"));
            Assert.Equal("<b>Aldo</b>", game.Text("listScreenContent/leaderItem(Clone)#11/nameText"));
            Assert.Equal("<b>11.</b>", game.Text("listScreenContent/leaderItem(Clone)#11/rankText"));

            game.Do("press ExpMainMenu.weeklyVictoriesButton", "wait 0.1");
            Assert.Equal("Victories", game.Text("listScreenCol3"));
            Assert.Equal("10", game.Text("listScreenContent/leaderItem(Clone)#1/valueText"));
            // Row 10 holds Hero1 with 1 victory, so the ten others are sorted by weekly kills,
            // highest first.
            Assert.Equal("1", game.Text("listScreenContent/leaderItem(Clone)#10/valueText"));
            Assert.Equal("<b>Aldo</b>", game.Text("listScreenContent/leaderItem(Clone)#11/nameText"));
        }
    }

    [Fact]
    public void ALeaderboardThatGetsNoAnswerTimesOut()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            // With the server not answering, the 11-second wait runs past the leaderboard's
            // timeout. A popup appears and the list screen is closed.
            Parse.ParseServer.NotAnswering = true;
            game.Do("press ExpMainMenu.OpenMainMenu", "press ExpMainMenu.LeadersButton", "wait 11");
            Assert.Equal("The server did not answer in time. Please try again later.", game.Popup);
            Assert.False(ExpMainMenu.instance.listScreen.activeSelf);
        }
    }

    [Fact]
    public void SettingsAreKeptAndShownAgain()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            game.Do("press ExpMainMenu.OpenMainMenu", "press ExpMainMenu.SettingsButton");
            // Defaults are SFX at 100, music on, and the music source playing.
            Assert.Equal("100", game.Text("settingsSFXvolume"));
            Assert.Contains("[toggle] ExpMainMenu/mainCanvas/settingsMenu/settingsMusicon: on", game.Show());
            AudioSource music = MrSound.instance.musicSource;
            Assert.True(music.isPlaying);

            // Slider values are fractions of 1. The SFX value 0.4 is shown later as "40", and
            // music 0.2 becomes the source volume directly.
            game.Do("choose ExpMainMenu.settingsSFXslider 0.4", "choose ExpMainMenu.settingsMusicslider 0.2", "choose ExpMainMenu.settingsMusicon off",
                "choose ExpMainMenu.settingsSFXon off", "choose ExpMainMenu.settingsCombatRollon on");
            Assert.False(music.isPlaying);
            Assert.Equal(0.2f, music.volume, 3);
            Assert.False(GameBoss.sfxOn);
            // Counts sfxSource lines in the host log before and after PlayChestOpen. An equal
            // count shows that sound effects stay silent while SFX is off.
            int plays = game.Host.Lines.Count(l => l.StartsWith("[Audio] sfxSource"));
            MrSound.instance.PlayChestOpen();
            Assert.Equal(plays, game.Host.Lines.Count(l => l.StartsWith("[Audio] sfxSource")));

            // These flags are checked before SignIn, so the settings are restored at startup, not
            // from the character.
            game.Restart();
            Assert.False(GameBoss.sfxOn);
            Assert.True(GameBoss.rollCombat);
            Assert.False(MrSound.instance.musicSource.isPlaying);
            game.SignIn();
            // "wait 4" gives the explore scene time to load before the menu is pressed.
            game.Do("press CharacterSelectionMenu.SelectCharacter 1", "wait 4", "press ExpMainMenu.OpenMainMenu", "press ExpMainMenu.SettingsButton");
            Assert.Equal("40", game.Text("settingsSFXvolume"));
            Assert.Contains("[toggle] ExpMainMenu/mainCanvas/settingsMenu/settingsSFXon: off", game.Show());
            Assert.Contains("[toggle] ExpMainMenu/mainCanvas/settingsMenu/settingsCombatRollon: on", game.Show());
        }
    }

    [Fact]
    public void DeveloperToolsOnlyInDevMode()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            game.Do("press ExpMainMenu.LevelUpButton");
            // Without devMode the gold button is absent both after LevelUpButton and in the main
            // menu.
            Assert.DoesNotContain(game.Show(), l => l.EndsWith("mainMenu/increaseGoldButton"));
            game.Do("press ExpMainMenu.OpenMainMenu");
            Assert.DoesNotContain(game.Show(), l => l.EndsWith("mainMenu/increaseGoldButton"));

            // The devMode preference is read at startup, so Restart is needed before the dev
            // buttons appear.
            PlayerPrefs.SetString("devMode", "true");
            game.Restart();
            game.SignIn();
            game.Do("press CharacterSelectionMenu.SelectCharacter 1", "wait 4", "press ExpMainMenu.OpenMainMenu");
            Assert.Contains("[button] ExpMainMenu/mainCanvas/mainMenu/increaseGoldButton", game.Show());
            chm.pc.currentHP = 1;
            chm.pc.charStatus = "uncon";
            // Recover, gold, XP, items and save run in one sequence, and the wait lets the save
            // land. Stored gold is 10 + 100 = 110, XP is 10, one greataxe is added, and the
            // character is back to normal at full HP.
            game.Do("press ExpMainMenu/mainCanvas/mainMenu/recoverCharButton", "press ExpMainMenu/mainCanvas/mainMenu/increaseGoldButton",
                "press ExpMainMenu/mainCanvas/mainMenu/increaseXPButton", "press ExpMainMenu/mainCanvas/mainMenu/itemsButton",
                "press ExpMainMenu/mainCanvas/mainMenu/saveButton", "wait 0.1");
            Assert.Equal("normal", chm.pc.charStatus);
            Assert.Equal(chm.pc.maxHP, chm.pc.currentHP);
            Assert.Equal(110, (int)game.Rows("Character").Single()["charGold"]);
            Assert.Equal(10, chm.pc.charXP);
            Assert.Equal(1, chm.GetItemCountByShortName("greataxe"));

            // The local notify button writes the recovery notification line to the host log.
            game.Do("press ExpMainMenu/mainCanvas/mainMenu/localNotifyButton");
            Assert.EndsWith(": Aldo has recovered consciousness.", game.Host.Lines.Last());
            game.Do("press ExpMainMenu/mainCanvas/mainMenu/devInfoButton");
            Assert.Contains("RMSRun = True", game.Text("justText"));
        }
    }
}
