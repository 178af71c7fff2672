/*
 * When Steam is initialised, it logs the player's persona name, clears and then sets a test
 * achievement and stores the stats, and it registers a callback that logs when the overlay opens
 * or closes.
 */
using UnityEngine;
using Steamworks;

public class SteamScript : MonoBehaviour
{
    /// <summary>
    /// Kept in a field so the callback registration stays referenced while the component lives.
    /// </summary>
    protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;

    private void Start()
    {
        if (SteamManager.Initialized)
        {
            string name = SteamFriends.GetPersonaName();
            Debug.Log(name);
            SteamUserStats.ClearAchievement("ACHIEVEMENT_TEST");
            SteamUserStats.SetAchievement("ACHIEVEMENT_TEST");
            SteamUserStats.StoreStats();
        }
        
    }

    private void OnEnable()
    {
        if (SteamManager.Initialized)
        {
            m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
        }
    }

    private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
    {
        // A non-zero m_bActive means the overlay opened.
        if (pCallback.m_bActive != 0)
        {
            Debug.Log("Steam overlay has been activated");
        }
        else
        {
            Debug.Log("Steam overlay has been closed");
        }
    }
}
