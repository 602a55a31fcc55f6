/*
 * Drives a two-panel account screen against PlayFab. OnSignInTapped and OnSignUpTapped swap the
 * login and registration panels, and each panel's button handler sends a PlayFab client request
 * whose callbacks either load the transition scene or write a message into that panel's error
 * text. Start must run before any request because it sets PlayFabSettings.TitleId, and when the
 * saved AutoLogin flag is 1 it refills the login fields from EncryptedPlayerPrefs; a successful
 * login writes that flag and the credentials back. Registration validates fields locally,
 * registers, then sets the display name before loading the scene, while guest sign-in loads it
 * without any request.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Simple PlayFab login and registration flow handler.
/// 
/// Once logged in, will transition to the scene with the specifed name
/// </summary>
public class GameLogin : MonoBehaviour
{
    public GameObject login;

    public GameObject registration;

    public InputField loginUserNameInputTextField;

    public InputField loginPasswordInputTextField;

    public Text loginErrorText;

    public InputField registerUserNameInputTextField;

    public InputField registerEmailInputTextField;

    public InputField registerPasswordInputTextField;

    public InputField registerConfirmPasswordInputTextField;

    public Text registerErrorText;

    public Toggle rememberMeToggle;

    /// <summary>
    /// Copied into PlayFabSettings in Start and also sent explicitly with each login request.
    /// </summary>
    public string titleId = "YOUR_TITLE_ID";

    /// <summary>
    /// Loaded after a successful login, after registration's display name update succeeds, and on
    /// guest sign-in.
    /// </summary>
    public string transitionSceneName = "MainMenu";

    public string emailNotAvailableError = "That email address is already taken.";
    public string usernameNotAvailableError = "That username is already taken.";
    public string passwordUnderMinimumLengthError = "Password is invalid (6-24 characters).";
    public string passwordConfirmError = "Passwords do not match.";
    public string passwordSignInError = "Password is incorrect, try again.";
    public string usernameSignInError = "Incorrect username, try again.";
    public string usernameUnderMinimumLengthError = "Username is invalid (3-24 characters).";
    public string userNameAlreadyExists = "Username already exists.";

    /// <summary>
    /// These messages are chosen by the local validation and by the PlayFab error callbacks.
    /// </summary>
    public string invalidEmailError = "Invalid email address.";
    public string alreadyTakenEmailError = "Email is already taken.";
    public string wrongPasswordError = "Invalid Username or Password.";
    public string accountNotFoundError = "Account not found.";
    public string accountBannedError = "Account is banned.";

    /// <summary>
    /// Only these lower bounds are enforced before a request, so a 2-character username fails
    /// locally while longer inputs are left for PlayFab to judge.
    /// </summary>
    public int minUsernameLength = 3;
    public int minPasswordLength = 6;

    // Email address regex pattern
    const string pattern = @"^([0-9a-zA-Z]([\+\-_\.][0-9a-zA-Z]+)*)+@(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]*\.)+[a-zA-Z0-9]{2,17})$";

    void Start()
    {
        // Must come first so later PlayFabClientAPI calls target the configured title.
        PlayFabSettings.TitleId = titleId;

        // Auto login if you have logged in before and you checked the remember me option
        if (EncryptedPlayerPrefs.HasKey("AutoLogin") && EncryptedPlayerPrefs.GetInt("AutoLogin") == 1)
        {
            // Each key is checked separately, so a missing one leaves that field with whatever the
            // scene set.
            if(EncryptedPlayerPrefs.HasKey("Username"))
                loginUserNameInputTextField.text = EncryptedPlayerPrefs.GetString("Username");
            if(EncryptedPlayerPrefs.HasKey("Password"))
                loginPasswordInputTextField.text = EncryptedPlayerPrefs.GetString("Password");
           
           // Keeps the toggle on so the next successful login saves the credentials again.
           rememberMeToggle.isOn = true;
        }
    }

    void OnDisable()
    {
    }
    /// <summary>
    /// A null error loads the transition scene, and the login success path always passes null; a
    /// non-null error only prints its message and stays on this screen.
    /// </summary>
    private void OnStatsLoaded(PlayFabError error)
    {
        if (error == null)
        {
            SceneManager.LoadSceneAsync(transitionSceneName);
        }
        else
            print(error.ErrorMessage);
    }

    /// <summary>
    /// The field text is read once here, and the callbacks use these copies, so edits made while
    /// the request is pending don't change what gets saved.
    /// </summary>
    public void OnLoginTapped()
    {
        string username = loginUserNameInputTextField.text;
        string password = loginPasswordInputTextField.text;

        var request = new LoginWithPlayFabRequest { Username = username, Password = password, TitleId = titleId};
        
        PlayFabClientAPI.LoginWithPlayFab(request, (loginResult) =>
        {            
            print("Logged in");

            // Save Preferences
            EncryptedPlayerPrefs.SetInt("AutoLogin", Convert.ToInt32(rememberMeToggle.isOn));
            // With the toggle off, AutoLogin is stored as 0, so Start ignores any Username and
            // Password saved earlier.
            if (rememberMeToggle.isOn)
            {
                EncryptedPlayerPrefs.SetString("Username", username);
                EncryptedPlayerPrefs.SetString("Password", password);
            }
            
            OnStatsLoaded(null); // Go to next scene
        },
        (loginError) =>
        {
            // Checked in this order, so when both Username and Password appear in ErrorDetails the
            // username message wins.
            if (loginError.Error == PlayFabErrorCode.InvalidParams && loginError.ErrorDetails.ContainsKey("Username"))
            {
                loginErrorText.text = usernameSignInError; // Username bad
            }
            else if (loginError.Error == PlayFabErrorCode.InvalidParams && loginError.ErrorDetails.ContainsKey("Password"))
            {
                loginErrorText.text = passwordSignInError; // Password bad
            }
            else if (loginError.Error == PlayFabErrorCode.AccountNotFound)
            {
                loginErrorText.text = accountNotFoundError;
            }
            else if (loginError.Error == PlayFabErrorCode.AccountBanned)
            {
                loginErrorText.text = accountBannedError;
            }
            else if (loginError.Error == PlayFabErrorCode.InvalidUsernameOrPassword)
            {
                loginErrorText.text = wrongPasswordError; // Invalid username or Password
            }
             else
                loginErrorText.text = "Unknown Error.";
        });
    }

    /// <summary>
    /// The validation chain stops at the first failure; for example, a 2-character username shows
    /// the username message even if the email is also invalid.
    /// </summary>
    public void OnRegisterTapped()
    {

        if (registerUserNameInputTextField.text.Length < minUsernameLength)
        {
            registerErrorText.text = usernameUnderMinimumLengthError;
        }
        else if (!IsValidEmail())
        {
            registerErrorText.text = invalidEmailError;
        }
        else if (registerPasswordInputTextField.text.Length < minPasswordLength)
        {
            registerErrorText.text = passwordUnderMinimumLengthError;
        }
        else if (!IsValidPassword())
        {
            registerErrorText.text = passwordConfirmError;
        }
        else
        {
            // An empty error text is the only signal the following check uses to decide that every
            // validation passed.
            registerErrorText.text = string.Empty;
        }

        // Any message left over from a failed check blocks the request, which is why success
        // clears the text above.
        if (registerErrorText.text == string.Empty)
        {

            var request = new RegisterPlayFabUserRequest
            {
                Username = registerUserNameInputTextField.text,
                Email = registerEmailInputTextField.text,
                Password = registerPasswordInputTextField.text,
            };

            PlayFabClientAPI.RegisterPlayFabUser(request, (registerResult) =>
            {

                // Uses the username PlayFab returns, so the display name matches the registered
                // account name.
                var displayNameRequest = new UpdateUserTitleDisplayNameRequest
                {
                    DisplayName = registerResult.Username
                };

                PlayFabClientAPI.UpdateUserTitleDisplayName(displayNameRequest, (updateUserTitleDisplayNameResult) =>
                {
                    // The scene loads only after both requests succeed; if the display name update
                    // fails, the account stays registered and this screen shows PlayFab's message.
                    SceneManager.LoadSceneAsync(transitionSceneName, LoadSceneMode.Single);
                },
                (updateUserTitleDisplayNameError) =>
                {
                    registerErrorText.text = updateUserTitleDisplayNameError.ErrorMessage;
                });

            },
             (registerError) =>
             {

                 // && binds tighter than ||, so this is either InvalidParams with a Password
                 // detail or InvalidPassword; any password rejection shows the minimum length
                 // message.
                 if (registerError.Error == PlayFabErrorCode.InvalidParams && registerError.ErrorDetails.ContainsKey("Password") || registerError.Error == PlayFabErrorCode.InvalidPassword)
                 {
                     registerErrorText.text = passwordUnderMinimumLengthError;
                 }

                 else if (registerError.Error == PlayFabErrorCode.InvalidParams && registerError.ErrorDetails.ContainsKey("Username") || registerError.Error == PlayFabErrorCode.InvalidUsername)
                 {
                     // Likewise, any username rejection from PlayFab reuses the minimum length
                     // message.
                     registerErrorText.text = usernameUnderMinimumLengthError;
                 }


                 else if (registerError.Error == PlayFabErrorCode.EmailAddressNotAvailable)
                 {
                     registerErrorText.text = alreadyTakenEmailError;
                 }

                 else if (registerError.Error == PlayFabErrorCode.UsernameNotAvailable)
                 {
                     registerErrorText.text = userNameAlreadyExists;
                 }

                 else
                     registerErrorText.text = "Unknown Error.";

             });
        }
    }

    /// <summary>
    /// Keeps exactly one panel active by showing login and hiding registration.
    /// </summary>
    public void OnSignInTapped()
    {
        login.SetActive(true);
        registration.SetActive(false);
    }

    /// <summary>
    /// Skips PlayFab entirely and goes straight to the transition scene.
    /// </summary>
    public void OnSignInAsAGuestTapped()
    {
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(transitionSceneName);
    }

    public void OnSignUpTapped()
    {
        login.SetActive(false);
        registration.SetActive(true);
    }

    bool IsValidEmail()
    {
        return Regex.IsMatch(registerEmailInputTextField.text, pattern);
    }

    /// <summary>
    /// An exact, case-sensitive comparison of the password and its confirmation.
    /// </summary>
    bool IsValidPassword()
    {
        return registerPasswordInputTextField.text == registerConfirmPasswordInputTextField.text;
    }
}
