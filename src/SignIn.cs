using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Parse;

public class SignIn : MonoBehaviour
{
    public InputField userName, userPassword;
    public GameObject loadingPanel;

    private ModalPanel modalPanel;
    private UnityEngine.Events.UnityAction myokAction, mycancelAction, mysaveAction;

    private bool loginSuccess = false, loginError = false;
    private string errorMessage = string.Empty;

    private bool deepDebug = false;


    /// <summary>
    /// All callbacks are built before validation, so every message box here gets the same OK
    /// handler.
    /// </summary>
    public void LogInAccount()
    {
        modalPanel = ModalPanel.Instance();
        myokAction = new UnityEngine.Events.UnityAction(OKFunction);
        mycancelAction = new UnityEngine.Events.UnityAction(CancelFunction);
        mysaveAction = new UnityEngine.Events.UnityAction(SaveFunction);

        //Simple error checking to make sure that the username/password fields are not blank
        if (userName.text == string.Empty)
        {
            //Please specify a Username
            modalPanel.ModalMessage(LocalizationManager.instance.GetLocalizedValue("signInUsernameBlank"), myokAction, mycancelAction, mysaveAction, 1);
            return;
        }

        if (userPassword.text == string.Empty)
        {
            //Please specify a password
            modalPanel.ModalMessage(LocalizationManager.instance.GetLocalizedValue("signInPwdBlank"), myokAction, mycancelAction, mysaveAction, 1);
            return;
        }

        StartCoroutine(LogInBackEnd());
    }

    public void ForgotPasswordButton()
    {
        SceneManager.LoadScene(GameBoss.sceneForgotPassword);
    }
    


    /// <summary>
    /// Starts the login, then waits a frame at a time until the continuation or the catch block
    /// sets either the success flag or the error flag.
    /// </summary>
    IEnumerator LogInBackEnd()
    {
        modalPanel = ModalPanel.Instance();
        // The field text is copied before the asynchronous call starts.
        string uName = userName.text;
        string uPwd = userPassword.text;

        // Results from any earlier attempt are cleared so the wait loop below does not exit at
        // once.
        loginError = false;
        loginSuccess = false;
        errorMessage = string.Empty;

        loadingPanel.SetActive(true);

        try
        {

            ParseUser.LogInAsync(uName, uPwd).ContinueWith(t =>
            {
                // Only the first inner exception is recorded, because the loop breaks after it.
                if (t.IsFaulted || t.IsCanceled)
                {
                    // A cancelled login has no exception to look at.
                    if (t.IsCanceled) { loginError = true; return; }
                    // The login failed. Check the error to see why.
                    foreach (var e in t.Exception.InnerExceptions)
                    {
                        // Any type of exception ends the wait; only a ParseException has a code.
                        ParseException parseError = e as ParseException;
                        if (deepDebug && parseError != null) Debug.Log("[Sign In] isFaulted = " + parseError.Code + " " + parseError.Message);

                        errorMessage = e.Message;
                        loginError = true;
                        break;
                    }
                }
                else
                {
                    // MainScreen reads this id to decide whether the player counts as signed in.
                    GameBoss.parseUserId = ParseUser.CurrentUser.ObjectId;

                    loginSuccess = true;

                    if (deepDebug) Debug.Log("[Sign In] LogInBackEnd Success");
                }
            });
        }
        catch (InvalidOperationException loginException)
        {
            //There was a login issue..have the user try to login again
            if (deepDebug) Debug.Log("[Sign In] Catch = " + loginException.Message);
            // A message already set by the continuation is kept in preference to this one.
            if (errorMessage == string.Empty) errorMessage = loginException.Message;
            loginError = true;

        }



        //wait until loging is successful or error
        while (loginError == false && loginSuccess == false)
        {
            yield return null;
        }

        loadingPanel.SetActive(false);

        if (loginSuccess)
        {
            // The analytics event is sent only when the game-wide flag is on.
            if (GameBoss.unityAnalytics)
            {
                UnityEngine.Analytics.Analytics.CustomEvent("user sign in"); //Unity Analytics
            }

            modalPanel.ModalMessage(LocalizationManager.instance.GetLocalizedValue("signInSuccess"), myokAction, mycancelAction, mysaveAction, 1);
        }
        else if (loginError)
        {
            //Do some logic if the error is about something else other than the password/username being invalid

            if (errorMessage == "Invalid username/password.")
            {
                //Login failed, Invalid Username and Password.  Please try again.
                modalPanel.ModalMessage(LocalizationManager.instance.GetLocalizedValue("signInInvalidNamePwd"), myokAction, mycancelAction, mysaveAction, 1);
            }
            else
            {
                //There was an unknown error, please report this
                modalPanel.ModalMessage(LocalizationManager.instance.GetLocalizedValue("genericError"), myokAction, mycancelAction, mysaveAction, 1);
            }
        }

    }


    public void GoBack()
    {
        SceneManager.LoadScene(GameBoss.sceneMain);
    }



    /// <summary>
    /// OK moves to character selection only after a successful login. After a validation or error
    /// message it just closes, because loginSuccess is false then.
    /// </summary>
    void OKFunction()
    {
        //used when login is a success.
        if (loginSuccess && !loginError)
        {
            //open the system Steps to select a character
            SceneManager.LoadScene(GameBoss.sceneCharacterSelection);
        }
    }

    void CancelFunction()
    {
    }

    void SaveFunction()
    {
    }
}
