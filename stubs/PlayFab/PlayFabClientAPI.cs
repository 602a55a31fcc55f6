// Stand-in for PlayFab's PlayFabClientAPI, PlayFabSettings, PlayFabError and PlayFabErrorCode: plain sign-in and player data in this process, accounts kept in playfab.txt in the data folder; callbacks run at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab;

public static class PlayFabSettings {
    public static string TitleId;
}

public enum PlayFabErrorCode {
    InvalidParams = 1000,
    AccountNotFound = 1001,
    AccountBanned = 1002,
    InvalidUsernameOrPassword = 1003,
    EmailAddressNotAvailable = 1006,
    InvalidUsername = 1007,
    InvalidPassword = 1008,
    UsernameNotAvailable = 1009,
    NotAuthenticated = 1074
}

public class PlayFabError {
    public PlayFabErrorCode Error;
    public string ErrorMessage;
    // Field name -> messages; never null.
    public Dictionary<string, List<string>> ErrorDetails = new Dictionary<string, List<string>>();
}

public static class PlayFabClientAPI {
    class Account {
        public string Username, Email, PasswordHash, DisplayName = "";
        public Dictionary<string, string> Data = new Dictionary<string, string>();
    }

    static List<Account> accounts;
    static Account loggedIn;
    static List<Account> Accounts => accounts ??= Load();
    static string FilePath => Path.Combine(EngineStandIn.DataFolder, "playfab.txt");

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Init() => EngineStandIn.Resetting += () => {
        loggedIn = null;
        accounts = Load();
    };

    /// <summary>
    /// The title id, in the request or in PlayFabSettings, is never checked here, while the real
    /// SDK refuses calls made with no title id set.
    /// </summary>
    public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null) {
        Account account = Find(request.Username);
        PlayFabError error = Invalid(string.IsNullOrEmpty(request.Username) ? "Username" : null, string.IsNullOrEmpty(request.Password) ? "Password" : null)
            ?? (account == null ? Error(PlayFabErrorCode.AccountNotFound, "User not found")
            : account.PasswordHash != Hash(request.Password) ? Error(PlayFabErrorCode.InvalidUsernameOrPassword, "Invalid username or password") : null);
        if (Failed(error, errorCallback)) return;
        loggedIn = account;
        resultCallback?.Invoke(new LoginResult());
    }

    public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request, Action<RegisterPlayFabUserResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null) {
        string username = request.Username ?? "", password = request.Password ?? "";
        PlayFabError error = Invalid(username.Length is < 3 or > 20 ? "Username" : null,
                Regex.IsMatch(request.Email ?? "", @"^[^@\s]+@[^@\s]+\.[^@\s]+$") ? null : "Email", password.Length is < 6 or > 100 ? "Password" : null)
            ?? (Find(username) != null ? Error(PlayFabErrorCode.UsernameNotAvailable, "Username not available")
            : Accounts.Exists(a => Same(a.Email, request.Email)) ? Error(PlayFabErrorCode.EmailAddressNotAvailable, "Email address not available") : null);
        if (Failed(error, errorCallback)) return;
        loggedIn = new Account { Username = username, Email = request.Email, PasswordHash = Hash(password) };
        Accounts.Add(loggedIn);
        Save();
        resultCallback?.Invoke(new RegisterPlayFabUserResult { Username = username });
    }

    public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null) {
        if (Failed(NotLoggedIn(), errorCallback)) return;
        // Any name is stored, null as empty, while the real service rejects display names shorter
        // than 3 or longer than 25 characters.
        loggedIn.DisplayName = request.DisplayName ?? "";
        Save();
        resultCallback?.Invoke(new UpdateUserTitleDisplayNameResult());
    }

    public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null) {
        if (Failed(NotLoggedIn(), errorCallback)) return;
        resultCallback?.Invoke(new GetUserDataResult {
            Data = loggedIn.Data.Where(e => request.Keys == null || request.Keys.Contains(e.Key)).ToDictionary(e => e.Key, e => new UserDataRecord { Value = e.Value })
        });
    }

    // A null value removes the key.
    public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null) {
        if (Failed(NotLoggedIn(), errorCallback)) return;
        foreach (KeyValuePair<string, string> entry in request.Data ?? new Dictionary<string, string>()) {
            if (entry.Value == null) loggedIn.Data.Remove(entry.Key);
            else loggedIn.Data[entry.Key] = entry.Value;
        }
        Save();
        resultCallback?.Invoke(new UpdateUserDataResult());
    }

    // The catalogue is empty here, so every inventory is too.
    public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null) {
        if (Failed(NotLoggedIn(), errorCallback)) return;
        resultCallback?.Invoke(new GetUserInventoryResult { Inventory = new List<ItemInstance>() });
    }

    static Account Find(string username) => Accounts.Find(a => Same(a.Username, username));
    static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    static string Hash(string password) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password ?? "")));
    static PlayFabError Error(PlayFabErrorCode code, string message) => new PlayFabError { Error = code, ErrorMessage = message };
    static PlayFabError NotLoggedIn() => loggedIn == null ? Error(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method") : null;

    // InvalidParams naming each bad field (the non-null ones) in ErrorDetails, or null when there is none.
    static PlayFabError Invalid(params string[] fields) {
        PlayFabError error = Error(PlayFabErrorCode.InvalidParams, "Invalid input parameters");
        foreach (string field in fields.Where(f => f != null)) error.ErrorDetails[field] = new List<string> { field + " is not valid." };
        return error.ErrorDetails.Count > 0 ? error : null;
    }

    static bool Failed(PlayFabError error, Action<PlayFabError> errorCallback) {
        if (error != null) errorCallback?.Invoke(error);
        return error != null;
    }

    // File: one account a line: username, email, password hash, display name, then data keys and values; tab-separated, each base64.
    static List<Account> Load() => !File.Exists(FilePath) ? new List<Account>() : File.ReadAllLines(FilePath).Where(l => l.Length > 0).Select(line => {
        string[] f = line.Split('\t').Select(x => Encoding.UTF8.GetString(Convert.FromBase64String(x))).ToArray();
        Account account = new Account { Username = f[0], Email = f[1], PasswordHash = f[2], DisplayName = f[3] };
        for (int i = 4; i + 1 < f.Length; i += 2) account.Data[f[i]] = f[i + 1];
        return account;
    }).ToList();

    static void Save() {
        Directory.CreateDirectory(EngineStandIn.DataFolder);
        File.WriteAllLines(FilePath, Accounts.Select(a => string.Join("\t",
            new[] { a.Username, a.Email, a.PasswordHash, a.DisplayName }.Concat(a.Data.SelectMany(e => new[] { e.Key, e.Value }))
                .Select(x => Convert.ToBase64String(Encoding.UTF8.GetBytes(x ?? ""))))));
    }
}
