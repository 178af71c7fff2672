/*
 * Thin static wrappers over PlayerPrefs for ints, strings and floats. Loading a key that was never
 * saved returns 0, an empty string or 0f; ToolManager reads that 0 as locked.
 */
using UnityEngine;

public static class SaveLoad {

    public static void SaveInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static int LoadInt(string key)
    {
        return PlayerPrefs.GetInt(key);
    }

    public static void SaveString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static string LoadString(string key)
    {
        return PlayerPrefs.GetString(key);
    }


    public static void SaveFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
    }

    public static float LoadFloat(string key)
    {
        return PlayerPrefs.GetFloat(key);
    }
}
