using System.Globalization;
using UnityEngine;

/// <summary>Drives the example's level as the start does: its scenes, prefabs and commands.</summary>
static class Play
{
    public static void Level()
    {
        Host.Reset();
        global::Level.Register();
        Host.LoadFirstScene(2);
        Input.mousePosition = Camera.main.WorldToScreenPoint(global::Level.BeaconSpot);
        Host.Run(0.1f);
    }

    /// <summary>Runs the start's commands, e.g. "select SmallBomb", "key B", "wait 2".</summary>
    public static void Do(params string[] commands)
    {
        foreach (string c in commands) Program.Run(c);
    }

    /// <summary>"click X Y Z" (or another word) at a world point.</summary>
    public static string At(Vector3 p, string word = "click") =>
        string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", word, p.x, p.y, p.z);

    /// <summary>Places the beacon at its spot, as every level starts.</summary>
    public static void Beacon() => Do(At(global::Level.BeaconSpot));

    /// <summary>The level, the tools of these save keys unlocked as a saved game unlocks them, the beacon placed.</summary>
    public static void Unlocked(params string[] keys)
    {
        Level();
        foreach (string k in keys) PlayerPrefs.SetInt(k, 1);
        ToolManager.instance.InitTools();
        Beacon();
    }
}
