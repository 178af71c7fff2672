using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Xunit;

public class OptionsTutorialsAndSmallScriptsTests
{
    Options options;
    Toggle[] toggles;
    Slider[] sliders;
    Dropdown quality, resolution, language;
    AudioMixer mixer = new AudioMixer();
    PostProcessingProfile[] profiles = { ScriptableObject.CreateInstance<PostProcessingProfile>(), ScriptableObject.CreateInstance<PostProcessingProfile>() };

    static C Control<C>(object owner, string field) where C : Component
    {
        C c = new GameObject(field).AddComponent<C>();
        Host.Set(owner, field, c);
        return c;
    }

    // The options panel as its prefab holds it: each control wired to its handler, and the language manager.
    void OpenOptions(params (string key, object value)[] saved)
    {
        Host.Reset();
        Options.isTutorialsOn = Options.isChromaticOn = Options.isAntialiasingOn = Options.isMotionblurOn = Options.fullscreen = true;
        Options.isVsyncOn = false;
        foreach (var (key, value) in saved)
            if (value is int i) PlayerPrefs.SetInt(key, i); else PlayerPrefs.SetFloat(key, (float)value);
        Host.Build(() =>
        {
            new GameObject("LocalizationManager").AddComponent<LocalizationManager>();
            Options o = options = new GameObject("Options").AddComponent<Options>();
            string[] names = { "tutorialsToggle", "antialiasingToggle", "chromaticToggle", "motionblurToggle", "vsyncToggle" };
            UnityAction<bool>[] toggled = { o.TutorialToggle, o.AntialiasingToggle, o.ChromaticToggle, o.MotionblurToggle, o.VsyncToggle };
            toggles = names.Select((n, i) => { Toggle t = Control<Toggle>(o, n); t.onValueChanged.AddListener(toggled[i]); return t; }).ToArray();
            names = new[] { "cameraSensitivityXSlider", "cameraSensitivityYSlider", "cameraZoomSensitivitySlider", "masterSlider", "sfxSlider", "musicSlider" };
            UnityAction<float>[] moved = { o.ChangeSensitivityX, o.ChangeSensitivityY, o.ChangeSensitivityZoom, o.ChangeMasterVolume, o.ChangeSFXVolume, o.ChangeMusicVolume };
            sliders = names.Select((n, i) =>
            {
                Slider s = Control<Slider>(o, n);
                if (i < 3) s.maxValue = 10; else s.minValue = -80;
                s.onValueChanged.AddListener(moved[i]);
                return s;
            }).ToArray();
            quality = Control<Dropdown>(o, "qualityDropdown");
            quality.options = QualitySettings.names.Select(n => new Dropdown.OptionData { text = n }).ToList();
            quality.onValueChanged.AddListener(o.QualitySetting);
            resolution = Control<Dropdown>(o, "resolutionDropdown");
            resolution.onValueChanged.AddListener(o.ChangeResolution);
            language = Control<Dropdown>(o, "languageDropdown");
            language.options = new List<Dropdown.OptionData> { new Dropdown.OptionData { text = "xx" }, new Dropdown.OptionData { text = "en" } };
            language.onValueChanged.AddListener(o.ChangeLanguage);
            Host.Set(o, "mixer", mixer);
            Host.Set(o, "profiles", profiles);
        });
        Host.Frame();
    }

    static float Mixed(AudioMixer m, string name) => m.GetFloat(name, out float v) ? v : float.NaN;

