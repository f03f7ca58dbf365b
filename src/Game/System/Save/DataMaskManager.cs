/*
 * Stores ints and strings in PlayerPrefs with both the name and the value XORed against a
 * repeating text key and Base64-encoded; ints are saved as their decimal text. Mask and Unmask are
 * a separate XOR with a fixed int and never touch storage.
 */
using System;
using System.Text;
using UnityEngine;

public static class DataMaskManager
{
    private const int MASK = 0x5A3C96E1;
    private static readonly byte[] KEY = Encoding.UTF8.GetBytes("GalakZ-Aliens");

    public static int Mask(int value)
    {
        return value ^ MASK;
    }

    /// <summary>
    /// XOR undoes itself, so Unmask(Mask(x)) gives back x; the two are the same operation.
    /// </summary>
    public static int Unmask(int value)
    {
        return value ^ MASK;
    }

    public static void SetEncryptedInt(string key, int value)
    {
        SetEncryptedString(key, value.ToString());
    }

    public static int GetDecryptedInt(string key, int defaultValue)
    {
        int value;
        // A missing entry, or stored text that is not an int, gives defaultValue.
        return int.TryParse(GetDecryptedString(key, null), out value) ? value : defaultValue;
    }

    public static void SetEncryptedString(string key, string value)
    {
        PlayerPrefs.SetString(Encrypt(key), Encrypt(value));
    }

    public static string GetDecryptedString(string key, string defaultValue)
    {
        string stored = Encrypt(key);
        return PlayerPrefs.HasKey(stored) ? Decrypt(PlayerPrefs.GetString(stored)) : defaultValue;
    }

    private static string Encrypt(string text)
    {
        return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(text)));
    }

    private static string Decrypt(string text)
    {
        return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(text)));
    }

    /// <summary>
    /// Changes data in place; byte i is XORed with key byte i mod key length.
    /// </summary>
    private static byte[] Xor(byte[] data)
    {
        for (int i = 0; i < data.Length; i++)
            data[i] ^= KEY[i % KEY.Length];
        return data;
    }
}
