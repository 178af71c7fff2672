/*
 * Keeps the game's settings in static fields that other code reads, shows them on UI controls and
 * persists them through SaveLoad under string keys. Awake reads each saved toggle, quality level,
 * camera sensitivity and language back, pushing the values into the controls, QualitySettings and
 * RotateToMouse, then fills the resolution list; Start restores the mixer volumes. The public
 * handlers apply a new value at once and save it under the same key its loader reads. Changing
 * language also reloads localized text and raises ChangedLanguage.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Options : MonoBehaviour {
    // Toggles
    public delegate void ChangingLanguage ();
    /// <summary>
    /// Static, so subscribers hear changes made from any Options instance and stay subscribed after
    /// this menu is destroyed; it is null while nobody subscribes.
    /// </summary>
    public static event ChangingLanguage ChangedLanguage;
    /// <summary>
    /// The toggle flags keep these defaults unless a saved 0 or 1 replaces them in Awake.
    /// </summary>
    public static bool isTutorialsOn = true;
    public static bool isChromaticOn = true;
    public static bool isAntialiasingOn = true;
    public static bool isMotionblurOn = true;
    public static bool isVsyncOn;
    public static int qualitySetting = 2;
    /// <summary>
    /// Never loaded from saved data; ChangeFullscreen sets it and ChangeResolution passes it to
    /// Screen.SetResolution.
    /// </summary>
    public static bool fullscreen = true;
    public static string language = "en";
    [SerializeField] private Toggle tutorialsToggle;
    [SerializeField] private Toggle antialiasingToggle;
    [SerializeField] private Toggle chromaticToggle;
    [SerializeField] private Toggle motionblurToggle;
    [SerializeField] private Toggle vsyncToggle;
    [SerializeField] private Dropdown qualityDropdown;

    // Camera
    [SerializeField] private Slider cameraSensitivityXSlider;
    [SerializeField] private Slider cameraSensitivityYSlider;
    [SerializeField] private Slider cameraZoomSensitivitySlider;

    // Audio
    [SerializeField] private Slider masterSlider;
    [SerializeField] private Slider sfxSlider;
    [SerializeField] private Slider musicSlider;

    // Resolution
    [SerializeField] private Dropdown resolutionDropdown;
    [SerializeField] private Dropdown languageDropdown;

    // Misc
    [SerializeField] private UnityEngine.Audio.AudioMixer mixer;
    /// <summary>
    /// The toggle handlers switch the same effect on every profile in this array.
    /// </summary>
    [SerializeField] private UnityEngine.PostProcessing.PostProcessingProfile[] profiles;

    // General
    private Resolution[] resolutions;

    /// <summary>
    /// Each loader also writes its value onto its UI control, so the menu opens showing the stored
    /// settings.
    /// </summary>
    void Awake () {
        LoadTutorialToggle();
        LoadAntialiasingToggle();
        LoadVsyncToggle();
        LoadChromaticToggle();
        LoadMotionblurToggle();
        LoadQualitySetting();
        LoadSensitivities();
        LoadLanguage();
        SetResolution();
    }
    void Start () {
        LoadVolumes();

    }

    //resolutions: index and value
    void SetResolution () {
        // Kept in a field so ChangeResolution can map a dropdown index back to the same mode;
        // options are added in this array's order, one label such as 1920x1080 per entry.
        resolutions = Screen.resolutions;
        resolutionDropdown.ClearOptions();
        foreach (var r in resolutions) {
            resolutionDropdown.options.Add(new Dropdown.OptionData() { text = r.width.ToString() + "x" + r.height.ToString() });
        }
        // set value to highest resolution.
        resolutionDropdown.value = resolutions.Length;
        resolutionDropdown.RefreshShownValue();
    }

    // Toggles
    public void TutorialToggle (bool _isOn) {
        // Stored as 0 or 1 under tutorialsToggle, the two values LoadTutorialToggle switches on.
        isTutorialsOn = _isOn;

        if (_isOn == false) {
            SaveLoad.SaveInt("tutorialsToggle", 0);
        }
        else {
            SaveLoad.SaveInt("tutorialsToggle", 1);
        }
    }

    public void MotionblurToggle (bool _isOn) {
        isMotionblurOn = _isOn;

        if (_isOn == false) {
            SaveLoad.SaveInt("motionblurToggle", 0);
            foreach (var profile in profiles) {
                profile.motionBlur.enabled = false;
            }
        }
        else {
            SaveLoad.SaveInt("motionblurToggle", 1);
            foreach (var profile in profiles) {
                profile.motionBlur.enabled = true;
            }
        }
    }

    public void AntialiasingToggle (bool _isOn) {
        isAntialiasingOn = _isOn;

        if (_isOn == false) {
            SaveLoad.SaveInt("antialiasingToggle", 0);
            foreach (var profile in profiles) {
                profile.antialiasing.enabled = false;
            }
        }
        else {
            SaveLoad.SaveInt("antialiasingToggle", 1);
            foreach (var profile in profiles) {
                profile.antialiasing.enabled = true;
            }
        }
    }

    public void ChromaticToggle (bool _isOn) {
        isChromaticOn = _isOn;

        if (_isOn == false) {
            SaveLoad.SaveInt("chromaticToggle", 0);
            foreach (var profile in profiles) {
                profile.chromaticAberration.enabled = false;
            }
        }
        else {
            SaveLoad.SaveInt("chromaticToggle", 1);
            foreach (var profile in profiles) {
                profile.chromaticAberration.enabled = true;
            }
        }
    }

    public void VsyncToggle (bool _isOn) {
        isVsyncOn = _isOn;

        if (_isOn == false) {
            SaveLoad.SaveInt("vsyncToggle", 0);
            // 0 turns vertical sync off; 1 waits for every screen refresh before presenting a
            // frame.
            QualitySettings.vSyncCount = 0;
        }
        else {
            SaveLoad.SaveInt("vsyncToggle", 1);
            QualitySettings.vSyncCount = 1;
        }
    }

    /// <summary>
    /// Applies the level index from the dropdown and saves it for LoadQualitySetting to restore.
    /// </summary>
    public void QualitySetting (int _qualityIndex) {
        QualitySettings.SetQualityLevel(_qualityIndex);
        SaveLoad.SaveInt("qualitySetting", _qualityIndex);
    }

    private void LoadLanguage () {
        // Nothing saved keeps the static default, "en".
        language = PlayerPrefs.HasKey("language") ? SaveLoad.LoadString("language") : language;
    }

    /// <summary>
    /// Shows the three saved volumes on the sliders, then sets the mixer parameters masterVol,
    /// musicVol and sfxVol to the same values, the names the volume handlers also use.
    /// </summary>
    private void LoadVolumes () {
        // float loads
        float masterVolume = SaveLoad.LoadFloat("masterVolume");
        float musicVolume = SaveLoad.LoadFloat("musicVolume");
        float sfxVolume = SaveLoad.LoadFloat("sfxVolume");

        // slider values
        masterSlider.value = masterVolume;
        musicSlider.value = musicVolume;
        sfxSlider.value = sfxVolume;

        // loaded values
        mixer.SetFloat("masterVol", masterVolume);
        mixer.SetFloat("musicVol", musicVolume);
        mixer.SetFloat("sfxVol", sfxVolume);
    }

    private void LoadSensitivities () {
        // Loaded values are kept only when their key exists. For example, with no cameraRotY
        // saved, the Y slider and RotateToMouse.ySpeed both get 4.
        float xRot = SaveLoad.LoadFloat("cameraRotX");
        float yRot = SaveLoad.LoadFloat("cameraRotY");
        float zoom = SaveLoad.LoadFloat("cameraZoom");

        // if player don't has preference. save it as value.
        if (!PlayerPrefs.HasKey("cameraRotX")) {
            xRot = 3f;
        }
        if (!PlayerPrefs.HasKey("cameraRotY")) {
            yRot = 4f;
        }
        if (!PlayerPrefs.HasKey("cameraZoom")) {
            zoom = 3f;
        }

        // slider values
        cameraSensitivityXSlider.value = xRot;
        cameraSensitivityYSlider.value = yRot;
        cameraZoomSensitivitySlider.value = zoom;

        // loaded values
        RotateToMouse.xSpeed = xRot;
        RotateToMouse.ySpeed = yRot;
        RotateToMouse.zoomSpeed = zoom;

    }

    /// <summary>
    /// Applies the saved index to QualitySettings, the static field and the dropdown in one pass.
    /// </summary>
    private void LoadQualitySetting () {
        int quality = SaveLoad.LoadInt("qualitySetting");
        QualitySettings.SetQualityLevel(quality);
        qualitySetting = quality;
        qualityDropdown.value = quality;
    }

    // Toggles
    private void LoadTutorialToggle () {
        // -1 stands for a missing key, so the switch below matches neither case.
        int load = PlayerPrefs.HasKey("tutorialsToggle") ? SaveLoad.LoadInt("tutorialsToggle") : -1;
        // Nothing saved, or a value other than 0 or 1, leaves the static default, here true.
        switch (load) {
            case 0:
                isTutorialsOn = false;
                break;
            case 1:
                isTutorialsOn = true;
                break;
        }
        tutorialsToggle.isOn = isTutorialsOn;
    }

    private void LoadChromaticToggle () {
        // Follows LoadTutorialToggle: -1 for no key, only 0 or 1 change the flag, then the toggle
        // shows the result.
        int load = PlayerPrefs.HasKey("chromaticToggle") ? SaveLoad.LoadInt("chromaticToggle") : -1;
        switch (load) {
            case 0:
                isChromaticOn = false;
                break;
            case 1:
                isChromaticOn = true;
                break;
        }
        chromaticToggle.isOn = isChromaticOn;
    }

    private void LoadAntialiasingToggle () {
        int load = PlayerPrefs.HasKey("antialiasingToggle") ? SaveLoad.LoadInt("antialiasingToggle") : -1;
        switch (load) {
            case 0:
                isAntialiasingOn = false;
                break;
            case 1:
                isAntialiasingOn = true;
                break;
        }
        antialiasingToggle.isOn = isAntialiasingOn;
    }

    private void LoadMotionblurToggle () {
        int load = PlayerPrefs.HasKey("motionblurToggle") ? SaveLoad.LoadInt("motionblurToggle") : -1;
        switch (load) {
            case 0:
                isMotionblurOn = false;
                break;
            case 1:
                isMotionblurOn = true;
                break;
        }
        motionblurToggle.isOn = isMotionblurOn;
    }

    private void LoadVsyncToggle () {
        // Unlike the other toggle loaders, this one also applies the value to QualitySettings.
        int load = PlayerPrefs.HasKey("vsyncToggle") ? SaveLoad.LoadInt("vsyncToggle") : -1;
        // Nothing saved, or any value but 0 or 1, leaves the static default, false, and leaves
        // vSyncCount as it was.
        switch (load) {
            case 0:
                isVsyncOn = false;
                QualitySettings.vSyncCount = 0;
                break;
            case 1:
                isVsyncOn = true;
                QualitySettings.vSyncCount = 1;
                break;
        }
        vsyncToggle.isOn = isVsyncOn;
    }

    /// <summary>
    /// Each sensitivity handler takes effect on RotateToMouse at once and saves under the key
    /// LoadSensitivities reads.
    /// </summary>
    public void ChangeSensitivityX (float value) {
        RotateToMouse.xSpeed = value;
        SaveLoad.SaveFloat("cameraRotX", value);
    }

    public void ChangeSensitivityY (float value) {
        RotateToMouse.ySpeed = value;
        SaveLoad.SaveFloat("cameraRotY", value);
    }

    public void ChangeSensitivityZoom (float value) {
        RotateToMouse.zoomSpeed = value;
        SaveLoad.SaveFloat("cameraZoom", value);
    }

    public void ChangeLanguage (int index) {
        // The option's display text itself is the language code that is saved and put into the
        // file name, so option labels must match the file suffixes.
        var newLanguage = languageDropdown.options[index].text;
        SaveLoad.SaveString("language", newLanguage);
        language = newLanguage;
        // Builds the file name from the value just saved; for example, an option labelled de loads
        // localizedText_de.json.
        LocalizationManager.instance.LoadLocalizedText("localizedText_" + SaveLoad.LoadString("language") + ".json");
        // Checked because an event with no subscribers is null and invoking it would throw.
        if (ChangedLanguage != null) {
            ChangedLanguage();
        }

        Debug.Log("Changed language to: " + newLanguage);
    }

    /// <summary>
    /// Each volume handler sets its mixer parameter and saves under the key LoadVolumes reads.
    /// </summary>
    public void ChangeMasterVolume (float volume) {
        mixer.SetFloat("masterVol", volume);
        SaveLoad.SaveFloat("masterVolume", volume);
    }

    public void ChangeSFXVolume (float volume) {
        mixer.SetFloat("sfxVol", volume);
        SaveLoad.SaveFloat("sfxVolume", volume);
    }

    public void ChangeMusicVolume (float volume) {
        mixer.SetFloat("musicVol", volume);
        SaveLoad.SaveFloat("musicVolume", volume);
    }

    public void ChangeResolution (int index) {
        // index comes from the dropdown, whose options follow resolutions in order, so both refer
        // to the same mode.
        int width = resolutions[index].width;
        int height = resolutions[index].height;
        // Passes the current fullscreen flag, so a windowed choice made in ChangeFullscreen
        // survives a resolution change.
        Screen.SetResolution(width, height, fullscreen);
        Debug.Log("Chnaged resolution to: " + Screen.currentResolution);
    }

    /// <summary>
    /// 0 means windowed and 1 fullscreen; any other index leaves the flag as it was and reapplies
    /// it.
    /// </summary>
    public void ChangeFullscreen (int index) {
        switch (index) {
            case 0:
                fullscreen = false;
                break;
            case 1:
                fullscreen = true;
                break;
        }
        Screen.fullScreen = fullscreen;
    }

    /// <summary>
    /// Destroys only this menu object; the static settings keep their values.
    /// </summary>
    public void Back () {
        Destroy(gameObject);
    }

}
