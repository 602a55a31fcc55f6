/*
 * Drives the login canvas's registration and sign-in panels with host commands and reads the error
 * texts GameLogin shows. Register and LogIn fill the fields and press the button, and return null
 * once the canvas is gone, which means the main menu loaded. Accounts and remembered credentials
 * persist across Restart because it keeps the same data folder.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LoginTests : GameTest
{
    const string Registration = "LoginCanvas/Registration/";
    const string Login = "LoginCanvas/Login/";

    string Register(string user, string email, string password, string confirm)
    {
        Run("text " + Registration + "UserNameField " + user, "text " + Registration + "EmailField " + email,
            "text " + Registration + "PasswordField " + password, "text " + Registration + "ConfirmPasswordField " + confirm,
            "click " + Registration + "RegisterButton");
        // Null once a successful registration has left the login scene, otherwise the registration
        // error on screen.
        return GameObject.Find("LoginCanvas") == null ? null : Find<GameLogin>("LoginCanvas").registerErrorText.text;
    }

    string LogIn(string user, string password, bool remember)
    {
        Run("text " + Login + "UserNameField " + user, "text " + Login + "PasswordField " + password,
            "toggle " + Login + "RememberMeToggle " + (remember ? "on" : "off"), "click " + Login + "LoginButton");
        return GameObject.Find("LoginCanvas") == null ? null : Find<GameLogin>("LoginCanvas").loginErrorText.text;
    }

    [Fact]
    public void RegisteringLoadsTheMainMenu()
    {
        Run("click " + Login + "SignUpButton");
        Assert.Null(Register("bob", "bob@example.com", "secret1", "secret1"));
        Assert.NotNull(GameObject.Find("MainMenu"));
    }

    [Fact]
    public void RegistrationChecksItsFieldsInOrderAndShowsTheServiceErrors()
    {
        Run("click " + Login + "SignUpButton");
        GameLogin login = Find<GameLogin>("LoginCanvas");
        // Each call fixes the field that failed before, so the next check is reached: username
        // length, then email, password length and confirmation. A 25-character name gets the same
        // username-length error as a 2-character one.
        Assert.Equal(login.usernameUnderMinimumLengthError, Register("bo", "bad", "123", "456"));
        Assert.Equal(login.invalidEmailError, Register("bob", "bad", "123", "456"));
        Assert.Equal(login.passwordUnderMinimumLengthError, Register("bob", "bob@example.com", "123", "456"));
        Assert.Equal(login.passwordConfirmError, Register("bob", "bob@example.com", "secret1", "secret2"));
        Assert.Equal(login.usernameUnderMinimumLengthError, Register("a_name_longer_than_twenty", "bob@example.com", "secret1", "secret1"));

        // This account is created, and after Restart a second registration with the same name or
        // the same email is refused.
        Register("bob", "bob@example.com", "secret1", "secret1");
        Restart();
        Run("click " + Login + "SignUpButton");
        login = Find<GameLogin>("LoginCanvas");
        Assert.Equal(login.userNameAlreadyExists, Register("bob", "other@example.com", "secret1", "secret1"));
        Assert.Equal(login.alreadyTakenEmailError, Register("ann", "bob@example.com", "secret1", "secret1"));
    }

    [Fact]
    public void LoggingInWithRememberMeSavesTheCredentials()
    {
        Run("click " + Login + "SignUpButton");
        Register("bob", "bob@example.com", "secret1", "secret1");
        Restart();
        // Remember me stores AutoLogin 1 together with the username and password in the prefs.
        Assert.Null(LogIn("bob", "secret1", true));
        Assert.NotNull(GameObject.Find("MainMenu"));
        Assert.Equal(1, EncryptedPlayerPrefs.GetInt("AutoLogin"));
        Assert.Equal("bob", EncryptedPlayerPrefs.GetString("Username"));
        Assert.Equal("secret1", EncryptedPlayerPrefs.GetString("Password"));
    }

    [Fact]
    public void LogInShowsAnErrorForEachRefusal()
    {
        Run("click " + Login + "SignUpButton");
        Register("bob", "bob@example.com", "secret1", "secret1");
        Restart();
        GameLogin login = Find<GameLogin>("LoginCanvas");
        // An empty name and an empty password each get their own error; an unknown user and a
        // wrong password get the account and password errors.
        Assert.Equal(login.usernameSignInError, LogIn("", "secret1", false));
        Assert.Equal(login.passwordSignInError, LogIn("bob", "", false));
        Assert.Equal(login.accountNotFoundError, LogIn("ann", "secret1", false));
        Assert.Equal(login.wrongPasswordError, LogIn("bob", "secret2", false));
    }

    [Fact]
    public void TheNextStartFillsInTheRememberedLogIn()
    {
        Run("click " + Login + "SignUpButton");
        Register("bob", "bob@example.com", "secret1", "secret1");
        Restart();
        // A remembered login fills both fields and ticks the toggle on the next run; unticking it
        // only sets the toggle off.
        LogIn("bob", "secret1", true);
        Restart();
        GameLogin login = Find<GameLogin>("LoginCanvas");
        Assert.Equal("bob", login.loginUserNameInputTextField.text);
        Assert.Equal("secret1", login.loginPasswordInputTextField.text);
        Assert.True(login.rememberMeToggle.isOn);
        Run("toggle " + Login + "RememberMeToggle off");
        Assert.False(login.rememberMeToggle.isOn);
    }

    [Fact]
    public void SignInAndSignUpSwitchPanelsAndGuestPlays()
    {
        // The two buttons show one panel and hide the other, and guest loads the main menu without
        // an account.
        GameLogin login = Find<GameLogin>("LoginCanvas");
        Run("click " + Login + "SignUpButton");
        Assert.True(login.registration.activeSelf);
        Assert.False(login.login.activeSelf);
        Run("click " + Registration + "SignInButton");
        Assert.True(login.login.activeSelf);
        Assert.False(login.registration.activeSelf);
        Run("click " + Login + "GuestButton");
        Assert.NotNull(GameObject.Find("MainMenu"));
    }
}
