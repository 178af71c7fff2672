using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using T = Tool.ToolTypes;

public class ProgressionAndShopTests
{
    // Loads a scene of the example with these saved ints, as a restart with that profile.
    static void Load(int scene = 2, params (string key, int value)[] saved)
    {
        Host.Reset();
        Level.Register();
        foreach (var s in saved) PlayerPrefs.SetInt(s.key, s.value);
        Host.LoadFirstScene(scene);
        Input.mousePosition = Camera.main.WorldToScreenPoint(Level.BeaconSpot);
        Host.Run(0.1f);
    }

    // Wins scene 2 with the default run and presses Continue.
    static void WinAndContinue()
    {
        Play.Beacon();
        Play.Do("select SmallBomb", Play.At(Level.BombSpot), "key B", "wait 3", "button Continue_Button", "wait 0.1");
    }

    static T[] Types(System.Collections.Generic.List<Tool> tools) => tools.Select(t => t.type).ToArray();
    static F Field<F>(object o, string name) =>
        (F)o.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);
    static AudioSource Sfx => AudioManager.instance.sfxSource;

    [Fact]
    public void SavedFlagsSortTheToolsAndProgressLoads()
    {
        Load(2, ("mediumBomb", 1), ("largeBomb", 0), ("rocket", 7), ("MetaData", 80));
        ToolManager tm = ToolManager.instance;
        Assert.Equal(new[] { T.SmallBomb, T.MediumBomb }, Types(tm.unlockedTools));
        Assert.Equal(12, tm.lockedTools.Count);
        Assert.Equal(80, ProgressManager.instance.metaData);
        Assert.Equal(1, ProgressManager.instance.farthestLevel);

        // Another value keeps the Inspector setting; 0 locks whatever it says; the small bomb has no key.
        tm.rocket = true; tm.grapple = true; tm.smallBomb = false;
        PlayerPrefs.SetInt("grapple", 0);
        PlayerPrefs.SetInt("smallBomb", 1);
        tm.InitTools();
        Assert.Equal(new[] { T.MediumBomb, T.Rocket }, Types(tm.unlockedTools));
        Assert.Contains(T.SmallBomb, Types(tm.lockedTools));

        Host.Set(tm, "debugging", true);
        tm.InitTools();
        Assert.Equal(new[] { T.SmallBomb, T.MediumBomb, T.WarpZone, T.Grapple, T.HotAirBalloon, T.SupportPole }, Types(tm.unlockedTools));
        Assert.Empty(tm.lockedTools);
    }

    [Fact]
    public void UnlockNewToolSetsAndSavesOnlyTypesWithACase()
    {
        Load(2, ("FarthestLevel", 4));
        Assert.Equal(4, ProgressManager.instance.farthestLevel);
        ProgressManager.instance.UnlockNewTool(Level.Tools[T.WarpZone]);
        Assert.True(ToolManager.instance.warpZone);
        Assert.Equal(1, PlayerPrefs.GetInt("warpZone"));
        foreach (T t in new[] { T.Beacon, T.SmallBomb, T.ForcefieldWall })
            ProgressManager.instance.UnlockNewTool(Level.Tools[t]);
        Assert.False(PlayerPrefs.HasKey("smallBomb") || PlayerPrefs.HasKey("forcefieldWall") || PlayerPrefs.HasKey("beacon"));
        Assert.False(ToolManager.instance.forcefieldWall);
    }

    [Fact]
    public void TheBufferUnlocksTheToolShowsItsPanelAndLeadsToTheNextLevel()
    {
        Load();
        WinAndContinue();
        Assert.NotNull(GameObject.Find("Tutorial cube 1"));
        Assert.Equal(0, PointSystem.instance.uiCanvas.GetComponent<CanvasGroup>().alpha);
        Assert.False(AudioManager.instance.musicSource.isPlaying);
        Assert.Null(GameObject.Find("Unlock Canvas(Clone)"));

        Host.Run(2);
        GameObject bar = GameObject.Find("Unlock Canvas(Clone)/Unlock panel/Tool list/Tool bar(Clone)");
        Assert.Same(Level.Tools[T.MediumBomb].sprite, bar.transform.Find("Icon_Tool").GetComponent<Image>().sprite);
        Assert.Equal("MediumBomb", bar.transform.Find("Tool_Name").GetComponent<Text>().text);
        Assert.Equal("Unlock", Sfx.Played.Last().name);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<ToolsButton>(), b => b.toolAsset.type == T.MediumBomb);

        GameObject next = Field<GameObject>(UnityEngine.Object.FindObjectOfType<NewToolSceneManager>(), "canvasToActivate");
        Assert.False(next.activeSelf);
        Play.Do(Play.At(Vector3.zero));
        Assert.True(next.activeSelf);
        Play.Do("button Next Level", "wait 0.1");
        Assert.Equal(4, SceneManager.GetActiveScene().buildIndex);
        Assert.Contains("Day 1", AudioManager.instance.musicSource.Played.Select(c => c.name)); // before the level's own theme
        Assert.Equal(4, PlayerPrefs.GetInt("FarthestLevel"));
        Assert.Empty(Host.Exceptions);
    }

    // The unlock panel comes 2 s into the buffer; a click then shows Next Level, which is pressed.
    static GameObject UnlockClickNext()
    {
        Host.Run(2);
        GameObject panel = GameObject.Find("Unlock Canvas(Clone)/Unlock panel/Tool list");
        Play.Do(Play.At(Vector3.zero), "button Next Level", "wait 0.1");
        return panel;
    }

    [Fact]
    public void WithoutAQueuedToolTheBufferStillLeadsOn()
    {
        Load(2, ("FarthestLevel", 3)); // level 2 was already won
        WinAndContinue();
        Assert.Equal("Buffer", SceneManager.GetActiveScene().name);
        Assert.Null(GameManager.instance.toolTounlock);
        Assert.Null(GameObject.Find("Tutorial cube 1"));
        Assert.False(PlayerPrefs.HasKey("mediumBomb"));
        Assert.Equal(3, PlayerPrefs.GetInt("FarthestLevel"));
        GameObject list = UnlockClickNext();
        Assert.Equal(0, list.transform.childCount);
        Assert.DoesNotContain("Unlock", Sfx.Played.Select(c => c.name));
        Assert.Equal(4, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(4, PlayerPrefs.GetInt("FarthestLevel"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void NextLevelNeverLowersTheFarthestLevelAndLoadMenuLoadsSceneOne()
    {
        Load(3, ("FarthestLevel", 9));
        UnlockClickNext();
        Assert.Equal("Level 2", SceneManager.GetActiveScene().name);
        Assert.Equal(9, PlayerPrefs.GetInt("FarthestLevel"));
        GameManager.instance.LoadMenu();
        Host.Frame();
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Empty(Host.Exceptions);
    }

    static ToolsButton[] Buttons() => UnityEngine.Object.FindObjectsOfType<ToolsButton>();
    static ToolsButton Button(T t) => Buttons().First(b => b.toolAsset.type == t);
    static string Selected => EventSystem.current.currentSelectedGameObject?.GetComponentInChildren<ToolsButton>()?.toolAsset.type.ToString();

    [Fact]
    public void TheToolbarShowsTheBeaconUntilOneIsPlacedThenTheUnlockedTools()
    {
        Load(2, ("mediumBomb", 1));
        Assert.Equal(new[] { T.Beacon }, Buttons().Select(b => b.toolAsset.type));
        Assert.Equal("Beacon", Selected);
        Assert.Equal(T.Beacon, GameManager.instance.selectedTool.type);
        Play.Beacon();
        Assert.Equal(new[] { T.SmallBomb, T.MediumBomb }, Buttons().Select(b => b.toolAsset.type));
        Assert.Equal("SmallBomb", Selected);
        Assert.Equal(T.SmallBomb, GameManager.instance.selectedTool.type);
        Play.Do("select MediumBomb", Play.At(Level.BombSpot));
        Assert.Equal("MediumBomb", Selected);
        Assert.NotNull(GameObject.Find("MediumBomb(Clone)"));
        Assert.Null(GameObject.Find("SmallBomb(Clone)"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AButtonShowsItsAmountAndIsDisabledAtZero()
    {
        Load(2, ("supportPole", 1));
        Play.Do(Play.At(Level.BeaconSpot), "wait 0.1");
        TextMeshProUGUI amount = Button(T.SmallBomb).toolAmount;
        Assert.Equal("3", amount.text);
        PointSystem.instance.bombsAmount = 99;
        Host.Frame();
        Assert.Equal("-", amount.text);
        PointSystem.instance.bombsAmount = 1;
        Play.Do(Play.At(Level.BombSpot), "wait 0.1");
        Assert.Equal("0", amount.text);
        Assert.False(Button(T.SmallBomb).GetComponent<Button>().interactable);
        Assert.Null(GameManager.instance.selectedTool);

        // A half-placed support pole keeps its selection at 0; finishing it drops the selection.
        Play.Do("select SupportPole", "click 2 0 -3");
        Assert.False(Button(T.SupportPole).GetComponent<Button>().interactable);
        Assert.Equal(T.SupportPole, GameManager.instance.selectedTool.type);
        Play.Do("click 2 0 -5", "wait 0.1");
        Assert.True(UnityEngine.Object.FindObjectOfType<SupportPole>().placed);
        Assert.Null(GameManager.instance.selectedTool);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void HoveringAButtonFillsTheSharedInfoPanelAndExitPutsItBack()
    {
        Load();
        CanvasGroup info = GameObject.Find("Canvas Tool Info").GetComponent<CanvasGroup>();
        Transform panel = GameObject.Find("Panel_Tool_Info").transform;
        ToolsButton beacon = Button(T.Beacon);
        Assert.Equal(0, info.alpha);
        beacon.OnPointerEnter();
        Assert.Equal(1, info.alpha);
        Assert.Equal(beacon.transform.position.y + 150, panel.position.y);
        Assert.False(GameObject.Find("_Tool function").GetComponent<Image>().enabled);
        beacon.OnPointerExit();
        Assert.Equal(0, info.alpha);
        Assert.Equal(200, panel.position.y);

        Play.Do(Play.At(Level.BeaconSpot), "wait 0.1");
        Button(T.SmallBomb).OnPointerEnter();
        Tool sb = Level.Tools[T.SmallBomb];
        Assert.Equal(new[] { sb.iconName, sb.description, sb.tooltip },
            new[] { "_Tool Name", "_Tool Info", "_Tool Inputs" }.Select(n => GameObject.Find(n).GetComponent<TextMeshProUGUI>().text));
        Assert.True(GameObject.Find("_Tool function").GetComponent<Image>().enabled);
        Assert.Equal(200, panel.position.y);
    }

    // A ToolBarGUI with its six slots (bomb, warp, grapple, hab, support, scaler), all hidden.
    static Transform ToolBar()
    {
        GameObject bar = null;
        Host.Build(() =>
        {
            bar = new GameObject("Tool Bar GUI");
            foreach (string n in new[] { "Bomb", "Warp", "Grapple", "Hab", "Support", "Scaler" })
            {
                var slot = new GameObject(n);
                slot.transform.SetParent(bar.transform);
                new GameObject("Amount").AddComponent<TextMeshProUGUI>().transform.SetParent(slot.transform);
                slot.SetActive(false);
            }
            bar.AddComponent<ToolBarGUI>();
        });
        Host.Run(0.1f);
        return bar.transform;
    }

    [Fact]
    public void ToolBarGuiShowsTheSlotsWithAStartingAmountAndHidesAllOnDay()
    {
        Load();
        PointSystem.instance.initBombsAmount = 4;
        PointSystem.instance.initGrappleAmount = 0;
        Transform bar = ToolBar();
        Assert.Equal(new[] { true, true, false, true, true, true }, bar.Cast<Transform>().Select(c => c.gameObject.activeSelf));
        Assert.Equal("4", bar.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.Equal("1", bar.GetChild(5).GetComponentInChildren<TextMeshProUGUI>().text);

        GameManager.instance.currentTheme = GameManager.Theme.P1Day;
        Assert.All(ToolBar().Cast<Transform>(), c => Assert.False(c.gameObject.activeSelf));
    }

    static GameObject Child(string name, GameObject parent, params Type[] types)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent.transform);
        foreach (Type t in types) g.AddComponent(t);
        return g;
    }

    [Fact]
    public void ToolsHelpListsTheUnlockedToolsAndPlaysTheChosenOnesVideoInALoop()
    {
        Load(2, ("mediumBomb", 1));
        GameObject help = null, prefab = Host.Prefab("Help Button");
        prefab.AddComponent<Image>(); prefab.AddComponent<Button>();
        Child("Icon", prefab, typeof(Image));
        Host.Build(() =>
        {
            help = Child("Tools Help", null, typeof(Canvas));
            Child("Panel With all tools", help);
            Child("_ToolName", help, typeof(TextMeshProUGUI));
            Child("_Description", help, typeof(TextMeshProUGUI));
            Child("_Video", help, typeof(VideoPlayer), typeof(PlayVideoLoop));
            Host.Set(help.AddComponent<ToolsHelp>(), "toolsHelpPrefab", prefab);
        });
        Host.Run(0.1f);
        Transform panel = help.transform.Find("Panel With all tools");
        Assert.Equal(new[] { "SmallBomb", "MediumBomb" }, panel.Cast<Transform>().Select(b => b.GetChild(0).GetComponent<Image>().sprite.name));
        string Text(string n) => GameObject.Find(n).GetComponent<TextMeshProUGUI>().text;
        VideoPlayer video = GameObject.Find("_Video").GetComponent<VideoPlayer>();
        Assert.Equal("SmallBomb", Text("_ToolName"));
        Assert.Same(Level.Tools[T.SmallBomb].video, video.clip);
        Assert.True(video.isPlaying);

        panel.GetChild(1).GetComponent<Button>().Press();
        Assert.Equal(new[] { "MediumBomb", "The mediumbomb." }, new[] { Text("_ToolName"), Text("_Description") });
        Assert.Same(Level.Tools[T.MediumBomb].video, video.clip);
        Host.Run(5); // longer than the 4 s clip
        Assert.True(video.isPlaying);

        help.GetComponent<ToolsHelp>().Back();
        Host.Frame();
        Assert.True(help == null);
        Assert.Empty(Host.Exceptions);
    }

    // The menu's hat socket (holding the default hat) and two shop items: hat 1 for 50 MD, hat 2 for 100 MD.
    static (Transform socket, Button[] items) Shop()
    {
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
                GameObject item = Child("Item " + (i + 1), menu, typeof(Image), typeof(Button));
                Child("Price", item, typeof(TextMeshProUGUI));
                PurchasableItems p = item.AddComponent<PurchasableItems>();
                var fields = new (string, object)[] { ("itemSavePrefix", "hat"), ("itemPrefab", Level.Hats[i + 1]),
                    ("panel", menu.GetComponent<CustomizationMenu>()), ("costForThisItem", 50 * (i + 1)),
                    ("confirmationCanvas", confirm), ("buySound", new AudioClip("Buy")), ("equipSounds", new[] { new AudioClip("Equip") }) };
                foreach (var (f, v) in fields) Host.Set(p, f, v);
                (items[i] = item.GetComponent<Button>()).onClick.AddListener(p.ClickOnItem);
            }
        });
        Host.Frame();
        return (socket, items);
    }

    [Fact]
    public void TheHatShopSellsThroughTheConfirmationAndEquipsBoughtHats()
    {
        Load(2, ("MetaData", 60));
        PlayerPrefs.SetString("hat2", "bought"); // bought in an earlier run
        var (socket, items) = Shop();
        GameObject Price(int i) => items[i].transform.GetChild(0).gameObject;
        Assert.Equal("50 MD", Price(0).GetComponent<TextMeshProUGUI>().text);
        Assert.True(Price(0).activeSelf);
        Assert.False(Price(1).activeSelf);
        Assert.True(items[0].interactable);
        Assert.True(items[1].interactable, "bought, though 60 < 100");

        items[0].Press();
        Play.Do("button No", "wait 0.1");
        Assert.Null(GameObject.Find("Confirmation Canvas(Clone)"));
        Assert.Equal(60, ProgressManager.instance.metaData);
        Assert.False(PlayerPrefs.HasKey("hat1"));
        Assert.True(Price(0).activeSelf);

        items[0].Press();
        Play.Do("button Yes", "wait 0.1");
        Assert.Equal(10, ProgressManager.instance.metaData);
        Assert.Equal(10, PlayerPrefs.GetInt("MetaData"));
        Assert.Equal("bought", PlayerPrefs.GetString("hat1"));
        Assert.False(Price(0).activeSelf);
        Assert.Equal("Buy", Sfx.Played.Last().name);
        Assert.True(items[0].interactable, "bought, though 10 < 50");

        items[0].Press();
        Host.Frame();
        Assert.Equal("Equip", Sfx.Played.Last().name);
        Assert.Equal(new[] { "Hat 1(Clone)" }, socket.Cast<Transform>().Select(c => c.name));
        items[1].Press();
        Host.Frame();
        Assert.Equal(new[] { "Hat 2(Clone)" }, socket.Cast<Transform>().Select(c => c.name));
        Assert.Equal(2, PlayerPrefs.GetInt("hatID"));

        // A level puts the saved hat on Baro's head; a fresh shop finds both hats bought.
        Load(2, ("hatID", 2), ("MetaData", 0));
        Assert.Equal("Hat 2(Clone)", GameObject.Find("Baro/Head").transform.GetChild(0).name);
        PlayerPrefs.SetString("hat1", "bought");
        items = Shop().items;
        Assert.False(items[0].transform.GetChild(0).gameObject.activeSelf);
        Assert.False(items[1].interactable);
        Assert.Empty(Host.Exceptions);
    }
}
