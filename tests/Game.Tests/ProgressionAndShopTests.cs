/*
 * Covers what carries over from one play to the next: tool unlocks read from and written to
 * PlayerPrefs, and the buffer scene after a won level with its tool reveal. It also covers the
 * toolbar buttons, their amounts and info panel, the tool bar and help panels, the hat shop, and
 * the analytics sent on a win and by the survey. Load writes saved ints before the scene loads,
 * and Win is the command sequence that completes level 2. Helpers build UI hierarchies with Child
 * and write private fields with Host.Set inside Host.Build. A frame or a short run follows, so the
 * components start on the finished hierarchy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using Object = UnityEngine.Object;
using T = Tool.ToolTypes;
using TMP = TMPro.TextMeshProUGUI;

public class ProgressionAndShopTests
{
    // Loads a scene of the example, these ints saved (a restart with that profile).
    static void Load(int scene = 2, params (string key, int value)[] saved)
    {
        Host.Reset();
        Level.Register();
        // Saved ints are written after the reset and before the scene loads, so the managers read
        // them when the scene starts.
        foreach (var s in saved) PlayerPrefs.SetInt(s.key, s.value);
        Host.LoadFirstScene(scene);
        Input.mousePosition = Camera.main.WorldToScreenPoint(Level.BeaconSpot);
        Host.Run(0.1f);
    }

    /// <summary>
    /// Beacon, a small bomb at the bomb spot, detonation and 4 s: the sequence that completes level
    /// 2 here.
    /// </summary>
    static void Win() => Play.Do(Play.At(Level.BeaconSpot), "select SmallBomb", Play.At(Level.BombSpot), "key B", "wait 4");
    static T[] Types(IEnumerable<Tool> tools) => tools.Select(t => t.type).ToArray();
    static GameManager GM => GameManager.instance;
    static PointSystem PS => PointSystem.instance;
    static string Tmp(string name) => Find(name).GetComponent<TMP>().text;
    static Scene Scene => SceneManager.GetActiveScene();
    static AudioSource Sfx => AudioManager.instance.sfxSource;
    /// <summary>
    /// Names of the direct children, in order.
    /// </summary>
    static string[] Names(Transform t) => t.Cast<Transform>().Select(c => c.name).ToArray();

    static GameObject Find(string path) => GameObject.Find(path);
    static GameObject Child(string name, GameObject parent, params Type[] types)
    {
        var g = new GameObject(name);
        // A null parent leaves the object at the root.
        g.transform.SetParent(parent?.transform);
        foreach (Type t in types) g.AddComponent(t);
        return g;
    }

    [Fact]
    public void SavedFlagsSortTheToolsAndProgressLoads()
    {
        Load(2, ("mediumBomb", 1), ("largeBomb", 0), ("rocket", 7), ("MetaData", 80));
        ToolManager tm = ToolManager.instance;
        // The small bomb unlocks by default and the medium bomb saved as 1 joins it; the large
        // bomb at 0 and the rocket at 7 stay locked.
        Assert.Equal(new[] { T.SmallBomb, T.MediumBomb }, Types(tm.unlockedTools));
        Assert.Equal(12, tm.lockedTools.Count);
        Assert.Equal((80, 1), (ProgressManager.instance.metaData, ProgressManager.instance.farthestLevel)); // 0 read as 1

        // Other values keep the Inspector's, 0 locks, the small bomb has no key.
        tm.rocket = tm.grapple = true;
        tm.smallBomb = false;
        PlayerPrefs.SetInt("grapple", 0);
        PlayerPrefs.SetInt("smallBomb", 1);
        tm.InitTools();
        Assert.Equal(new[] { T.MediumBomb, T.Rocket }, Types(tm.unlockedTools));
        Assert.Contains(T.SmallBomb, Types(tm.lockedTools));

        // debugging is private, so Host.Set writes it; with it on, InitTools unlocks the six tools
        // listed and locks none.
        Host.Set(tm, "debugging", true);
        tm.InitTools();
        Assert.Equal(new[] { T.SmallBomb, T.MediumBomb, T.WarpZone, T.Grapple, T.HotAirBalloon, T.SupportPole }, Types(tm.unlockedTools));
        Assert.Empty(tm.lockedTools);

        // Unlocking the warp zone sets both the manager's flag and its save key to 1.
        ProgressManager.instance.UnlockNewTool(Level.Tools[T.WarpZone]);
        Assert.Equal((true, 1), (tm.warpZone, PlayerPrefs.GetInt("warpZone")));
        foreach (T t in new[] { T.Beacon, T.SmallBomb, T.ForcefieldWall }) // no case: ignored
            ProgressManager.instance.UnlockNewTool(Level.Tools[t]);
        Assert.False(tm.smallBomb || tm.forcefieldWall || PlayerPrefs.HasKey("forcefieldWall"));
    }

    [Fact]
    public void BufferUnlocksTheToolShowsItAndLeadsOn()
    {
        Load();
        Win();
        Assert.True(PS.unlocking);
        Play.Do("button Continue_Button", "wait 0.1");
        // Continuing after the win loads Buffer, saves the medium bomb as unlocked and raises
        // FarthestLevel to 3.
        Assert.Equal(("Buffer", 1, 3), (Scene.name, PlayerPrefs.GetInt("mediumBomb"), PlayerPrefs.GetInt("FarthestLevel")));
        Assert.True(ToolManager.instance.mediumBomb);
        Assert.NotNull(Find("Tutorial cube 1"));
        // The buffer starts with the UI hidden and no music, and its unlock canvas only appears
        // after 2 s.
        Assert.Equal((0f, false), (PS.uiCanvas.GetComponent<CanvasGroup>().alpha, AudioManager.instance.musicSource.isPlaying));
        Assert.Null(Find("Unlock Canvas(Clone)"));

        Host.Run(2);
        // The unlock canvas's bar shows the medium bomb's icon and name, Unlock is the latest
        // effect, and the toolbar now holds the tool.
        Transform bar = Find("Unlock Canvas(Clone)/Unlock panel/Tool list/Tool bar(Clone)").transform;
        Assert.Same(Level.Tools[T.MediumBomb].sprite, bar.Find("Icon_Tool").GetComponent<Image>().sprite);
        Assert.Equal("MediumBomb", bar.Find("Tool_Name").GetComponent<Text>().text);
        Assert.Equal("Unlock", Sfx.Played.Last().name);
        Assert.Contains(T.MediumBomb, Bar());

        Assert.Null(Find("Next Level Canvas"));
        // Next Level loads build index 4, raising FarthestLevel from 3 to 4.
        Play.Do(Play.At(Vector3.zero), "button Next Level", "wait 0.1"); // a click shows it
        Assert.Equal((4, 4), (Scene.buildIndex, PlayerPrefs.GetInt("FarthestLevel")));
        Assert.Contains("Day 1", AudioManager.instance.musicSource.Played.Select(c => c.name)); // then the level's theme
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void BufferWithoutAToolLeadsOnFarthestLevelStays()
    {
        // A profile already at level 9 wins the same level: no tool is picked to unlock, no
        // tutorial cube appears and no medium bomb key is written.
        Load(2, ("FarthestLevel", 9));
        Win();
        Play.Do("button Continue_Button", "wait 0.1");
        Assert.Equal("Buffer", Scene.name);
        Assert.False(GM.toolTounlock || Find("Tutorial cube 1") || PlayerPrefs.HasKey("mediumBomb"));
        // The unlock list is empty and no Unlock sound plays.
        Host.Run(2);
        Assert.Empty(Names(Find("Unlock Canvas(Clone)/Unlock panel/Tool list").transform));
        Assert.DoesNotContain("Unlock", Sfx.Played.Select(c => c.name));
        Play.Do(Play.At(Vector3.zero), "button Next Level", "wait 0.1");
        // The next level loads, and FarthestLevel stays 9 instead of dropping to the level
        // reached.
        Assert.Equal(("Level 2", 9), (Scene.name, PlayerPrefs.GetInt("FarthestLevel")));

        // LoadMenu reaches build index 1 after one frame.
        GM.LoadMenu();
        Host.Frame();
        Assert.Equal(1, Scene.buildIndex);
        Assert.Empty(Host.Exceptions);
    }

    static ToolsButton[] Buttons() => Object.FindObjectsOfType<ToolsButton>();
    static T[] Bar() => Types(Buttons().Select(b => b.toolAsset));
    static ToolsButton Button(T t) => Buttons().First(b => b.toolAsset.type == t);
    static bool On(T t) => Button(t).GetComponent<Button>().interactable;
    /// <summary>
    /// Tool type of the button under the selected UI object, or null when nothing is selected or it
    /// holds no ToolsButton.
    /// </summary>
    static T? Selected => EventSystem.current.currentSelectedGameObject?.GetComponentInChildren<ToolsButton>()?.toolAsset.type;

    [Fact]
    public void ToolbarShowsTheBeaconThenTheUnlockedTools()
    {
        Load(2, ("mediumBomb", 1));
        // Before the beacon is placed, the bar holds only the beacon button, already selected.
        Assert.Equal((T.Beacon, T.Beacon), (Bar().Single(), Selected));
        Play.Beacon();
        // Placing the beacon replaces the bar with the unlocked tools and selects the small bomb
        // in both the UI and GameManager.
        Assert.Equal(new[] { T.SmallBomb, T.MediumBomb }, Bar());
        Assert.Equal((T.SmallBomb, T.SmallBomb), (Selected, GM.selectedTool.type));
        // A click after choosing the medium bomb places a medium bomb and no small one.
        Play.Do("select MediumBomb", Play.At(Level.BombSpot));
        Assert.Equal(T.MediumBomb, Selected);
        Assert.True(Find("MediumBomb(Clone)") && !Find("SmallBomb(Clone)"));
    }

    [Fact]
    public void AButtonShowsItsAmountAndIsDisabledAtZero()
    {
        Load(2, ("supportPole", 1));
        Play.Do(Play.At(Level.BeaconSpot), "wait 0.1");
        TMP amount = Button(T.SmallBomb).toolAmount;
        // The stock text is read before bombsAmount changes: it was "3", and 99 is shown as "-".
        string three = amount.text;
        PS.bombsAmount = 99;
        Host.Frame();
        Assert.Equal(("3", "-"), (three, amount.text));
        PS.bombsAmount = 1;
        // Placing the only bomb left shows 0, disables the button and clears the selected tool.
        Play.Do(Play.At(Level.BombSpot), "wait 0.1");
        Assert.Equal(("0", false, null), (amount.text, On(T.SmallBomb), GM.selectedTool));

        // A half-placed support pole stays selected at 0 until finished.
        Play.Do("select SupportPole", "click 2 0 -3");
        Assert.Equal((false, T.SupportPole), (On(T.SupportPole), GM.selectedTool.type));
        Play.Do("click 2 0 -5", "wait 0.1");
        // The second click at (2, 0, -5) completes the pole and clears the selection.
        Assert.True(Object.FindObjectOfType<SupportPole>().placed && !GM.selectedTool);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void HoverFillsTheInfoPanelExitPutsItBack()
    {
        Load();
        CanvasGroup info = Find("Canvas Tool Info").GetComponent<CanvasGroup>();
        Transform panel = Find("Panel_Tool_Info").transform;
        Image electrical = Find("_Tool function").GetComponent<Image>();
        ToolsButton beacon = Button(T.Beacon);
        Assert.Equal(0, info.alpha);
        // Hovering the beacon shows the panel 150 above the button without the electrical icon;
        // leaving hides it and puts it back at y 200.
        beacon.OnPointerEnter();
        Assert.Equal((1f, 150f, false), (info.alpha, panel.position.y - beacon.transform.position.y, electrical.enabled));
        beacon.OnPointerExit();
        Assert.Equal((0f, 200f), (info.alpha, panel.position.y));

        Play.Do(Play.At(Level.BeaconSpot), "wait 0.1");
        Button(T.SmallBomb).OnPointerEnter();
        Tool sb = Level.Tools[T.SmallBomb];
        // Hovering the small bomb fills the name, info and inputs texts from its tool asset, shows
        // the electrical icon and keeps the panel at y 200.
        Assert.Equal(new[] { sb.iconName, sb.description, sb.tooltip }, new[] { "_Tool Name", "_Tool Info", "_Tool Inputs" }.Select(Tmp));
        Assert.Equal((true, 200f), (electrical.enabled, panel.position.y));
    }

    // A ToolBarGUI with six hidden slots (bomb, warp, grapple, hab, support, scaler).
    static Transform ToolBar()
    {
        GameObject bar = null;
        Host.Build(() =>
        {
            bar = new GameObject("Tool Bar GUI");
            // Each Slot holds one Amount text and starts inactive; ToolBarGUI is added after the
            // loop, so the slots exist when it starts.
            for (int i = 0; i < 6; i++)
                Child("Amount", Child("Slot", bar), typeof(TMP)).transform.parent.gameObject.SetActive(false);
            bar.AddComponent<ToolBarGUI>();
        });
        // 0.1 s lets the bar set its slots before they are read.
        Host.Run(0.1f);
        return bar.transform;
    }

    [Fact]
    public void ToolBarGuiShowsStockedSlotsHidesAllOnDay()
    {
        Load();
        PS.initBombsAmount = 4;
        PS.initGrappleAmount = 0;
        Transform bar = ToolBar();
        // With 4 bombs and 0 grapples, only the third slot (grapple) stays hidden; the first reads
        // 4 and the last (scaler) 1.
        Assert.Equal(new[] { true, true, false, true, true, true }, bar.Cast<Transform>().Select(c => c.gameObject.activeSelf));
        Assert.Equal(("4", "1"), (bar.GetChild(0).GetComponentInChildren<TMP>().text, bar.GetChild(5).GetComponentInChildren<TMP>().text));

        GM.currentTheme = GameManager.Theme.P1Day;
        // Under the P1Day theme, a freshly built bar hides all six slots.
        Assert.All(ToolBar().Cast<Transform>(), c => Assert.False(c.gameObject.activeSelf));
    }

    [Fact]
    public void ToolsHelpListsToolsAndLoopsTheChosenVideo()
    {
        Load(2, ("mediumBomb", 1));
        // The button prefab gets a Button and an Icon image before the help panel clones it.
        GameObject help = null, prefab = Host.Prefab("Help Button");
        prefab.AddComponent<Button>();
        Child("Icon", prefab, typeof(Image));
        Host.Build(() =>
        {
            help = Child("Tools Help", null, typeof(Canvas));
            Child("Panel With all tools", help);
            Child("_ToolName", help, typeof(TMP));
            Child("_Description", help, typeof(TMP));
            Child("_Video", help, typeof(VideoPlayer), typeof(PlayVideoLoop));
            // toolsHelpPrefab is private, so it is written through Host.Set before the component
            // starts.
            Host.Set(help.AddComponent<ToolsHelp>(), "toolsHelpPrefab", prefab);
        });
        Host.Run(0.1f);
        Transform panel = help.transform.Find("Panel With all tools");
        // There is one button per unlocked tool, in order, each icon set to that tool's sprite.
        Assert.Equal(new[] { "SmallBomb", "MediumBomb" }, panel.Cast<Transform>().Select(b => b.GetChild(0).GetComponent<Image>().sprite.name));
        VideoPlayer video = Find("_Video").GetComponent<VideoPlayer>();
        // The first tool is shown and its clip plays at once.
        Assert.Equal(("SmallBomb", "SmallBomb", true), (Tmp("_ToolName"), video.clip.name, video.isPlaying));

        // Pressing the second button swaps the name, description and clip.
        panel.GetChild(1).GetComponent<Button>().Press();
        Assert.Equal(("MediumBomb", "The mediumbomb.", "MediumBomb"), (Tmp("_ToolName"), Tmp("_Description"), video.clip.name));
        Host.Run(5); // longer than the 4 s clip
        Assert.True(video.isPlaying);

        help.GetComponent<ToolsHelp>().Back();
        Host.Frame();
        // Back destroys the help panel; the == null check uses Unity's destroyed-object equality.
        Assert.True(help == null);
        Assert.Empty(Host.Exceptions);
    }

    // The menu's hat socket (default hat on) and two items: hat 1 for 50 MD, hat 2 for 100.
    static (Transform socket, Button[] items) Shop()
    {
        // The confirmation prefab's Yes and No buttons call its own Yes and No.
        GameObject confirm = Host.Prefab("Confirmation Canvas");
        ConfirmationCanvas cc = confirm.AddComponent<ConfirmationCanvas>();
        Child("Yes", confirm, typeof(Button)).GetComponent<Button>().onClick.AddListener(cc.Yes);
        Child("No", confirm, typeof(Button)).GetComponent<Button>().onClick.AddListener(cc.No);
        Transform socket = null;
        var items = new Button[2];
        Host.Build(() =>
        {
            GameObject menu = Child("Customization", null, typeof(CustomizationMenu));
            socket = Child("Hat Socket", menu).transform;
            Child("Default hat", socket.gameObject);
            Host.Set(menu.GetComponent<CustomizationMenu>(), "hatSocket", socket);
            for (int i = 0; i < 2; i++)
            {
                GameObject item = Child("Item", menu, typeof(Button));
                Child("Price", item, typeof(TMP));
                PurchasableItems p = item.AddComponent<PurchasableItems>();
                // Private fields are set by name: hat i + 1's prefab, a cost of 50 * (i + 1) (50
                // and 100 MD), the shared confirmation prefab and one Equip clip.
                var fields = new (string, object)[] { ("itemSavePrefix", "hat"), ("itemPrefab", Level.Hats[i + 1]),
                    ("panel", menu.GetComponent<CustomizationMenu>()), ("costForThisItem", 50 * (i + 1)),
                    ("confirmationCanvas", confirm), ("equipSounds", new[] { new AudioClip("Equip") }) };
                foreach (var (f, v) in fields) Host.Set(p, f, v);
                (items[i] = item.GetComponent<Button>()).onClick.AddListener(p.ClickOnItem);
            }
        });
        // One frame lets the items read the profile and set their prices and interactable state.
        Host.Frame();
        return (socket, items);
    }

    [Fact]
    public void HatShopSellsOnConfirmAndEquipsBoughtHats()
    {
        Load(2, ("MetaData", 60));
        // Saved before the shop is built, so hat 2 starts as bought.
        PlayerPrefs.SetString("hat2", "bought"); // bought in an earlier run
        var (socket, items) = Shop();
        GameObject Price(int i) => items[i].transform.GetChild(0).gameObject;
        // Hat 1 shows its price; hat 2, already bought, hides it.
        Assert.Equal(("50 MD", true, false), (Price(0).GetComponent<TMP>().text, Price(0).activeSelf, Price(1).activeSelf));
        Assert.True(items[0].interactable && items[1].interactable, "hat 2 is bought, though 60 < 100");

        items[0].Press();
        // No closes the confirmation without charging or saving hat 1.
        Play.Do("button No", "wait 0.1");
        Assert.Null(Find("Confirmation Canvas(Clone)"));
        Assert.Equal((60, false, true), (ProgressManager.instance.metaData, PlayerPrefs.HasKey("hat1"), Price(0).activeSelf));

        items[0].Press();
        // Yes charges 50: 60 - 50 = 10 MD saved, hat 1 marked bought and its price hidden.
        Play.Do("button Yes", "wait 0.1");
        Assert.Equal((10, "bought", false), (PlayerPrefs.GetInt("MetaData"), PlayerPrefs.GetString("hat1"), Price(0).activeSelf));
        Assert.True(items[0].interactable, "bought, though 10 < 50");

        items[0].Press();
        Host.Frame();
        // Pressing a bought hat equips it: Equip plays, and the socket holds only that hat, with
        // the default hat gone.
        Assert.Equal(("Equip", "Hat 1(Clone)"), (Sfx.Played.Last().name, Names(socket).Single()));
        items[1].Press();
        Host.Frame();
        // Equipping hat 2 replaces hat 1 and saves 2 as hatID.
        Assert.Equal(("Hat 2(Clone)", 2), (Names(socket).Single(), PlayerPrefs.GetInt("hatID")));

        // A level puts the saved hat on Baro's head; a fresh shop finds hat 1 bought.
        Load(2, ("hatID", 2), ("MetaData", 0));
        // Loading a level puts the saved hat on Baro's head.
        Assert.Equal(new[] { "Hat 2(Clone)" }, Names(Find("Baro/Head").transform));
        PlayerPrefs.SetString("hat1", "bought");
        items = Shop().items;
        // In the fresh shop, hat 1, marked bought, hides its price, and hat 2 at 100 MD against 0
        // is not interactable.
        Assert.False(items[0].transform.GetChild(0).gameObject.activeSelf || items[1].interactable);
        Assert.Empty(Host.Exceptions);
    }

    // The survey with three answers, the first and last on.
    static LevelAnalytics Survey()
    {
        GameObject survey = null;
        Host.Build(() =>
        {
            survey = Child("Survey", null, typeof(CanvasGroup), typeof(LevelAnalytics));
            foreach (string a in new[] { "Easy", "Fine", "Hard" })
            {
                GameObject toggle = Child(a, survey, typeof(Toggle));
                Child("Label", toggle, typeof(TMP)).GetComponent<TMP>().text = a;
                // Easy and Hard start on, Fine off.
                toggle.GetComponent<Toggle>().isOn = a != "Fine";
            }
        });
        Host.Frame();
        return survey.GetComponent<LevelAnalytics>();
    }

    [Fact]
    public void AWinAndTheSurveySendTheirEventsOnce()
    {
        Load();
        LevelAnalytics survey = Survey();
        // Two deaths and a 2 s pause come before the win, and the pause ends before Win starts.
        GM.deathCount = 2;
        GM.isPaused = true;
        Host.Run(2);
        GM.isPaused = false;
        Win();
        var events = UnityEngine.Analytics.Analytics.Events;
        // The win sends exactly one event, named after level 2.
        Assert.Equal("Level: 2 completed", Assert.Single(events).Key);
        var level = events[0].Value;
        // Values are read by key: 2 deaths, 1 small bomb and 0 grapples.
        Assert.Equal(new object[] { 2, 1, 0 }, new[] { "Death count", "Small Bomb amount", "Grapple amount" }.Select(k => level[k]));
        Assert.InRange((float)level["Time spent"], 1, 3.5f); // the 2 s paused do not count

        survey.SurveySubmission();
        // Submitting sends one Survey event per toggle that is on, with its label as the answer,
        // and hides the survey.
        Assert.Equal(new[] { "Easy", "Hard" }, events.Where(e => e.Key == "Survey").Select(e => e.Value["Answer"]));
        Assert.Equal(0, survey.GetComponent<CanvasGroup>().alpha);
        // Reloading with the ShortSurvey value that the submission saved builds a survey that
        // starts hidden.
        Load(2, ("ShortSurvey", PlayerPrefs.GetInt("ShortSurvey")));
        CanvasGroup again = Survey().GetComponent<CanvasGroup>();
        // It is hidden, not interactable and lets raycasts through, so this profile is not offered
        // the survey again.
        Assert.False(again.alpha > 0 || again.interactable || again.blocksRaycasts);
        Assert.Empty(Host.Exceptions);
    }
}
