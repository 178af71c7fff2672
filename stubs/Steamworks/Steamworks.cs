// Stand-in for the Steam client and its Steamworks.NET wrapper (Steamworks, SteamManager): no Steam, a local persona and achievement table. Not the real library.
using System.Collections.Generic;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    // Host side: the persona signed in to the Steam client; null when Steam is not running.
    public static string PersonaName;
    static SteamManager() => Host.OnReset += () => PersonaName = null;
    public static bool Initialized => !string.IsNullOrEmpty(PersonaName);
}

namespace Steamworks
{
    public static class SteamFriends
    {
        public static string GetPersonaName() => SteamManager.PersonaName ?? "";
    }

    public static class SteamUserStats
    {
        // Host side: the achievements set on this machine, and those sent to the server by StoreStats.
        public static Dictionary<string, bool> Achievements = new Dictionary<string, bool>();
        public static Dictionary<string, bool> Stored = new Dictionary<string, bool>();
        static SteamUserStats() => Host.OnReset += () => { Achievements.Clear(); Stored.Clear(); };

        public static bool SetAchievement(string name) => Mark(name, true);
        public static bool ClearAchievement(string name) => Mark(name, false);
        static bool Mark(string name, bool achieved)
        {
            if (!SteamManager.Initialized) return false;
            Achievements[name] = achieved;
            return true;
        }

        public static bool StoreStats()
        {
            if (!SteamManager.Initialized) return false;
            Stored = new Dictionary<string, bool>(Achievements);
            return true;
        }
    }

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    public class Callback<T>
    {
        public delegate void DispatchDelegate(T param);
        static List<Callback<T>> registered = new List<Callback<T>>();
        DispatchDelegate handler;
        static Callback() => Host.OnReset += registered.Clear;

        public static Callback<T> Create(DispatchDelegate func)
        {
            var c = new Callback<T> { handler = func };
            registered.Add(c);
            return c;
        }

        // Host side: the Steam client posts this callback to every registered handler.
        public static void Raise(T param)
        {
            foreach (Callback<T> c in registered.ToArray()) c.handler(param);
        }
    }
}
