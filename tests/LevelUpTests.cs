/*
 * Runs the level-up flow end to end in a GameRun session. Each test enters explore mode, sets
 * level and XP on chm.pc, presses UI buttons by path, and then checks screen text, popups,
 * character fields and stored rows. OpenLevelUp is the shared entry point and must run after
 * EnterExplore, because it navigates from the main menu.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class LevelUpTests
{
    /// <summary>
    /// Level and XP are set before the presses so the character info screen offers the level-up
    /// button. Each press depends on the screen opened by the one before.
    /// </summary>
    static void OpenLevelUp(GameRun game, int level, int xp)
    {
        chm.pc.charLevel = level;
        chm.pc.charXP = xp;
        game.Do("press ExpMainMenu.OpenMainMenu", "press ExpMainMenu.CharInfoButton", "press ExpMainMenu/mainCanvas/charInfoScreen/levelUpButton");
    }

    [Fact]
    public void ReachingTheNextLevelRaisesTheNotice()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            // 299 and 300 bracket the threshold: 299 raises no notice and 300 raises the level 2
            // notice. UpdateLevelUpState is called by hand after each XP change.
            chm.pc.charXP = 299;
            ExploreManager.instance.UpdateLevelUpState();
            game.Do("wait 0.1");
            Assert.DoesNotContain(game.Show(), l => l.Contains("notifyTitle: Level Up!"));

            chm.pc.charXP = 300;
            ExploreManager.instance.UpdateLevelUpState();
            game.Do("wait 0.1");
            Assert.Equal("Aldo can advance to level 2!", game.Text("notifyBigMessage(Clone)/notifyMessage"));
            game.Do("press ExpMainMenu.OpenMainMenu", "press ExpMainMenu.CharInfoButton");
            Assert.Contains("[button] ExpMainMenu/mainCanvas/charInfoScreen/levelUpButton", game.Show());
            // The two CloseButton2 presses back out of character info and the main menu before the
            // notice's click opens the first level-up screen.
            game.Do("press ExpMainMenu.CloseButton2", "press ExpMainMenu.CloseButton2", "press Notification.LevelUpClick");
            Assert.StartsWith("Congratulations! You reached level 2.", game.Text("levelUpScreen1/levelUpText"));
        }
    }

    [Fact]
    public void PickAnAbilityAndLevelUp()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            OpenLevelUp(game, 1, 300);
            List<string> screen = game.Show();
            Assert.Contains("Hit points for your Constitution", game.Text("levelUpScreen1/levelUpText"));
            Assert.Equal("LEVEL UP", game.Text("levelUpScreen1/levelUpButtonText"));
            // Keeps only item-name lines under levelUpContent and cuts each one after the first ":
            // ", so "…/itemName: Shields" yields "Shields". The expected array checks order too.
            string[] offered = screen.Where(l => l.Contains("levelUpContent/") && l.Contains("/itemName: ")).Select(l => l.Substring(l.IndexOf(": ") + 2)).ToArray();
            Assert.Equal(new[] { "+1 Hit Point", "Battle Rage I", "Medium Armor", "Shields" }, offered);

            game.PickAndAct("Battle Rage I");
            Assert.Equal("Selected: Battle Rage I", game.Text("levelUpScreen1/selectedAbility"));
            int maxHP = chm.pc.maxHP;
            game.Do("press LevelUp.LevelUpButton");
            Assert.Equal(2, chm.pc.charLevel);
            // The level-up adds 2 + 3 to max HP and refills current HP to the new maximum.
            Assert.Equal(maxHP + 2 + 3, chm.pc.maxHP);
            Assert.Equal(chm.pc.maxHP, chm.pc.currentHP);
            Assert.Equal(1, chm.ability.Single(a => a.abilityShortName == "battle rage 1").abilityCountMax);
            Assert.False(LevelUp.instance.levelUpScreen1.activeSelf);
            // The wait comes before the Character and CharAbility rows are read. Single also
            // asserts exactly one row of each.
            game.Do("wait 0.1");
            Assert.Equal(2, (int)game.Rows("Character").Single()["charLevel"]);
            Assert.Equal("battle rage 1", (string)game.Rows("CharAbility").Single()["abilityShortName"]);
        }
    }

    [Fact]
    public void AStatPointOnTheSecondScreen()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            // Strength is already 20, so the later StatChangeUp str press hits the cap popup.
            chm.pc.charStrBase = 20;
            // Level 3 with 2700 XP gives a two-screen level-up, shown by the button reading NEXT
            // rather than LEVEL UP.
            OpenLevelUp(game, 3, 2700);
            Assert.Equal("NEXT", game.Text("levelUpScreen1/levelUpButtonText"));
            game.PickAndAct("Medium Armor");
            game.Do("press LevelUp.LevelUpButton");
            Assert.True(LevelUp.instance.levelUpScreen2.activeSelf);
            game.Do("press LevelUp.LevelUpButton");
            Assert.Equal("Please choose an ability score to raise.", game.Popup);
            game.Do("press ExploreManager.PopUpOK", "press LevelUp.StatChangeUp str");
            Assert.Equal("That score can't go above 20.", game.Popup);
            // Raising dex uses up the one allowed raise, so wis is refused. Dex reading 17
            // confirms the first raise took effect.
            game.Do("press ExploreManager.PopUpOK", "press LevelUp.StatChangeUp dex", "press LevelUp.StatChangeUp wis");
            Assert.Equal("You have already raised an ability score.", game.Popup);
            Assert.Equal("17", game.Text("levelUpScreen2/statsDex"));
            game.Do("press ExploreManager.PopUpOK", "press LevelUp.LevelUpButton");
            Assert.Equal(4, chm.pc.charLevel);
            Assert.Equal(17, chm.pc.charDexBase);
            Assert.Contains("Medium Armor", chm.pc.armorProficiencies);
        }
    }

    [Fact]
    public void NoPickShowsItsMessageAndBackLeavesTheLevel()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            OpenLevelUp(game, 1, 300);
            // With nothing picked, the popup shows and the level stays 1. Back then closes both
            // the level-up screen and the main menu.
            game.Do("press LevelUp.LevelUpButton");
            Assert.Equal("Please choose an ability.", game.Popup);
            game.Do("press ExploreManager.PopUpOK", "press LevelUp.BackButton");
            Assert.Equal(1, chm.pc.charLevel);
            Assert.False(LevelUp.instance.levelUpScreen1.activeSelf);
            Assert.False(ExpMainMenu.instance.GetMenuOpen());
        }
    }
}
