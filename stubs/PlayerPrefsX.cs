// Stand-in for PlayerPrefsX (community script): int arrays kept in PlayerPrefs as comma-separated strings.
using System;
using System.Globalization;
using UnityEngine;

public static class PlayerPrefsX {
    public static void SetIntArray(string key, int[] intArray) {
        PlayerPrefs.SetString(key, string.Join(",", Array.ConvertAll(intArray, i => i.ToString(CultureInfo.InvariantCulture))));
    }

    // A missing key or empty string gives an empty array.
    public static int[] GetIntArray(string key) {
        string s = PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : "";
        return s == "" ? new int[0] : Array.ConvertAll(s.Split(','), v => int.Parse(v, CultureInfo.InvariantCulture));
    }
}
