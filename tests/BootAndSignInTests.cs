/*
 * Drives one whole game run per test through GameRun to check the first data load, sign-in checks,
 * sign-out and the main screen's buttons. Each test opens its own GameRun in a using block, so its
 * setup and teardown wrap the test. Steps go through Do as text commands: press a button as
 * Scene.Name, type into a field, or wait some seconds. Results are read from Show's lines, from
 * ActiveScene and from static state such as GameBoss.parseUserId and ParseUser.CurrentUser.
 */
using System.Collections.Generic;
using Parse;
using UnityEngine;
using Xunit;

public class BootAndSignInTests
{
    /// <summary>
    /// Goes from the main screen to the sign-in form, fills both fields and submits. The waits let
    /// the scene change and the sign-in outcome land before the caller reads the screen. With empty
    /// strings, the type commands end after the field name, which the next test uses to reach the
    /// empty-field messages.
    /// </summary>
    static void SignIn(GameRun game, string name, string password)
    {
        game.Do("press MainScreen.SignInButton", "wait 0.1",
            "type SignIn.userName " + name, "type SignIn.userPassword " + password,
            "press SignIn.LogInAccount", "wait 0.1");
    }

    [Fact]
    public void StartLoadsTheDataAndShowsTheMainScreen()
    {
        using (GameRun game = new GameRun())
        {
            Assert.True(DataManager.instance.GetIsDataLoadFinished());
            Assert.True(LocalizationManager.instance.GetIsFinished());
            // Reads a parsed value, not just the finished flags: the first award's first rank must
            // need a totalTreasureFound of 1.
            Assert.Equal(1, DataManager.awardData.items[0].awardRanks[0].rankReqs["totalTreasureFound"]);
            Assert.Equal("main", game.ActiveScene);
            List<string> screen = game.Show();
            Assert.Contains("[button] MainScreen/createAccountButton", screen);
            Assert.Contains("[button] MainScreen/signInButton", screen);
            Assert.DoesNotContain("[button] MainScreen/signOutButton", screen);
        }
    }

    [Fact]
    public void SignInChecksTheFieldsAndTheAccount()
    {
        using (GameRun game = new GameRun())
        {
            SignIn(game, "", "");
            Assert.Contains("ModalPanel/modalPanelObject/question: Please enter your user name.", game.Show());
            // Only the name is filled now and the password is still empty from the first attempt,
            // so the password message comes next.
            game.Do("press ModalPanel.okButton", "type SignIn.userName adventurer", "press SignIn.LogInAccount");
            Assert.Contains("ModalPanel/modalPanelObject/question: Please enter your password.", game.Show());
            game.Do("press ModalPanel.okButton", "type SignIn.userPassword wrong", "press SignIn.LogInAccount", "wait 0.1");
            Assert.Contains("ModalPanel/modalPanelObject/question: Sign in failed: invalid user name or password. Please try again.", game.Show());
            Assert.Equal(string.Empty, GameBoss.parseUserId);

            game.Do("press ModalPanel.okButton", "type SignIn.userPassword quest123", "press SignIn.LogInAccount", "wait 0.1");
            Assert.Contains("ModalPanel/modalPanelObject/question: Welcome back, adventurer! You are signed in.", game.Show());
            // The right password signs in as the seeded account, whose user id becomes
            // seedPlayer1.
            Assert.Equal("seedPlayer1", GameBoss.parseUserId);
            game.Do("press ModalPanel.okButton", "wait 0.1");
            Assert.Equal("characterselection", game.ActiveScene);

            game.Do("press CharacterSelectionMenu.GoBack", "wait 0.1");
            List<string> screen = game.Show();
            Assert.Contains("[button] MainScreen/signOutButton", screen);
            Assert.Contains("[button] MainScreen/selectCharacterButton", screen);
            Assert.DoesNotContain("[button] MainScreen/signInButton", screen);
        }
    }

    [Fact]
    public void SignOutShowsLoadingThenTheSignedOutMenu()
    {
        using (GameRun game = new GameRun())
        {
            game.SignIn();
            game.Do("press CharacterSelectionMenu.GoBack", "wait 0.1", "press MainScreen.SignOutButton");
            // This is read before any wait: the loading label is already shown, and the user is
            // already cleared, while the menu still loads.
            Assert.Contains(game.Show(), line => line.StartsWith("MainScreen/loadingPanel/label"));
            Assert.Null(ParseUser.CurrentUser);

            // One more short wait replaces the loading label with the signed-out menu.
            game.Do("wait 0.1");
            List<string> screen = game.Show();
            Assert.DoesNotContain(screen, line => line.StartsWith("MainScreen/loadingPanel/label"));
            Assert.Contains("[button] MainScreen/signInButton", screen);
            Assert.Contains("[button] MainScreen/createAccountButton", screen);
            Assert.Equal(string.Empty, GameBoss.parseUserId);
        }
    }

    [Fact]
    public void MainScreenButtonsLoadTheirScenes()
    {
        using (GameRun game = new GameRun())
        {
            game.Do("press MainScreen.SelectCharacterButton", "wait 0.1");
            Assert.Equal("characterselection", game.ActiveScene);
            game.Do("press CharacterSelectionMenu.GoBack", "wait 0.1", "press MainScreen.CreateAccountButton", "wait 0.1");
            Assert.Equal("createaccount", game.ActiveScene);
        }
    }

    [Fact]
    public void CreditsPrintsItsUrl()
    {
        using (GameRun game = new GameRun())
        {
            game.Do("press MainScreen.CreditsButton");
            // The credits button only opens a URL, which shows up as a host output line rather
            // than as a scene change.
            Assert.Contains("[OpenURL] http://studio.example/credits/", game.Host.Lines);
        }
    }
}
