/*
 * Sets the level's lighting and music from the chosen theme and publishes that theme to
 * GameManager, where ToolBarGUI later reads it.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class ThemeForLevel : MonoBehaviour
{
    public Theme currentTheme;

    private void Start()
    {
        GameManager.instance.currentTheme = currentTheme;
        // P1Day and P1Night each pick a random track from their own list; Buffer changes fog and
        // ambient light but leaves the music playing, and any other theme changes nothing.
        switch(currentTheme)
        {
            case Theme.P1Day:
                RenderSettings.fog = false;
                RenderSettings.ambientMode = AmbientMode.Skybox;
                // ChooseRandomMusic returns an index that is used in the same list it was given.
                AudioManager.instance.ChangeMusic(AudioManager.instance.firstPlanetMusicList_Day[AudioManager.instance.ChooseRandomMusic(AudioManager.instance.firstPlanetMusicList_Day)]);
                break;
            case Theme.P1Night:
                RenderSettings.fog = true;
                RenderSettings.fogColor = new Color32(39, 67, 94, 255);
                RenderSettings.fogDensity = 0.03f;
                RenderSettings.ambientMode = AmbientMode.Flat;
                RenderSettings.ambientLight = new Color(0.1f, 0.1f, 0.1f);
                AudioManager.instance.ChangeMusic(AudioManager.instance.firstPlanetMusicList_Night[AudioManager.instance.ChooseRandomMusic(AudioManager.instance.firstPlanetMusicList_Night)]);
                break;
            case Theme.Buffer:
                RenderSettings.ambientMode = AmbientMode.Skybox;
                RenderSettings.fog = true;
                RenderSettings.fogColor = new Color32(118, 190, 240, 255);
                RenderSettings.fogDensity = 0.03f;
                break;
        }
    }
}
