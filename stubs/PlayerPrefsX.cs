// Small replacement for the PlayerPrefsX script: arrays kept through PlayerPrefs as comma-separated text.
using UnityEngine;

public static class PlayerPrefsX
{
    public static void SetIntArray(string key, int[] intArray) { PlayerPrefs.SetString(key, string.Join(",", intArray)); }
}