    [Fact]
    public void OptionsOpenShowingTheSavedValuesAndApplyThem()
    {
        OpenOptions(("tutorialsToggle", 0), ("antialiasingToggle", 1), ("chromaticToggle", 0), ("vsyncToggle", 0),
            ("qualitySetting", 3), ("cameraRotX", 0f), ("masterVolume", -20f), ("musicVolume", -5f));
        Assert.Equal(new[] { false, true, false, true, false }, toggles.Select(t => t.isOn));
        Assert.Equal(new[] { false, true, false, true, false }, new[] { Options.isTutorialsOn, Options.isAntialiasingOn, Options.isChromaticOn, Options.isMotionblurOn, Options.isVsyncOn });
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Equal(3, quality.value);
        Assert.Equal(3, QualitySettings.GetQualityLevel());
        Assert.Equal(new[] { 0f, 4, 3, -20, 0, -5 }, sliders.Select(s => s.value));
        Assert.Equal(new[] { 0f, 4, 3 }, new[] { RotateToMouse.xSpeed, RotateToMouse.ySpeed, RotateToMouse.zoomSpeed });
        Assert.Equal(new[] { -20f, 0, -5 }, new[] { "masterVol", "sfxVol", "musicVol" }.Select(n => Mixed(mixer, n)));
        Assert.Equal(new[] { "1280x720", "1600x900", "1920x1080" }, resolution.options.Select(o => o.text));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void EachOptionsHandlerSavesAndAppliesItsValue()
    {
        OpenOptions();
        foreach (Toggle t in toggles) t.isOn = false;
        Assert.Equal(new[] { 0, 0, 0, 0, 0 }, new[] { "tutorialsToggle", "antialiasingToggle", "chromaticToggle", "motionblurToggle", "vsyncToggle" }.Select(k => PlayerPrefs.GetInt(k, -1)));
        Assert.All(profiles, p => Assert.False(p.motionBlur.enabled || p.antialiasing.enabled || p.chromaticAberration.enabled));
        foreach (Toggle t in toggles) t.isOn = true;
        Assert.All(profiles, p => Assert.True(p.motionBlur.enabled && p.antialiasing.enabled && p.chromaticAberration.enabled));
        Assert.Equal(1, QualitySettings.vSyncCount);
        Assert.True(Options.isTutorialsOn && PlayerPrefs.GetInt("tutorialsToggle") == 1);

        quality.value = 1;
        Assert.Equal((1, 1), (QualitySettings.GetQualityLevel(), PlayerPrefs.GetInt("qualitySetting")));
        float[] values = { 7, 0, 2, -30, -40, -50 };
        for (int i = 0; i < 6; i++) sliders[i].value = values[i];
        Assert.Equal(new[] { 7f, 0, 2 }, new[] { RotateToMouse.xSpeed, RotateToMouse.ySpeed, RotateToMouse.zoomSpeed });
        Assert.Equal(new[] { -30f, -40, -50 }, new[] { "masterVol", "sfxVol", "musicVol" }.Select(n => Mixed(mixer, n)));
        Assert.Equal(values, new[] { "cameraRotX", "cameraRotY", "cameraZoom", "masterVolume", "sfxVolume", "musicVolume" }.Select(k => PlayerPrefs.GetFloat(k, -1)));

        options.ChangeFullscreen(0);
        options.ChangeFullscreen(7);
        Assert.False(Screen.fullScreen);
        resolution.value = 0;
        Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
        options.ChangeFullscreen(1);
        Assert.True(Screen.fullScreen);

        var heard = new List<string>();
        Options.ChangingLanguage onChange = () => heard.Add(LocalizationManager.instance.localizedText.GetValueOrDefault("language", "-"));
        Options.ChangedLanguage += onChange;
        try
        {
            language.value = 1;
            Assert.Equal("en", PlayerPrefs.GetString("language"));
            language.value = 0;
            Assert.Equal("xx", Options.language);
        }
        finally { Options.ChangedLanguage -= onChange; }
        Assert.Equal(new[] { "English", "-" }, heard);

        options.Back();
        Host.Frame();
        Assert.True(options == null);
        Assert.Empty(Host.Exceptions);
    }

    static GameObject Go(string name, Vector3 at, bool active = true, params System.Type[] types)
    {
        GameObject g = new GameObject(name, types);
        g.transform.position = at;
        g.SetActive(active);
        return g;
    }

    static GameObject Zone(string name, Vector3 at, float size)
    {
        GameObject g = Go(name, at);
        BoxCollider b = g.AddComponent<BoxCollider>();
        b.size = new Vector3(size, 2, size);
        b.center = Vector3.up;
        b.isTrigger = true;
        g.layer = 2; // Ignore Raycast, as the scene's trigger zones are
        return g;
    }

    static void Hold(System.Action<bool> input, float seconds)
    {
        input(true);
        Host.Run(seconds);
        input(false);
        Host.Frame();
    }

    static List<AudioClip> Sounds() => AudioManager.instance.sfxSource.Played;

    [Fact]
    public void TheLevelTutorialRunsMoveThenRotateThenZoomToTheWin()
    {
        Play.Level();
        LevelTutorial lt = null;
        AudioClip touched = new AudioClip("Touched", 1), success = new AudioClip("Success", 1);
        Host.Build(() =>
        {
            lt = Zone("Move tutorial", Vector3.zero, 1).AddComponent<LevelTutorial>();
            lt.moveTargets = new[] { Go("Target 1", Level.BaroStart + new Vector3(0, 0, 3)), Go("Target 2", Level.BaroStart + new Vector3(3, 0, 3)) };
            lt.touchedSFX = touched;
            lt.successSFX = success;
            lt.movePanel = Go("Move panel", Vector3.zero);
            lt.rotatePanel = Go("Rotate panel", Vector3.zero, false);
            lt.zoomPanel = Go("Zoom panel", Vector3.zero, false);
        });
        Host.Frame();
        Assert.Equal(new[] { true, false }, lt.moveTargets.Select(t => t.activeSelf));
        Hold(on => Input.SetAxis("Vertical", on ? 1 : 0), 1);
        Assert.Equal(new[] { false, true }, lt.moveTargets.Select(t => t.activeSelf));
        Assert.Equal(Level.BaroStart.x + 3, lt.transform.position.x);
        Hold(on => Input.SetAxis("Horizontal", on ? 1 : 0), 1);
        Assert.Equal(new[] { false, false }, lt.moveTargets.Select(t => t.activeSelf));
        Assert.False(lt.movePanel.activeSelf);
        Host.Run(1);
        Assert.True(lt.rotatePanel.activeSelf);
        Hold(on => Input.SetMouseButton(1, on), 1);
        Hold(on => Input.SetMouseButton(1, on), 0.3f);
        Assert.True(lt.rotatePanel.activeSelf);
        Hold(on => Input.SetMouseButton(1, on), 0.3f);
        Assert.False(lt.rotatePanel.activeSelf);
        Host.Run(1);
        Assert.True(lt.zoomPanel.activeSelf);
        Hold(on => Input.SetAxis("Zoom", on ? 1 : 0), 0.2f);
        Host.Run(1);
        Assert.False(lt.zoomPanel.activeSelf);
        Assert.False(PointSystem.instance.won);
        Host.Run(1.1f);
        Assert.True(PointSystem.instance.won);
        Assert.Equal("played", PlayerPrefs.GetString("PlayedTutorial"));
        Assert.Equal(new[] { touched, touched, success, success, success }, Sounds().Where(c => c == touched || c == success));
        Assert.Empty(Host.Exceptions);
    }

    static GameObject Structure(string name, Vector3 at, out TriggerDetectionLevel1 zone)
    {
        GameObject cube = Go(name, at + new Vector3(0, 0.5f, 0), true, typeof(BoxCollider), typeof(Rigidbody));
        zone = Zone(name + " zone", at + new Vector3(4.5f, 0, 0), 4).AddComponent<TriggerDetectionLevel1>();
        return cube;
    }

    [Fact]
    public void TheSmallBombTutorialStepsOneASecondToTheWin()
    {
        Play.Level();
        SmallbombTutorialLevel sb = null;
        Vector3 front = new Vector3(-4, 0, -8), right = new Vector3(4, 0, -8), side = new Vector3(-1.5f, 0, 0);
        Host.Build(() =>
        {
            Go("Next level button", Vector3.zero).transform.SetParent(Go("NewTool Level Manager", Vector3.zero).transform);
            sb = Go("Tutorial Canvas", Vector3.zero, true, typeof(CanvasGroup)).AddComponent<SmallbombTutorialLevel>();
            sb.stepTutorial = new[] { "Select", "Blow front", "Undo", "Blow right" };
            sb.textToChange = Go("Step", Vector3.zero, true, typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>();
            sb.successSFX = new AudioClip("Success", 1);
            Structure("Front cube", front, out sb.triggerScript1);
            Structure("Right cube", right, out sb.triggerScript2);
            sb.radiusToBlow = Go("Radius front", front, false);
            sb.radiustoBlow2 = Go("Radius right", right, false);
            sb.undoArrow = Go("Undo arrow", Vector3.zero, false);
            // The undo button the arrow points at.
            Go("Tutorial Undo", Vector3.zero, true, typeof(Button)).GetComponent<Button>().onClick.AddListener(() => UndoManager.instance.UndoAction());
        });
        Play.Beacon();
        Play.Do("select SmallBomb", "wait 1.1");
        Assert.Equal("Blow front", sb.textToChange.text);
        Assert.True(sb.radiusToBlow.activeSelf);
        Play.Do(Play.At(front + side), "key B", "wait 2");
        Assert.True(sb.triggerScript1.good);
        Assert.Equal("Undo", sb.textToChange.text);
        Assert.True(sb.undoArrow.activeSelf);
        Play.Do("button Tutorial Undo", "wait 1.1");
        Assert.False(sb.undoArrow.activeSelf);
        Assert.Equal("Blow right", sb.textToChange.text);
        Play.Do("select SmallBomb", Play.At(right + side), "key B", "wait 2");
        Assert.True(sb.triggerScript2.good);
        Assert.False(PointSystem.instance.won);
        Play.Do("wait 1");
        Assert.True(PointSystem.instance.won);
        Assert.False(sb.radiustoBlow2.activeSelf);
        Assert.Equal(3, Sounds().Count(c => c == sb.successSFX));
        Assert.Empty(Host.Exceptions);
    }

    static TutorialBox Box(string name)
    {
        TutorialBox box = Go(name, Vector3.zero, true, typeof(CanvasGroup), typeof(Image), typeof(Animator)).AddComponent<TutorialBox>();
        GameObject panel = Go(name + " panel", Vector3.zero);
        panel.transform.SetParent(box.transform);
        Host.Set(box, "tutorialBox", panel);
        Host.Set(box, "titleUi", Go(name + " title", Vector3.zero, true, typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>());
        Host.Set(box, "descriptionUi", Go(name + " text", Vector3.zero, true, typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>());
        Host.Set(box, "bkg", box.GetComponent<Image>());
        Host.Set(box, "animator", box.GetComponent<Animator>());
        Host.Set(box, "titles", new[] { "Move", "Place", "Blow" });
        Host.Set(box, "descriptions", new[] { "m", "p", "b" });
        return box;
    }

    static string Page(TutorialBox b) => b.transform.GetChild(0).gameObject.activeSelf
        ? Text(b.name + " title") + Text(b.name + " text") : "minimized";

    static string Text(string name) => GameObject.Find(name).GetComponent<TMPro.TextMeshProUGUI>().text;

    static bool Unread(TutorialBox b) => b.GetComponent<Image>().color.a == 1 && b.GetComponent<Animator>().GetBool("unread");

    [Fact]
    public void TheTutorialBoxPagesMinimizesAndSavesDontShowAgain()
    {
        Play.Level();
        Options.isTutorialsOn = true;
        TutorialBox box = null;
        Toggle dontShow = null;
        Host.Build(() =>
        {
            box = Box("Tutorial Box");
            dontShow = Go("Dont show again", Vector3.zero, true, typeof(Toggle)).GetComponent<Toggle>();
            dontShow.isOn = false;
            dontShow.onValueChanged.AddListener(box.DontShowAgain);
        });
        Host.Frame();
        var pages = new List<string> { Page(box) };
        foreach (var press in new System.Action[] { box.NextButton, box.NextButton, box.BackButton, box.NextButton })
        {
            press();
            pages.Add(Page(box));
        }
        Assert.Equal(new[] { "Movem", "Placep", "Blowb", "Placep", "Blowb" }, pages);
        Host.Frame();
        Assert.True(Unread(box));
        box.NextButton();
        Host.Frame();
        Assert.Equal("minimized", Page(box));
        Assert.False(Unread(box));
        box.BackButton();
        Assert.Equal("Place", Text("Tutorial Box title"));

        dontShow.isOn = true;
        Assert.Equal((0, false), (PlayerPrefs.GetInt("tutorialsToggle"), Options.isTutorialsOn));
        TutorialBox later = null;
        Host.Build(() => later = Box("Later box"));
        Host.Frame();
        Assert.Equal("minimized", Page(later));
        Assert.True(Unread(later));
        later.ShowTutorial();
        Host.Frame();
        Assert.True(later.transform.GetChild(0).gameObject.activeSelf);
        Assert.False(Unread(later));
        dontShow.isOn = false;
        Assert.Equal((1, true), (PlayerPrefs.GetInt("tutorialsToggle"), Options.isTutorialsOn));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void DemoTutorialAndKillCanvasPlayOnInputAndTheirEndDestroysTheRoot()
    {
        Host.Reset();
        DemoTutorial demo = null;
        KillCanvasWhenClick kill = null;
        Host.Build(() =>
        {
            demo = Go("Demo", Vector3.zero, true, typeof(Animator)).AddComponent<DemoTutorial>();
            demo.transform.SetParent(Go("Demo Canvas", Vector3.zero).transform);
            kill = Go("Intro", Vector3.zero, true, typeof(Animator)).AddComponent<KillCanvasWhenClick>();
            kill.transform.SetParent(Go("Intro Canvas", Vector3.zero).transform);
        });
        Play.Do("key Space", "click 0 0 0");
        Assert.Equal(new[] { "clicked" }, kill.GetComponent<Animator>().Triggers);
        Assert.Empty(demo.GetComponent<Animator>().Triggers);
        Play.Do("wait 2", "key Space");
        Assert.Equal(new[] { "play" }, demo.GetComponent<Animator>().Triggers);
        demo.AnimationOvere();
        kill.KillMe();
        Host.Frame();
        Assert.Null(GameObject.Find("Demo Canvas"));
        Assert.Null(GameObject.Find("Intro Canvas"));
    }
}
