// Stand-in for the EncryptedPlayerPrefs script: each value is stored AES-encrypted in UnityEngine.PlayerPrefs under the same key; one that doesn't decrypt or parse reads as the default.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class EncryptedPlayerPrefs {
    static readonly byte[] secret = SHA256.HashData(Encoding.UTF8.GetBytes("EncryptedPlayerPrefs stand-in"));
    static readonly CultureInfo invariant = CultureInfo.InvariantCulture;

    public static bool HasKey(string key) => PlayerPrefs.HasKey(key);
    public static void DeleteKey(string key) => PlayerPrefs.DeleteKey(key);
    public static void SetInt(string key, int value) => SetString(key, value.ToString(invariant));
    public static int GetInt(string key, int defaultValue = 0) => int.TryParse(Decrypt(key), NumberStyles.Integer, invariant, out int value) ? value : defaultValue;
    public static void SetFloat(string key, float value) => SetString(key, value.ToString("R", invariant));
    public static float GetFloat(string key, float defaultValue = 0f) => float.TryParse(Decrypt(key), NumberStyles.Float, invariant, out float value) ? value : defaultValue;
    public static string GetString(string key, string defaultValue = "") => Decrypt(key) ?? defaultValue;

    // AES-GCM: base64(12-byte nonce, 16-byte tag, ciphertext); the tag rejects anything not written here.
    public static void SetString(string key, string value) {
        byte[] plain = Encoding.UTF8.GetBytes(value ?? ""), data = new byte[28 + plain.Length];
        RandomNumberGenerator.Fill(data.AsSpan(0, 12));
        using AesGcm aes = new AesGcm(secret, 16);
        aes.Encrypt(data.AsSpan(0, 12), plain, data.AsSpan(28), data.AsSpan(12, 16));
        PlayerPrefs.SetString(key, Convert.ToBase64String(data));
    }

    // The stored value decrypted, or null when missing or not readable.
    static string Decrypt(string key) {
        if (!PlayerPrefs.HasKey(key)) return null;
        try {
            byte[] data = Convert.FromBase64String(PlayerPrefs.GetString(key)), plain = new byte[data.Length - 28];
            using AesGcm aes = new AesGcm(secret, 16);
            aes.Decrypt(data.AsSpan(0, 12), data.AsSpan(28), data.AsSpan(12, 16), plain);
            return Encoding.UTF8.GetString(plain);
        } catch (Exception) {
            return null;
        }
    }
}
