/*
 * Covers the Options menu and a set of small scripts. OpenOptions seeds PlayerPrefs and then
 * builds an Options object whose private Selectable fields receive fresh controls through
 * reflection. Applied reads back the camera speeds and mixer volumes the menu pushed out. Further
 * tests drive the tutorials with held inputs and the clock, and check version labels, the
 * newsletter file, Steam overlay callbacks, the wheel button, PlayerSetup and the triangle counts
 * from Triangulate.Edge.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using PrinoDex.Utilities;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Xunit;

public class OptionsTutorialsAndSmallScriptsTests
{
    /// <summary>
    /// Each name is both a "&lt;name&gt;Toggle" object and a PlayerPrefs key. Assertions list their
    /// values in this order.
    /// </summary>
    const string Toggles = "tutorials antialiasing chromatic motionblur vsync";
    Options o;
    AudioMixer mixer = new AudioMixer();
    /// <summary>
    /// Two profiles are used so the tests can check that every profile is switched, not only the
    /// first.
    /// </summary>
    PostProcessingProfile[] profiles = { ScriptableObject.CreateInstance<PostProcessingProfile>(), ScriptableObject.CreateInstance<PostProcessingProfile>() };

    static C New<C>(string name, Component parent = null) where C : Component
    {
        GameObject g = new GameObject(name);
        if (parent) g.transform.SetParent(parent.transform);
        // A GameObject always has a Transform, so New<Transform> just returns a bare, named
        // object.
        return g.GetComponent<C>() ?? g.AddComponent<C>();
    }

    static GameObject Go(string name, Vector3 at = default, bool active = true)
    {
        GameObject g = new GameObject(name);
        g.transform.position = at;
        g.SetActive(active);
        return g;
    }

    static C Get<C>(string name) => GameObject.Find(name).GetComponent<C>();
    static List<Dropdown.OptionData> Choices(params string[] s) => s.Select(t => new Dropdown.OptionData { text = t }).ToList();

    /// <summary>
    /// The motion blur flag is reset to on before loading. Each saved value must be a boxed int or
    /// float: any other type, such as a double, makes the (float) cast throw.
    /// </summary>
    void OpenOptions(params (string key, object value)[] saved)
    {
        Host.Reset();
        Options.isMotionblurOn = true;
        foreach (var (key, value) in saved)
            if (value is int i) PlayerPrefs.SetInt(key, i); else PlayerPrefs.SetFloat(key, (float)value);
        Host.Build(() =>
        {
            New<LocalizationManager>("Texts");
            o = New<Options>("Options");
            foreach (var f in typeof(Options).GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
                if (f.FieldType.IsSubclassOf(typeof(Selectable))) Host.Set(o, f.Name, new GameObject(f.Name).AddComponent(f.FieldType));
            // With the default 0 to 1 slider range, saved volumes such as -5 would be clamped.
            foreach (Slider s in UnityEngine.Object.FindObjectsOfType<Slider>()) (s.minValue, s.maxValue) = (-80, 10);
            Get<Dropdown>("qualityDropdown").options = Choices(QualitySettings.names);
            // Index 1 of the language choices is "en".
            Get<Dropdown>("languageDropdown").options = Choices("xx", "en");
            Host.Set(o, "mixer", mixer);
            Host.Set(o, "profiles", profiles);
        });
        // The frame lets Options load and apply the saved values before the tests read them.
        Host.Frame();
    }

    /// <summary>
    /// Returns six values: the x, y and zoom speeds, then the master, sfx and music volumes. A
    /// mixer parameter that reads as unset yields 1.
    /// </summary>
    IEnumerable<float> Applied() => new[] { RotateToMouse.xSpeed, RotateToMouse.ySpeed, RotateToMouse.zoomSpeed }
        .Concat(new[] { "masterVol", "sfxVol", "musicVol" }.Select(n => mixer.GetFloat(n, out float v) ? v : 1));

    [Fact]
    public void OptionsOpenWithTheSavedValues()
    {
        OpenOptions(("tutorialsToggle", 0), ("antialiasingToggle", 1), ("chromaticToggle", 0), ("vsyncToggle", 0),
            ("qualitySetting", 3), ("cameraRotX", 0f), ("masterVolume", -20f), ("musicVolume", -5f));
        // Motion blur was never saved: it keeps its default, on.
        Assert.Equal(new[] { false, true, false, true, false }, Toggles.Split(' ').Select(n => Get<Toggle>(n + "Toggle").isOn));
        // A saved vsync of 0 gives vSyncCount 0, and a saved quality of 3 sets both the dropdown
        // and the quality level.
        Assert.Equal((false, 0, 3, 3), (Options.isTutorialsOn, QualitySettings.vSyncCount, Get<Dropdown>("qualityDropdown").value, QualitySettings.GetQualityLevel()));
        // cameraRotX was saved as 0. The y and zoom speeds were never saved and read 4 and 3. The
        // unsaved sfx volume reads 0.
        Assert.Equal(new[] { 0f, 4, 3, -20, 0, -5 }, Applied());
        Assert.Equal(-5, Get<Slider>("musicSlider").value);
        Assert.Equal(new[] { "1280x720", "1600x900", "1920x1080" }, Get<Dropdown>("resolutionDropdown").options.Select(o => o.text));
    }

    [Fact]
    public void OptionsHandlersSaveAndApply()
    {
        OpenOptions();
        foreach (bool on in new[] { false, true })
        {
            // All five handlers run off and then on. Each pass saves every key as 0 or 1, sets the
            // three effects on every profile, and sets vsync and the tutorials flag.
            foreach (Action<bool> toggle in new Action<bool>[] { o.TutorialToggle, o.AntialiasingToggle, o.ChromaticToggle, o.MotionblurToggle, o.VsyncToggle }) toggle(on);
            Assert.All(Toggles.Split(' '), k => Assert.Equal(on ? 1 : 0, PlayerPrefs.GetInt(k + "Toggle", -1)));
            Assert.All(profiles, p => Assert.Equal(new[] { on, on, on }, new[] { p.motionBlur.enabled, p.antialiasing.enabled, p.chromaticAberration.enabled }));
            Assert.Equal((on ? 1 : 0, on), (QualitySettings.vSyncCount, Options.isTutorialsOn));
        }
        o.QualitySetting(1);
        Assert.Equal((1, 1), (QualitySettings.GetQualityLevel(), PlayerPrefs.GetInt("qualitySetting")));
        float[] values = { 7, 0, 2, -30, -40, -50 };
        Action<float>[] moved = { o.ChangeSensitivityX, o.ChangeSensitivityY, o.ChangeSensitivityZoom, o.ChangeMasterVolume, o.ChangeSFXVolume, o.ChangeMusicVolume };
        // Handler i is paired with values[i]. Both the applied values and the saved keys then have
        // to match, in order.
        for (int i = 0; i < 6; i++) moved[i](values[i]);
        Assert.Equal(values, Applied());
        Assert.Equal(values, "cameraRotX cameraRotY cameraZoom masterVolume sfxVolume musicVolume".Split(' ').Select(k => PlayerPrefs.GetFloat(k)));
        o.ChangeFullscreen(0);
        // 7 is outside the mode choices. The assertion below shows the windowed mode set by 0
        // still holds, at resolution 0, 1280x720.
        o.ChangeFullscreen(7);
        o.ChangeResolution(0);
        Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
        o.ChangeFullscreen(1);
        Assert.True(Screen.fullScreen);
        var heard = new List<string>();
        // The listener reads the localized "language" entry at change time. "en" gives "English";
        // after switching to "xx" the lookup falls back to "-".
        Options.ChangingLanguage onChange = () => heard.Add(LocalizationManager.instance.localizedText.GetValueOrDefault("language", "-"));
        Options.ChangedLanguage += onChange;
        o.ChangeLanguage(1);
        Assert.Equal("en", PlayerPrefs.GetString("language"));
        o.ChangeLanguage(0);
        Options.ChangedLanguage -= onChange;
        Assert.Equal(new[] { "English", "-" }, heard);
        o.Back();
        Host.Frame();
        // Back destroys the Options object. After a frame, Unity's == null reports it as
        // destroyed.
        Assert.True(o == null);
    }

    // On Ignore Raycast, as the scenes' triggers are.
    static GameObject Zone(string name, Vector3 at, float size)
    {
        BoxCollider b = Go(name, at).AddComponent<BoxCollider>();
        (b.size, b.center, b.isTrigger, b.gameObject.layer) = (new Vector3(size, 2, size), Vector3.up, true, 2);
        return b.gameObject;
    }

    /// <summary>
    /// The release is followed by one more frame so the script sees the input go up.
    /// </summary>
    static void Hold(Action<bool> input, float seconds)
    {
        input(true);
        Host.Run(seconds);
        input(false);
        Host.Frame();
    }

    static Action<bool> Axis(string name) => on => Input.SetAxis(name, on ? 1 : 0);
    static bool[] Shown(params GameObject[] gs) => gs.Select(g => g.activeSelf).ToArray();
    /// <summary>
    /// Keeps only the given clips from the sfx source's history, in the order played and with
    /// repeats.
    /// </summary>
    static IEnumerable<AudioClip> Sounds(params AudioClip[] clips) => AudioManager.instance.sfxSource.Played.Where(clips.Contains);

    [Fact]
    public void LevelTutorialMovesRotatesZoomsAndWins()
    {
        Play.Level();
        LevelTutorial lt = null;
        AudioClip touched = new AudioClip("Touched", 1), success = new AudioClip("Success", 1);
        Host.Build(() =>
        {
            lt = Zone("Move tutorial", Vector3.zero, 1).AddComponent<LevelTutorial>();
            // The targets lie 3 ahead of Baro's start, and 3 ahead and 3 to the right. The rotate
            // and zoom panels start hidden.
            lt.moveTargets = new[] { Go("Target 1", Level.BaroStart + new Vector3(0, 0, 3)), Go("Target 2", Level.BaroStart + new Vector3(3, 0, 3)) };
            (lt.touchedSFX, lt.successSFX, lt.movePanel) = (touched, success, Go("Move panel"));
            (lt.rotatePanel, lt.zoomPanel) = (Go("Rotate panel", default, false), Go("Zoom panel", default, false));
        });
        // Walking forward for 1 s reaches target 1, which hides it. Strafing for 1 s then reaches
        // target 2, and both targets and the move panel hide.
        Hold(Axis("Vertical"), 1);
        Assert.Equal(new[] { false, true }, Shown(lt.moveTargets));
        Hold(Axis("Horizontal"), 1);
        Assert.Equal(new[] { false, false, false }, Shown(lt.moveTargets.Append(lt.movePanel).ToArray()));
        Host.Run(1);
        Action<bool> right = on => Input.SetMouseButton(1, on);
        // After right-button holds of 1 s and 0.3 s the rotate panel is shown. One more short hold
        // and a second of waiting swap it for the zoom panel.
        Hold(right, 1);
        Hold(right, 0.3f);
        Assert.Equal(new[] { true, false }, Shown(lt.rotatePanel, lt.zoomPanel));
        Hold(right, 0.3f);
        Host.Run(1);
        Assert.Equal(new[] { false, true }, Shown(lt.rotatePanel, lt.zoomPanel));
        Hold(Axis("Zoom"), 0.2f);
        Host.Run(1);
        // After zooming, the panel hides and the win arrives between 1 and 2.1 s later.
        Assert.False(lt.zoomPanel.activeSelf || PointSystem.instance.won);
        Host.Run(1.1f);
        Assert.True(PointSystem.instance.won);
        Assert.Equal("played", PlayerPrefs.GetString("PlayedTutorial"));
        // The sounds are two touches, one per target, and then three successes for move, rotate
        // and zoom.
        Assert.Equal(new[] { touched, touched, success, success, success }, Sounds(touched, success));
    }

    static TriggerDetectionLevel1 Structure(string name, Vector3 at)
    {
        // The body sits half a unit up, resting on the ground. The trigger zone, 4 units wide,
        // lies 4.5 along +x. The bomb placed 1.5 to the body's -x side pushes it toward the zone,
        // which sets good.
        Go(name, at + Vector3.up / 2).AddComponent<Rigidbody>().gameObject.AddComponent<BoxCollider>();
        return Zone(name + " zone", at + new Vector3(4.5f, 0, 0), 4).AddComponent<TriggerDetectionLevel1>();
    }

    [Fact]
    public void SmallBombTutorialStepsToTheWin()
    {
        Play.Level();
        Vector3 front = new Vector3(-4, 0, -8), right = new Vector3(4, 0, -8), bomb = new Vector3(-1.5f, 0, 0);
        New<Transform>("Next level button", New<Transform>("NewTool Level Manager"));
        var sb = New<CanvasGroup>("Tutorial Canvas").gameObject.AddComponent<SmallbombTutorialLevel>();
        // The step texts are asserted after each stage, in this order.
        sb.stepTutorial = new[] { "Select", "Blow front", "Undo", "Blow right" };
        (sb.textToChange, sb.successSFX) = (New<TextMeshProUGUI>("Step"), new AudioClip("Success", 1));
        (sb.triggerScript1, sb.triggerScript2) = (Structure("Front cube", front), Structure("Right cube", right));
        (sb.radiusToBlow, sb.radiustoBlow2) = (Go("Radius front", front, false), Go("Radius right", right, false));
        sb.undoArrow = Go("Undo arrow", default, false);
        New<Button>("Tutorial Undo").onClick.AddListener(() => UndoManager.instance.UndoAction());
        Play.Beacon();
        Play.Do("select SmallBomb", "wait 1.1");
        Assert.Equal(("Blow front", true), (sb.textToChange.text, sb.radiusToBlow.activeSelf));
        Play.Do(Play.At(front + bomb), "key B", "wait 2");
        Assert.Equal(("Undo", true, true), (sb.textToChange.text, sb.triggerScript1.good, sb.undoArrow.activeSelf));
        // Undoing the first blast advances the tutorial to its last step and hides the undo arrow
        // and the first radius.
        Play.Do("button Tutorial Undo", "wait 1.1");
        Assert.Equal(("Blow right", false, false), (sb.textToChange.text, sb.undoArrow.activeSelf, sb.radiusToBlow.activeSelf));
        Play.Do("select SmallBomb", Play.At(right + bomb), "key B", "wait 3");
        Assert.Equal((true, true, false), (sb.triggerScript2.good, PointSystem.instance.won, sb.radiustoBlow2.activeSelf));
        // One success sound plays for each of the three completed steps.
        Assert.Equal(3, Sounds(sb.successSFX).Count());
    }

    static TutorialBox Box(string name)
    {
        TutorialBox box = New<Animator>(name).gameObject.AddComponent<TutorialBox>();
        // TutorialBox keeps these fields private, so they are set by name. The panel is the box's
        // child 0, which Page reads.
        foreach (var (field, value) in new (string, object)[] { ("tutorialBox", New<Transform>(name + " panel", box).gameObject),
            ("titleUi", New<TextMeshProUGUI>(name + "T")), ("descriptionUi", New<TextMeshProUGUI>(name + "D")), ("bkg", box.gameObject.AddComponent<Image>()),
            ("animator", box.GetComponent<Animator>()), ("titles", new[] { "Move", "Place", "Blow" }), ("descriptions", new[] { "m", "p", "b" }) })
            Host.Set(box, field, value);
        return box;
    }

    /// <summary>
    /// Shows title plus description while the panel is active, and "-" once it is closed.
    /// </summary>
    static string Page(TutorialBox b) => b.transform.GetChild(0).gameObject.activeSelf ? Get<TextMeshProUGUI>(b.name + "T").text + Get<TextMeshProUGUI>(b.name + "D").text : "-";
    static bool Unread(TutorialBox b) => b.GetComponent<Animator>().GetBool("unread");

    [Fact]
    public void TutorialBoxPagesAndMinimizes()
    {
        Play.Level();
        Options.isTutorialsOn = true;
        TutorialBox box = Box("Box");
        Toggle dontShow = New<Toggle>("Hide");
        dontShow.isOn = false;
        dontShow.onValueChanged.AddListener(box.DontShowAgain);
        Host.Frame();
        // The list holds the first page and then the page after each press. Next on the last page
        // closes the box, which gives the final "-".
        var pages = new Action[] { box.NextButton, box.NextButton, box.BackButton, box.NextButton, box.NextButton }.Select(press => { press(); return Page(box); }).Prepend(Page(box)).ToList();
        Host.Frame();
        Assert.Equal(new[] { "Movem", "Placep", "Blowb", "Placep", "Blowb", "-" }, pages);
        Assert.False(Unread(box));
        dontShow.isOn = true;
        // Ticking "don't show" saves tutorialsToggle as 0 and turns the tutorials flag off.
        Assert.Equal((0, false), (PlayerPrefs.GetInt("tutorialsToggle"), Options.isTutorialsOn));
        TutorialBox later = Box("Later");
        Host.Frame();
        // A box made while tutorials are off stays closed but is marked unread. ShowTutorial opens
        // it and clears that mark.
        Assert.Equal(("-", true), (Page(later), Unread(later)));
        later.ShowTutorial();
        Host.Frame();
        Assert.Equal(("Movem", false), (Page(later), Unread(later)));
        dontShow.isOn = false;
        Assert.Equal((1, true), (PlayerPrefs.GetInt("tutorialsToggle"), Options.isTutorialsOn));
    }

    [Fact]
    public void DemoAndIntroPlayThenDestroyTheRoot()
    {
        Host.Reset();
        var demo = New<Animator>("Demo", New<Transform>("Demo Canvas")).gameObject.AddComponent<DemoTutorial>();
        var kill = New<Animator>("Intro", New<Transform>("Intro Canvas")).gameObject.AddComponent<KillCanvasWhenClick>();
        // The intro reacts to the click with "clicked". The demo ignores Space until 2 s have
        // passed, and then triggers "play".
        Play.Do("key Space", "click 0 0 0");
        Assert.Equal(new[] { "clicked" }, kill.GetComponent<Animator>().Triggers);
        Assert.Empty(demo.GetComponent<Animator>().Triggers);
        Play.Do("wait 2", "key Space");
        Assert.Equal(new[] { "play" }, demo.GetComponent<Animator>().Triggers);
        demo.AnimationOvere();
        // Both callbacks destroy their root canvas, not only the animated child.
        kill.KillMe();
        Host.Frame();
        Assert.Null(GameObject.Find("Demo Canvas") ?? GameObject.Find("Intro Canvas"));
    }

    static void Overlay()
    {
        New<SteamScript>("Steam");
        Host.Frame();
        Callback<GameOverlayActivated_t>.Raise(new GameOverlayActivated_t { m_bActive = 1 });
        // The flag is 1 first, then defaults to 0, so the overlay opens and then closes.
        Callback<GameOverlayActivated_t>.Raise(new GameOverlayActivated_t());
    }

    [Fact]
    public void VersionLabelsNewsletterAndSteam()
    {
        Host.Reset();
        Text text = New<ChangeVersion>("Version").gameObject.AddComponent<Text>();
        var tmp = New<ChangeVersion>("Version TMP").gameObject.AddComponent<TextMeshProUGUI>();
        Host.Build(() => New<SetVersion>("Build").version = "v0.9");
        Host.Frame();
        Assert.Equal(("v0.9", "v0.9"), (text.text, tmp.text));
        // The newsletter writes emails.txt to the current directory. The test therefore works in a
        // temporary directory and always restores the old one.
        string was = Directory.GetCurrentDirectory(), dir = Directory.CreateTempSubdirectory().FullName;
        Directory.SetCurrentDirectory(dir);
        try
        {
            var n = New<NewsletterEmails>("Newsletter");
            foreach (string e in new[] { "a@b.c", "ab.c", "a@bc", "x@y.z" }) n.AddEmailToNewsLetter(e);
            // The two entries lacking either the @ or the dot are dropped, and the rest keep their
            // order.
            Assert.Equal(new[] { "a@b.c", "x@y.z" }, File.ReadAllLines("emails.txt"));
        }
        finally
        {
            Directory.SetCurrentDirectory(was);
            Directory.Delete(dir, true);
        }
        Host.Reset();
        Overlay();
        // With no persona name set, the Steam script logs nothing.
        Assert.Empty(Host.Logs);
        Host.Reset();
        SteamManager.PersonaName = "Tester";
        Overlay();
        Assert.Equal(new[] { "Tester", "Steam overlay has been activated", "Steam overlay has been closed" }.Select(l => "Log: " + l), Host.Logs);
        // With a name set, the script logs it, then the overlay's opening and closing, and stores
        // the test achievement.
        Assert.True(SteamUserStats.Stored["ACHIEVEMENT_TEST"]);
    }

    static Animator Player(bool local)
    {
        PlayerSetup p = New<PlayerSetup>("Player");
        p.isLocalPlayer = local;
        // The Animator is the component to kill, so its enabled state shows what PlayerSetup did:
        // it is disabled only for the non-local player.
        Host.Set(p, "componentsToKill", new[] { p.gameObject.AddComponent<Animator>() });
        return p.GetComponent<Animator>();
    }

    [Fact]
    public void ButtonPlayerSetupAndTriangulate()
    {
        Host.Reset();
        Sprite icon = new Sprite();
        int pressed = 0;
        var button = New<Xamin.Button>("Wheel button");
        (button.image, button.action) = (icon, new UnityEvent());
        button.action.AddListener(() => pressed++);
        Animator remote = Player(false), local = Player(true);
        Host.Frame();
        button.ExecuteAction();
        Assert.Equal((icon, 1), (button.GetComponent<Image>().sprite, pressed));
        Assert.Equal((false, true), (remote.enabled, local.enabled));
        Vector3[] square = { Vector3.zero, Vector3.right, new Vector3(1, 1), Vector3.up };
        Vector3[] ell = { new Vector3(0, 0), new Vector3(2, 0), new Vector3(2, 1), new Vector3(1, 1), new Vector3(1, 2), new Vector3(0, 2) };
        // Each triangle contributes 3 indices. The square in either winding gives 2 triangles and
        // 6 indices, the six-corner L gives 4 triangles and 12, and two points give none.
        Assert.Equal(new[] { 6, 6, 12, 0 }, new[] { square, square.Reverse().ToArray(), ell, square[..2] }.Select(p => Triangulate.Edge(p).Length));
    }
}
