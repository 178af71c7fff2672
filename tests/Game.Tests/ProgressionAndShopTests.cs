using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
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
}
