/*
 * Runs the main menu. It shows either the create-account and sign-in buttons or the sign-out and
 * select-character buttons, depending on whether GameBoss.parseUserId is empty. The other buttons
 * load scenes or open a page. Sign-out runs a coroutine that starts the Parse logout, shows the
 * loading panel, waits each frame for a flag set by the logout continuation, and then rebuilds the
 * buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Parse;

public class MainScreen : MonoBehaviour
{
    public GameObject createAccountButton, signInButton, signOutButton, selectCharacterButton, loadingPanel;

    /// <summary>
    /// Written by the logout continuation and polled by the coroutine every frame.
    /// </summary>
    private bool loggedOut = false;

    void Start()
    {
        BuildMainScreen();
    }



    public void BuildMainScreen()
    {
        // All four are hidden first, so exactly one pair is left visible after the branch.
        createAccountButton.SetActive(false);
        signInButton.SetActive(false);
        signOutButton.SetActive(false);
        selectCharacterButton.SetActive(false);

        // Only an exact empty string counts as signed out; a null id takes the else branch.
        if (GameBoss.parseUserId == string.Empty)
        {
            createAccountButton.SetActive(true);
            signInButton.SetActive(true);
        }
        else
        {
            signOutButton.SetActive(true);
            selectCharacterButton.SetActive(true);
        }
    }


    public void CreateAccountButton()
    {
        SceneManager.LoadScene(GameBoss.sceneCreateAccount);
    }

    public void SignInButton()
    {
        SceneManager.LoadScene(GameBoss.sceneSignIn);
    }

    public void SelectCharacterButton()
    {
        SceneManager.LoadScene(GameBoss.sceneCharacterSelection);
    }

    public void SignOutButton()
    {
        StartCoroutine(SignOutBackEnd());
    }

    public void CreditsButton()
    {
        Application.OpenURL("http://studio.example/credits/");
    }



    IEnumerator SignOutBackEnd()
    {
        loggedOut = false;

        loadingPanel.SetActive(true);

        // The continuation does not inspect t, so the id is cleared and the flag set whether the
        // logout task succeeded or failed.
        ParseUser.LogOutAsync().ContinueWith(t => {
            GameBoss.parseUserId = string.Empty;
            //User logged out
            loggedOut = true;
        });

        // Without this wait, BuildMainScreen would run before the id is cleared and would still
        // show the signed-in buttons.
        while (loggedOut == false)
        {
            yield return null;
        }

        loadingPanel.SetActive(false);

        BuildMainScreen();
    }
}
