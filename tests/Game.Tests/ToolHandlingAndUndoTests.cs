using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ToolHandlingAndUndoTests
{
    static readonly Vector3 Away = new Vector3(-1.5f, 0, -4);

    // The level, with these tools unlocked as a saved game would have them, and the beacon placed.
    static void Load(params string[] unlocked)
    {
        Host.Reset();
        global::Level.Register();
        foreach (string key in unlocked) PlayerPrefs.SetInt(key, 1);
        Host.LoadFirstScene(2);
        Mouse(global::Level.BeaconSpot);
        Play.Beacon();
    }

    // ... and one small bomb placed at BombSpot, the mouse still on it.
    static GameObject Bomb(params string[] unlocked)
    {
        Load(unlocked);
        Play.Do("select SmallBomb", Play.At(global::Level.BombSpot));
        return GameManager.instance.bombs.Last();
    }

    static void Mouse(Vector3 p)
    {
        Input.mousePosition = Camera.main.WorldToScreenPoint(p);
        Host.Frame();
    }

    static GameObject Panel() => GameObject.Find("Tool Settings(Clone)");

    [Fact]
    public void HoveringAPlacedToolShowsItsCanvasAndStopsPlacingUntilTheMouseLeaves()
    {
        GameObject bomb = Bomb();
        Host.Frame();
        Assert.Equal(9, bomb.layer);
        Assert.NotNull(bomb.transform.Find("Canvas_Tool_UX(Clone)"));
        Assert.False(GameManager.instance.placing);
        Mouse(Away);
        Host.Frame();
        Assert.True(GameManager.instance.placing);
        Assert.NotEqual(9, bomb.layer);
        Assert.Null(bomb.transform.Find("Canvas_Tool_UX(Clone)"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ClickingAToolOpensItsSettingsAndDoneASecondClickOrAClickElsewhereCloseThem()
    {
        GameObject bomb = Bomb();
        GameManager gm = GameManager.instance;
        Play.Do(Play.At(global::Level.BombSpot));
        Assert.True(gm.clicked);
        Assert.Same(bomb, gm.currentClickedObj);
        ToolsSetting ts = Panel().GetComponent<ToolsSetting>();
        Assert.Equal("SmallBomb", ts.textName.text);
        Assert.Equal(500, ts.powerSlider.value);
        Assert.True(ts.delaySlider.interactable);
        Assert.Equal("Power: 500.0", ts.powertext.text);

        ts.Exit();
        Host.Run(1);
        float faded = ts.GetComponent<CanvasGroup>().alpha;
        Assert.InRange(faded, 0.2f, 0.5f);
        ts.Hover();
        Assert.Equal(1, ts.GetComponent<CanvasGroup>().alpha);

        Play.Do("button Done");
        Assert.False(gm.clicked);
        Assert.Null(gm.currentClickedObj);
        Assert.Null(Panel());

        Play.Do(Play.At(global::Level.BombSpot), "wait 0.2", Play.At(global::Level.BombSpot));
        Assert.False(gm.clicked);
        Assert.Null(Panel());

        Play.Do(Play.At(global::Level.BombSpot), "wait 0.2");
        EventSystem.PointerOverUI = true;
        Play.Do(Play.At(Away));
        Assert.True(gm.clicked);
        EventSystem.PointerOverUI = false;
        Play.Do(Play.At(Away));
        Assert.False(gm.clicked);
        Assert.Null(Panel());
        Assert.Single(gm.bombs);
        Assert.Equal(2, PointSystem.instance.bombsAmount);

        Play.Do(Play.At(global::Level.BombSpot), "button Delete");
        Assert.False(bomb.GetComponent<BombBase>().enabled);
        Assert.Equal(3, PointSystem.instance.bombsAmount);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ARightClickOnAToolDeletesItRefundsItAndKeepsItForUndo()
    {
        GameObject bomb = Bomb();
        // Pressed elsewhere and released over it, or pressed over it and released after leaving it: kept.
        foreach (Vector3 p in new[] { Away, global::Level.BombSpot })
        {
            Mouse(p);
            Input.SetMouseButton(1, true);
            Host.Frame();
            Mouse(Away + global::Level.BombSpot - p);
            Mouse(global::Level.BombSpot);
            Input.SetMouseButton(1, false);
            Host.Frame();
        }
        Assert.True(bomb.GetComponent<BombBase>().enabled);
        Play.Do("wait 2", Play.At(global::Level.BombSpot, "rclick"));
        Assert.Equal(3, PointSystem.instance.bombsAmount);
        Assert.Contains(Object.FindObjectsOfType<SpendingUI>(), s => s.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == "+1");
        Assert.Equal("Delete", AudioManager.instance.sfxSource.Played.Last().name);
        Assert.True(bomb != null);
        Assert.False(bomb.GetComponent<MeshRenderer>().enabled);
        Assert.Same(bomb.GetComponent<UndoSystem_Bombs>(), UndoManager.instance.scriptToUndo);
        Play.Do(Play.At(Away));
        Assert.NotSame(bomb, Assert.Single(GameManager.instance.bombs));
        Assert.Empty(Host.Exceptions);
    }

    static GameObject Cube(string name) => GameObject.Find(name);
    static readonly Vector3 CubeA = new Vector3(0, 1, 0), CubeB = new Vector3(1.2f, 1, 0), Bad = new Vector3(-7, 1, 0);

    [Fact]
    public void TrashAllRefundsUnusedToolsAndDestroysThemTheBalloonWholeAndTheWarpZoneUnlinked()
    {
        GameObject bomb = Bomb("hotAirBalloon", "warpZone");
        PointSystem ps = PointSystem.instance;
        Play.Do("select HotAirBalloon", Play.At(Bad), "hold H 0.1", "select WarpZone", Play.At(Away), Play.At(Away), Play.At(CubeA), Play.At(CubeB));
        HotAirBalloon hab = Object.FindObjectOfType<HotAirBalloon>();
        WarpZone wz = Object.FindObjectOfType<WarpZone>();
        Assert.Equal(2, wz.attachedObj.Count);
        Assert.Equal(0, ps.warpAmount);
        foreach (ToolBase t in new ToolBase[] { bomb.GetComponent<BombBase>(), hab, wz }) t.TrashAll();
        Host.Frame();
        Assert.Equal(3, ps.bombsAmount);
        Assert.Equal(0, ps.habAmount);
        Assert.Equal(1, ps.warpAmount);
        Assert.True(bomb == null && wz == null && hab == null);
        Assert.Null(GameObject.Find("HotAirBalloon(Clone)"));
        Assert.Null(Cube("Data cube A").GetComponent<FixedJoint>());
        Assert.Null(Cube("Data cube A").GetComponent<WarpedObject>());
        Assert.False(Cube("Data cube A").transform.GetChild(2).gameObject.activeSelf);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void EachEnabledPlacedToolCountsOncePerType()
    {
        GameObject bomb = Bomb("hotAirBalloon");
        Play.Do(Play.At(Away), "select HotAirBalloon", Play.At(Bad));
        ToolAmountTracker t = ToolAmountTracker.instance;
        Assert.Equal(2, t.smallBombAmount);
        Assert.Equal(1, t.habAmount);
        Play.Do(Play.At(global::Level.BombSpot, "rclick"));
        Assert.Equal(1, t.smallBombAmount);
        UndoManager.instance.UndoAction();
        Assert.Equal(2, t.smallBombAmount);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void UndoAfterTheWinBringsBackBodiesTheBombScoreAndCubes()
    {
        GameObject bomb = Bomb();
        GameObject a = Cube("Data cube A");
        Vector3 at = a.transform.position;
        Play.Do("key B", "wait 3");
        Assert.True(PointSystem.instance.won);
        a.GetComponent<Light>().enabled = false;
        UndoManager.instance.UndoAction();
        Assert.Equal(at, a.transform.position);
        Assert.Equal(Vector3.zero, a.GetComponent<Rigidbody>().velocity);
        Assert.Equal("Good", a.tag);
        Assert.True(a.GetComponent<Light>().enabled);
        BombBase b = bomb.GetComponent<BombBase>();
        Assert.False(b.done || b.play);
        Assert.True(bomb.GetComponent<MeshRenderer>().enabled && bomb.GetComponent<BoxCollider>().enabled);
        Assert.Equal(0, PointSystem.instance.score);
        Assert.False(PointSystem.instance.won);
        Play.Do("wait 1", "key B", "wait 3");
        Assert.Equal(2, PointSystem.instance.score);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void UndoAfterBarosDeathRevivesHimWithHisFuel()
    {
        Play.Level();
        Play.Beacon();
        Play.Do("select SmallBomb", Play.At(global::Level.BaroStart + new Vector3(1.5f, 0, 0)));
        Baro baro = GameManager.instance.baro;
        Input.SetKey(KeyCode.B, true);
        Host.Frame();
        Input.SetKey(KeyCode.B, false);
        float fuel = baro.energy;
        Play.Do("wait 2");
        Assert.True(PointSystem.instance.baroDied);
        Assert.NotEqual(fuel, baro.energy, 0.5f);
        Play.Do("button Undo Button");
        Assert.False(PointSystem.instance.baroDied);
        Assert.Equal(fuel, baro.energy, 0.5f);
        Assert.True(baro.GetComponent<CapsuleCollider>().enabled && baro.GetComponent<Animator>().enabled);
        Assert.False(baro.GetComponent<Rigidbody>().isKinematic);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void UndoBringsBackTheLastDeletedToolChargedWithItsLinksAndDestroysTheOthers()
    {
        GameObject bomb = Bomb("warpZone");
        PointSystem ps = PointSystem.instance;
        Play.Do("select WarpZone", Play.At(Away), Play.At(Away), Play.At(CubeA), Play.At(CubeB), "button Done");
        WarpZone wz = Object.FindObjectOfType<WarpZone>();
        Play.Do(Play.At(global::Level.BombSpot, "rclick"), Play.At(Away, "rclick"));
        Assert.Equal(1, ps.warpAmount);
        Assert.Null(Cube("Data cube B").GetComponent<FixedJoint>());
        UndoManager.instance.UndoAction();
        Host.Frame();
        Assert.True(bomb == null);
        Assert.Equal(0, ps.warpAmount);
        Assert.True(wz.enabled && wz.GetComponent<MeshRenderer>().enabled);
        Assert.Equal(2, wz.attachedObj.Count);
        Assert.NotNull(wz.attachedObj[0].GetComponent<FixedJoint>());
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void WithoutABeaconUndoDoesNothing()
    {
        Play.Level();
        GameObject a = Cube("Data cube A");
        GameManager.instance.Save();
        a.transform.position = Away;
        UndoManager.instance.UndoAction();
        Assert.Equal(Away, a.transform.position);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void UndoRebuildsGrappleSupportPoleAndBalloonJointsAfterAPhysicsStep()
    {
        Load("grapple", "supportPole", "hotAirBalloon");
        Host.Build(() => { var c = new GameObject("Crate"); c.AddComponent<BoxCollider>(); c.AddComponent<Rigidbody>().isKinematic = true; c.transform.position = new Vector3(0, 2.5f, -2); });
        Play.Do("select SmallBomb", Play.At(new Vector3(-8, 0, -6)), "select HotAirBalloon", Play.At(Bad), "select SupportPole", Play.At(new Vector3(-2, 0, -3)),
            Play.At(new Vector3(-2, 0, -1.5f)), "select Grapple", Play.At(CubeA), Play.At(new Vector3(0, 2, -2)));
        GameManager gm = GameManager.instance;
        Transform g = gm.grapples[0].transform, hab = gm.hotAirBallons[0].transform, sp = gm.supportPoles[0].transform;
        float reel = g.GetComponent<SpringJoint>().minDistance;
        Play.Do("key B", "hold G 0.5", "hold H 0.5");
        Assert.True(g.GetComponent<SpringJoint>().minDistance < reel);
        UndoManager.instance.UndoAction();
        Assert.Equal(reel, g.GetComponent<SpringJoint>().minDistance);
        Assert.True(hab.GetChild(0).GetComponent<Rigidbody>().isKinematic);
        Host.Frame();
        Assert.False(hab.GetChild(0).GetComponent<Rigidbody>().isKinematic);
        Assert.Same(Cube("Corrupted cube").GetComponent<Rigidbody>(), hab.GetChild(1).GetComponent<FixedJoint>().connectedBody);
        Assert.Same(GameObject.Find("Crate").GetComponent<Rigidbody>(), g.GetChild(1).GetComponents<FixedJoint>().Last().connectedBody);
        Assert.Same(Cube("Data cube A").GetComponent<Rigidbody>(), g.GetComponents<FixedJoint>().Last().connectedBody);
        Assert.Equal(2, sp.GetChild(0).GetComponents<FixedJoint>().Length);
        Assert.Empty(Host.Exceptions);

        // A grapple with its base only (no spring yet) is undone with the rest.
        Load("grapple");
        Play.Do("select Grapple", Play.At(CubeA));
        GameManager.instance.Save();
        Cube("Data cube B").transform.position = Away;
        UndoManager.instance.UndoAction();
        Host.Frame();
        Assert.NotEqual(Away, Cube("Data cube B").transform.position);
        Assert.Empty(Host.Exceptions);
    }
}
