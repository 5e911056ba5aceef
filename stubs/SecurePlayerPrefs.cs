// Working replacement for the SecurePlayerPrefs script: strings kept in PlayerPrefs under a hashed key,
// AES-encrypted with a key derived from the application identifier, read back decrypted.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class SecurePlayerPrefs
{
    static byte[] key;

    public static void Init() => key = SHA256.HashData(Encoding.UTF8.GetBytes("SecurePlayerPrefs:" + Application.identifier));

    static string Hashed(string name) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(name)));

    public static void SetString(string name, string value)
    {
        if (key == null) Init();
        using Aes aes = Aes.Create();
        aes.Key = key;
        byte[] data = aes.EncryptCbc(Encoding.UTF8.GetBytes(value), aes.IV);
        PlayerPrefs.SetString(Hashed(name), Convert.ToBase64String(aes.IV) + ":" + Convert.ToBase64String(data));
    }

    public static string GetString(string name, string defaultValue)
    {
        string stored = PlayerPrefs.GetString(Hashed(name), string.Empty);
        if (stored == string.Empty) return defaultValue;
        if (key == null) Init();
        string[] parts = stored.Split(':');
        using Aes aes = Aes.Create();
        aes.Key = key;
        return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(parts[1]), Convert.FromBase64String(parts[0])));
    }
}
