/*
 * Covers creating, loading, upgrading and deleting characters through the CharacterCreation and
 * CharacterSelectionMenu screens. It checks the stored tables in game.Data after each step.
 * Several tests edit Data and then Restart and SignIn, so the next load starts from stored rows
 * with tables removed or an older version set.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

public class CharacterTests
{
    /// <summary>
    /// Returns the creation popup text by cutting the 41-character prefix
    /// "CharacterCreation/popupCanvas/popupText: ". First throws if no popup line is listed.
    /// </summary>
    static string Popup(GameRun game)
    {
        return game.Show().First(l => l.StartsWith("CharacterCreation/popupCanvas/popupText: ")).Substring(41);
    }

    [Fact]
    public void CreateACharacter()
    {
        using (GameRun game = new GameRun())
        {
            game.SignIn();
            game.Do("press CharacterSelectionMenu.NewCharacter", "wait 0.1", "choose CharacterCreation.raceSelection Elf");
            Assert.Contains("CharacterCreation/raceCanvas/raceDescription: Elves are graceful folk of the old forests, keen of sense and long of life. +2 Dexterity, +2 Intelligence.", game.Show());
            // Lowering strength at the start is refused because it is already at the Elf minimum.
            game.Do("press CharacterCreation.RaceNext", "press CharacterCreation.StatChangeDown str");
            Assert.Equal("That score can't go any lower for a Elf.", Popup(game));
            // StatsNext is refused while any points remain unspent.
            game.Do("press CharacterCreation.StatsNext");
            Assert.Equal("You still have points to spend on your abilities.", Popup(game));
            // Seven raises take dex to its Elf cap of 17, so the eighth press is refused.
            for (int i = 0; i < 7; i++) game.Do("press CharacterCreation.StatChangeUp dex");
            game.Do("press CharacterCreation.StatChangeUp dex");
            Assert.Equal("That score can't go any higher for a Elf.", Popup(game));
            Assert.Contains("CharacterCreation/statsCanvas/statsDex: 17", game.Show());
            // Seven raises each to int and con use up the pool. The wis raise is then refused and
            // the points label reads 0.
            for (int i = 0; i < 7; i++) game.Do("press CharacterCreation.StatChangeUp int", "press CharacterCreation.StatChangeUp con");
            game.Do("press CharacterCreation.StatChangeUp wis");
            Assert.Equal("You don't have enough points left for that.", Popup(game));
            Assert.Contains("CharacterCreation/statsCanvas/statsPoints: 0", game.Show());

            // Save with an empty name is refused before anything is stored.
            game.Do("press CharacterCreation.StatsNext", "press CharacterCreation.Save");
            Assert.Equal("Please give your character a name.", Popup(game));
            game.Do("choose CharacterCreation.genderSelection Female", "press CharacterCreation.SuggestName");
            // Substring(52) cuts the prefix "[input] CharacterCreation/nameCanvas/characterName:
            // ", leaving only the suggested name.
            string suggested = game.Show().First(l => l.StartsWith("[input] CharacterCreation/nameCanvas/characterName: ")).Substring(52);
            Assert.InRange(suggested.Length, 4, 16);

            game.Do("type CharacterCreation.characterName Liadrel", "press CharacterCreation.Save", "wait 0.1");
            Assert.Contains("CharacterCreation/welcomeCanvas/welcomePageDescription: Welcome, Liadrel the Elf! Take your dagger and set out to explore the world around you.", game.Show());
            JObject data = game.Data;
            // Single throws unless exactly one character row was stored.
            JObject character = (JObject)((JObject)data["Character"]).Properties().Single().Value;
            Assert.Equal("Liadrel", (string)character["charName"]);
            Assert.Equal("Female", (string)character["charGender"]);
            // The stored dex base is the shown 17, and removing the +2 Elf bonus gives the 15
            // checked here.
            Assert.Equal(15, (int)character["charDexBase"] - 2);
            Assert.Equal("seedPlayer1", (string)character["playerId"]["objectId"]);
            // The starting inventory holds four rows, compared in alphabetical order. Creation
            // also stores exactly one CharRecord row and one CharDice row.
            Assert.Equal(new[] { "dagger", "healing potion", "leather armor", "revive ward" },
                ((JObject)data["CharInventory"]).Properties().Select(p => (string)p.Value["itemShortName"]).OrderBy(n => n));
            Assert.Single((JObject)data["CharRecord"]);
            Assert.Single((JObject)data["CharDice"]);

            game.Do("press CharacterCreation.Continue", "wait 0.1");
            Assert.Equal("explore", game.ActiveScene);
            Assert.Equal("Liadrel", chm.pc.charName);
        }
    }

    [Fact]
    public void PickACharacterLoadsItAndRepairsMissingRows()
    {
        using (GameRun game = new GameRun())
        {
            game.SignIn();
            game.CreateCharacter("Borin", "Dwarf");
            JObject data = game.Data;
            // Removing the whole CharRecord and CharDice tables forces loading to rebuild them.
            // Each comes back as one row, the record points at the character, the dice hold "000",
            // and the stored charVersion is raised to GameBoss.characterVersion.
            data.Remove("CharRecord");
            data.Remove("CharDice");
            game.Data = data;

            game.Restart();
            game.SignIn();
            // The first list item is named without a "#n" suffix, and entries are numbered from 1.
            Assert.Contains("CharacterSelectionMenu/characterListContent/characterItem(Clone): 1. Borin, Dwarf, level 1", game.Show());
            game.Do("press CharacterSelectionMenu.SelectCharacter 1", "wait 0.2");

            Assert.Equal("explore", game.ActiveScene);
            Assert.Equal("Borin", chm.pc.charName);
            Assert.Equal(4, chm.inv.Count);
            Assert.Empty(chm.ability);
            Assert.Empty(chm.award);
            Assert.Equal(chm.pc.ObjectId, chm.record.characterId.ObjectId);
            Assert.Equal("000", chm.dice.activeDice);
            Assert.Equal(GameBoss.characterVersion, chm.pc.charVersion);
            data = game.Data;
            Assert.Single((JObject)data["CharRecord"]);
            Assert.Single((JObject)data["CharDice"]);
            Assert.Equal(GameBoss.characterVersion, (string)((JObject)data["Character"]).Properties().Single().Value["charVersion"]);
        }
    }

    [Fact]
    public void AnOlderCharacterVersionGetsTheUpdateGift()
    {
        using (GameRun game = new GameRun())
        {
            game.SignIn();
            game.CreateCharacter("Pip", "Halfling");
            JObject data = game.Data;
            // The selected row is the leather armor one. Setting its count to 0 and the version to
            // "0.1.0" makes the next load apply the update gift. Armor is restored to 1, healing
            // potions and revive wards reach 2, and the version becomes "0.2.4".
            JObject potion = (JObject)((JObject)data["CharInventory"]).Properties().Single(p => (string)p.Value["itemShortName"] == "leather armor").Value;
            potion["itemCount"] = 0;
            ((JObject)((JObject)data["Character"]).Properties().Single().Value)["charVersion"] = "0.1.0";
            game.Data = data;

            game.Restart();
            game.SignIn();
            game.Do("press CharacterSelectionMenu.SelectCharacter 1", "wait 0.2");
            Assert.Equal(1, chm.GetItemCountByShortName("leather armor"));
            Assert.Equal(2, chm.GetItemCountByShortName("healing potion"));
            Assert.Equal(2, chm.GetItemCountByShortName("revive ward"));
            Assert.Equal("0.2.4", chm.pc.charVersion);
        }
    }

    [Fact]
    public void DeleteACharacter()
    {
        using (GameRun game = new GameRun())
        {
            game.SignIn();
            game.CreateCharacter("Ana", "Human");
            game.Restart();
            game.SignIn();
            game.CreateCharacter("Bea", "Gnome");
            game.Restart();
            game.SignIn();
            List<string> screen = game.Show();
            // Characters are listed in creation order, so Bea is second until Ana is deleted.
            Assert.Contains("CharacterSelectionMenu/characterListContent/characterItem(Clone)#2: 2. Bea, Gnome, level 1", screen);

            game.Do("press CharacterSelectionMenu.DeleteCharacter 1", "wait 0.2");
            screen = game.Show();
            Assert.Contains("CharacterSelectionMenu/characterListContent/characterItem(Clone): 1. Bea, Gnome, level 1", screen);
            Assert.DoesNotContain(screen, l => l.Contains("Ana"));
            // Deleting only marks Ana's row "deleted". The row stays in the Character table but is
            // no longer listed, and Bea moves up to entry 1.
            Assert.Contains(((JObject)game.Data["Character"]).Properties(), p => (string)p.Value["charName"] == "Ana" && (string)p.Value["charStatus"] == "deleted");

            game.Do("press CharacterSelectionMenu.NewCharacter", "wait 0.1");
            // After a delete, starting a new character resets the active slot to 0.
            Assert.Equal(0, GameBoss.characterSlotActive);
        }
    }

    [Theory]
    [InlineData("SelectCharacter", "Your character could not be loaded. Please try again.")]
    [InlineData("DeleteCharacter", "Your character could not be deleted. Please try again.")]
    public void AFailedLoadOrDeleteShowsItsMessage(string action, string message)
    {
        using (GameRun game = new GameRun())
        {
            game.SignIn();
            game.CreateCharacter("Gone", "Human");
            game.Restart();
            game.SignIn();
            JObject data = game.Data;
            // The list was already built before the Character table is removed, so pressing slot 1
            // refers to a row that no longer exists and the action fails.
            data.Remove("Character");
            game.Data = data;

            game.Do("press CharacterSelectionMenu." + action + " 1", "wait 0.2");
            // On failure the scene stays on character selection and the modal panel shows the
            // message for that action.
            Assert.Equal("characterselection", game.ActiveScene);
            Assert.Contains("ModalPanel/modalPanelObject/question: " + message, game.Show());
        }
    }
}
