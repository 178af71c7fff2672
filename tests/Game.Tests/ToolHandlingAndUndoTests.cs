/*
 * Covers how placed tools are hovered, selected, deleted, refunded and trashed, and how undo
 * restores bodies, joints, counters and devices after a run. Load starts a saved game with given
 * tools unlocked and the beacon placed, and Bomb adds one small bomb at BombSpot. Undo restores
 * the state saved when key B started the level, and a tool deleted last comes back charged.
 * Helpers move the mouse from world points, build extra objects with local positions, and check
 * whether a tool is shown.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Level;
using static Play;
using static Xunit.Assert;

public class ToolHandlingAndUndoTests
{
    static readonly Vector3 Away = new Vector3(-1.5f, 0, -4);

    // The level, with these tools unlocked as a saved game would have them, and the beacon placed.
    static void Load(params string[] unlocked)
    {
        // Host.Reset runs before the keys are set, so each load starts from empty prefs holding
        // only these unlocks.
        Host.Reset();
        Register();
        foreach (string key in unlocked) PlayerPrefs.SetInt(key, 1);
        Host.LoadFirstScene(2);
        Mouse(BeaconSpot);
        // The mouse is moved first, so the beacon goes at BeaconSpot.
        Play.Beacon();
    }

    // ... and one small bomb placed at BombSpot, the mouse still on it.
    static GameObject Bomb(params string[] unlocked)
    {
        Load(unlocked);
        Do("select SmallBomb", At(BombSpot));
        return Gm.bombs.Last();
    }

    static void Mouse(Vector3 p)
    {
        // Converts the world point to a screen point, then runs a frame so hover and placement
        // code see it.
        Input.mousePosition = Camera.main.WorldToScreenPoint(p);
        Host.Frame();
    }

    static GameManager Gm => GameManager.instance;
    static PointSystem Ps => PointSystem.instance;
    static void Undo() => UndoManager.instance.UndoAction();
    static void NoErrors() => Empty(Host.Exceptions);

    /// <summary>
    /// Presses B for one frame and releases it with no frame after, so the release takes effect on
    /// the next step.
    /// </summary>
    static void KeyB() { Input.SetKey(KeyCode.B, true); Host.Frame(); Input.SetKey(KeyCode.B, false); }

    static GameObject Go(string n, Transform p, Vector3 at = default, params System.Type[] t)
    {
        var g = new GameObject(n, t);
        g.transform.SetParent(p, false);
        // Unlike the other Go helper, this one sets localPosition, so `at` is relative to the
        // parent.
        g.transform.localPosition = at;
        return g;
    }

    // Its renderer and collider on, or its child i active.
    static bool Shown(Component c) => c.GetComponent<MeshRenderer>().enabled && c.GetComponent<Collider>().enabled;
    /// <summary>
    /// Whether child i of the object is active.
    /// </summary>
    static bool Shown(Component c, int i) => c.transform.GetChild(i).gameObject.activeSelf;
    static Rigidbody Rb(GameObject g) => g.GetComponent<Rigidbody>();
    static Rigidbody Rb(Component c) => Rb(c.gameObject);
    static Rigidbody Body(string cube) => Rb(Cube(cube));

    /// <summary>
    /// The axes stay set until Walk is called again with zeros.
    /// </summary>
    static void Walk(float h, float v) { Input.SetAxis("Horizontal", h); Input.SetAxis("Vertical", v); }

    static GameObject Panel() => GameObject.Find("Tool Settings(Clone)");

    [Fact]
    public void HoveringAPlacedToolShowsItsCanvasAndStopsPlacingUntilTheMouseLeaves()
    {
        var bomb = Bomb();
        Host.Frame();
        // While hovered, the bomb is on layer 9 and shows its tool canvas, and placing is off.
        Equal(9, bomb.layer);
        NotNull(bomb.transform.Find("Canvas_Tool_UX(Clone)"));
        False(Gm.placing);
        Mouse(Away);
        Host.Frame();
        // When the mouse leaves, placing resumes and the layer and canvas go back.
        True(Gm.placing);
        NotEqual(9, bomb.layer);
        Null(bomb.transform.Find("Canvas_Tool_UX(Clone)"));
        NoErrors();
    }

    [Fact]
    public void ClickingAToolOpensItsSettingsAndDoneASecondClickOrAClickElsewhereCloseThem()
    {
        var bomb = Bomb();
        Do(At(BombSpot));
        True(Gm.clicked);
        Same(bomb, Gm.currentClickedObj);
        var ts = Panel().GetComponent<ToolsSetting>();
        Equal("SmallBomb", ts.textName.text);
        // A new bomb opens with power 500 and an adjustable delay.
        Equal(500, ts.powerSlider.value);
        True(ts.delaySlider.interactable);
        Equal("Power: 500.0", ts.powertext.text);

        ts.Exit();
        Host.Run(1);
        // One second after Exit, the panel has faded to between 0.2 and 0.5 alpha; Hover puts it
        // straight back at 1.
        InRange(ts.GetComponent<CanvasGroup>().alpha, 0.2f, 0.5f);
        ts.Hover();
        Equal(1, ts.GetComponent<CanvasGroup>().alpha);

        Do("button Done");
        False(Gm.clicked);
        Null(Gm.currentClickedObj);
        Null(Panel());

        // Clicking the bomb and then clicking it again 0.2 s later closes the panel.
        Do(At(BombSpot), "wait 0.2", At(BombSpot));
        False(Gm.clicked);
        Null(Panel());

        Do(At(BombSpot), "wait 0.2");
        EventSystem.PointerOverUI = true;
        Do(At(Away));
        // A click while the pointer is over UI keeps the panel open, and the same click off the UI
        // closes it.
        True(Gm.clicked);
        EventSystem.PointerOverUI = false;
        Do(At(Away));
        False(Gm.clicked);
        Null(Panel());
        Single(Gm.bombs);
        // One bomb is placed and two of the three are left.
        Equal(2, Ps.bombsAmount);

        Do(At(BombSpot), "button Delete");
        False(bomb.GetComponent<BombBase>().enabled);
        // Delete disables the bomb and refunds it, bringing the count back to 3.
        Equal(3, Ps.bombsAmount);
        NoErrors();
    }

    [Fact]
    public void ARightClickOnAToolDeletesItRefundsItAndKeepsItForUndo()
    {
        var bomb = Bomb();
        // Pressed elsewhere and released over it, or pressed over it and released elsewhere: kept.
        foreach (Vector3 p in new[] { Away, BombSpot })
        {
            Mouse(p);
            Input.SetMouseButton(1, true);
            Host.Frame();
            // Away + BombSpot - p is the other of the two points, so each pass presses at p, moves
            // to the other point, then returns to the bomb before the release; neither pass
            // deletes.
            Mouse(Away + BombSpot - p);
            Mouse(BombSpot);
            Input.SetMouseButton(1, false);
            Host.Frame();
        }
        True(bomb.GetComponent<BombBase>().enabled);
        // After 2 s, a plain right-click on the bomb deletes it.
        Do("wait 2", At(BombSpot, "rclick"));
        Equal(3, Ps.bombsAmount);
        Contains(Object.FindObjectsOfType<SpendingUI>(), s => s.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == "+1");
        Equal("Delete", AudioManager.instance.sfxSource.Played.Last().name);
        True(bomb != null);
        False(bomb.GetComponent<MeshRenderer>().enabled);
        // The deleted bomb stays in the scene, hidden, as the object undo would restore.
        Same(bomb.GetComponent<UndoSystem_Bombs>(), UndoManager.instance.scriptToUndo);
        Do(At(Away));
        // The next click at Away leaves a single bomb in the list, and it is not the deleted one.
        NotSame(bomb, Single(Gm.bombs));

        // The beacon, a tool with no undo of its own, goes once it is refunded.
        Do(At(BeaconSpot + Vector3.up / 2, "rclick"), At(BeaconSpot + Vector3.up / 2, "rclick"));
        Null(GameObject.Find("Beacon(Clone)"));
        Equal(1, Ps.beaconAmount);
        NoErrors();
    }

    static GameObject Cube(string name) => GameObject.Find(name);
    static readonly Vector3 CubeA = new Vector3(0, 1, 0), CubeB = new Vector3(1.2f, 1, 0), Bad = new Vector3(-7, 1, 0);

    [Fact]
    public void TheTrashButtonRefundsUnusedToolsEmptiesTheirListsAndDestroysThemTheBalloonWholeAndTheWarpZoneUnlinked()
    {
        var bomb = Bomb("hotAirBalloon", "warpZone");
        // The balloon is placed on the corrupted cube and used briefly with H. The warp zone is
        // placed and then selected with two clicks at Away, and cubes A and B are linked.
        Do("select HotAirBalloon", At(Bad), "hold H 0.1", "select WarpZone", At(Away), At(Away), At(CubeA), At(CubeB));
        var hab = Object.FindObjectOfType<HotAirBalloon>();
        var wz = Object.FindObjectOfType<WarpZone>();
        Equal(2, wz.attachedObj.Count);
        Equal(0, Ps.warpAmount);
        Do("button Trash");
        Equal(3, Ps.bombsAmount);
        Equal(0, Ps.habAmount);
        // Trash refunds the bomb and the warp zone but not the used balloon, whose count stays 0.
        Equal(1, Ps.warpAmount);
        True(bomb == null && wz == null && hab == null);
        Empty(Gm.bombs.Concat(Gm.hotAirBallons).Concat(Gm.warpZones));
        NotNull(GameObject.Find("Beacon(Clone)"));
        Null(GameObject.Find("HotAirBalloon(Clone)"));
        var a = Cube("Data cube A");
        Null(a.GetComponent<FixedJoint>());
        Null(a.GetComponent<WarpedObject>());
        // The unlinked cube A loses its joint, its WarpedObject and its child 2 marker.
        False(Shown(a.transform, 2));
        NoErrors();
    }

    [Fact]
    public void EachEnabledPlacedToolCountsOncePerType()
    {
        var bomb = Bomb("hotAirBalloon");
        // The click at Away places a second bomb, and the balloon goes on the corrupted cube.
        Do(At(Away), "select HotAirBalloon", At(Bad));
        var t = ToolAmountTracker.instance;
        Equal(2, t.smallBombAmount);
        Equal(1, t.habAmount);
        Do(At(BombSpot, "rclick"));
        // Deleting one bomb lowers its count to 1, and undo raises it back to 2.
        Equal(1, t.smallBombAmount);
        Undo();
        Equal(2, t.smallBombAmount);
        NoErrors();
    }

    [Fact]
    public void UndoAfterTheWinBringsBackBodiesTheBombScoreAndCubes()
    {
        var bomb = Bomb();
        var a = Cube("Data cube A");
        Vector3 at = a.transform.position;
        // B starts the level, which saves the state, and the win comes 3 s later.
        Do("key B", "wait 3");
        True(Ps.won);
        // The light is turned off here to check that undo turns it back on.
        a.GetComponent<Light>().enabled = false;
        Undo();
        Equal(at, a.transform.position);
        Equal(Vector3.zero, Rb(a).velocity);
        Equal("Good", a.tag);
        True(a.GetComponent<Light>().enabled);
        var b = bomb.GetComponent<BombBase>();
        False(b.done || b.play);
        True(Shown(b));
        Equal(0, Ps.score);
        False(Ps.won);
        // After the undo, a second run scores 2 again.
        Do("wait 1", "key B", "wait 3");
        Equal(2, Ps.score);
        NoErrors();
    }

    [Fact]
    public void UndoAfterTwoBombsBringsBackBoth()
    {
        Bomb();
        // The second bomb is placed at Away before key B, and undo then makes both unused and
        // visible.
        Do(At(Away), "key B", "wait 3");
        Undo();
        Equal(2, Gm.bombs.Count(b => !b.GetComponent<BombBase>().done && Shown(b.transform)));
        NoErrors();
    }

    [Fact]
    public void UndoBringsBackTheLastDeletedToolChargedWithItsLinksAndDestroysTheOthers()
    {
        var bomb = Bomb("warpZone");
        Do("select WarpZone", At(Away), At(Away), At(CubeA), At(CubeB), "button Done");
        var wz = Object.FindObjectOfType<WarpZone>();
        // The bomb is deleted first and the zone second, which unlinks cube B.
        Do(At(BombSpot, "rclick"), At(Away, "rclick"));
        Equal(1, Ps.warpAmount);
        Null(Cube("Data cube B").GetComponent<FixedJoint>());
        Undo();
        Host.Frame();
        True(bomb == null);
        Equal(0, Ps.warpAmount);
        // Undo destroys the earlier deleted bomb and brings the zone back charged with both links.
        True(wz.enabled && wz.GetComponent<MeshRenderer>().enabled);
        Equal(2, wz.attachedObj.Count);
        NotNull(wz.attachedObj[0].GetComponent<FixedJoint>());
        NoErrors();
    }

    [Fact]
    public void WithoutABeaconUndoDoesNothing()
    {
        // Play.Level places no beacon, so the save and undo leave cube A where it was moved.
        Play.Level();
        var a = Cube("Data cube A");
        Gm.Save();
        a.transform.position = Away;
        Undo();
        Equal(Away, a.transform.position);
        NoErrors();
    }

    [Fact]
    public void UndoRebuildsGrappleSupportPoleAndBalloonJointsAfterAPhysicsStep()
    {
        Load("grapple", "supportPole", "hotAirBalloon");
        // A kinematic crate is the grapple hook's target.
        Host.Build(() => Rb(Go("Crate", null, new Vector3(0, 2.5f, 2), typeof(BoxCollider), typeof(Rigidbody))).isKinematic = true);
        Do("select SmallBomb", At(new Vector3(-8, 0, -6)), "select HotAirBalloon", At(Bad), "select SupportPole", At(new Vector3(-2, 0, -3)),
            At(new Vector3(-2, 0, -1.5f)), "select Grapple", At(CubeA), At(new Vector3(0, 2.5f, 1.5f)));
        Transform g = Gm.grapples[0].transform, hab = Gm.hotAirBallons[0].transform, sp = Gm.supportPoles[0].transform;
        float reel = g.GetComponent<SpringJoint>().minDistance;
        Do("key B", "hold G 0.5", "hold H 0.5");
        // Holding G shortens the spring, and undo sets it back to its length when saved.
        True(g.GetComponent<SpringJoint>().minDistance < reel);
        Undo();
        Equal(reel, g.GetComponent<SpringJoint>().minDistance);
        True(Rb(hab.GetChild(0)).isKinematic);
        Host.Frame();
        // The balloon's child 0 is kinematic right after undo and free after one frame, when its
        // joints are rebuilt.
        False(Rb(hab.GetChild(0)).isKinematic);
        Same(Body("Corrupted cube"), hab.GetChild(1).GetComponent<FixedJoint>().connectedBody);
        // After that frame, each rebuilt joint holds its body again: the balloon's on the
        // corrupted cube, the grapple's hook on the crate, the base on cube A, and the pole's
        // first support has two joints.
        Same(Body("Crate"), g.GetChild(1).GetComponents<FixedJoint>().Last().connectedBody);
        Same(Body("Data cube A"), g.GetComponents<FixedJoint>().Last().connectedBody);
        Equal(2, sp.GetChild(0).GetComponents<FixedJoint>().Length);
        NoErrors();

        // A grapple with its base only (no spring yet) is undone with the rest.
        Load("grapple");
        Do("select Grapple", At(CubeA));
        Gm.Save();
        Cube("Data cube B").transform.position = Away;
        Undo();
        Host.Frame();
        // A grapple with only its base placed still lets the rest of the saved state, such as cube
        // B's position, be restored.
        NotEqual(Away, Cube("Data cube B").transform.position);
        NoErrors();

        // So is one whose base stands on the ground, which has no body to save.
        Load("grapple");
        // Here the base goes on the ground and the hook on cube A's front, and undo runs with no
        // exception.
        Do("select Grapple", At(new Vector3(-2, 0, -3)), At(new Vector3(0, 0.5f, -0.5f)));
        Undo();
        Host.Frame();
        NoErrors();
    }

    [Fact]
    public void UndoMakesAFracturedStructureAndAMineWholeAndPutsAPlatformBack()
    {
        Load();
        var a = Body("Data cube A");
        // The structure holds cube A by a ConfigurableJoint, and its pieces start under an
        // inactive child 0.
        var q = Go("Quai", null, new Vector3(-1.5f, 0.5f, -1.5f), typeof(MeshRenderer), typeof(BoxCollider), typeof(Rigidbody), typeof(FractureObject), typeof(UndoSystem_Quai));
        q.AddComponent<ConfigurableJoint>().connectedBody = a;
        var piece = Go("Piece", Go("Pieces", q.transform).transform, default, typeof(BoxCollider), typeof(Rigidbody)).transform;
        piece.tag = "Fracture";
        q.transform.GetChild(0).gameObject.SetActive(false);
        // The mine is a trigger tagged "Mine" with a light child.
        var m = Go("Mine", null, Away + Vector3.up / 2, typeof(MeshRenderer), typeof(SphereCollider), typeof(AudioSource), typeof(Mine), typeof(UndoSystem_Mine));
        m.tag = "Mine";
        m.GetComponent<SphereCollider>().isTrigger = true;
        Go("Light", m.transform, default, typeof(Animator));
        var mi = m.GetComponent<Mine>();
        mi.explosionPrefab = Host.Prefab("Boom");
        var c = new[] { new AudioClip("Boom", 1) };
        Host.Set(mi, "mineAlerts", c);
        Host.Set(mi, "explosions", c);
        // On autopilot, from target 0 (its start) to targets 1 and 2, 2 s apart.
        var r = Go("Platform", null, new Vector3(6, 0, -6), typeof(Animator));
        var main = Go("Main", r.transform, default, typeof(Rigidbody), typeof(AudioSource), typeof(UndoSystem_ModularPlatform)).transform;
        Rb(main).isKinematic = true;
        Go("UX Arrows", main);
        Go("UX", r.transform, default, typeof(CanvasGroup));
        Go("console", r.transform);
        for (int i = 0; i < 3; i++) Go("Target", r.transform, new Vector3(4 * i, 0, 0));
        // The object is inactive while the component is added, so Awake waits until reactivation,
        // by which time the private fields are set.
        r.SetActive(false);
        var mp = r.AddComponent<ModularPlatform>();
        Host.Set(mp, "mainPlatform", main);
        Host.Set(mp, "autoPilot", true);
        Host.Set(mp, "target", new Transform[0]);
        r.SetActive(true);
        Do("select SmallBomb", At(BombSpot), "wait 1");
        KeyB();
        // The platform's position when key B started the level is the one undo restores.
        Vector3 at = main.position;
        Do("wait 2");
        var f = q.GetComponent<FractureObject>();
        True(f.fractured && !Shown(m.transform));
        // Two seconds on, the structure has fractured, the mine is hidden, and the platform is
        // heading to target 2.
        Equal(2, mp.currentTarget);
        Undo();
        Equal(at, main.position);
        Equal(1, mp.currentTarget);
        False(f.fractured || mi.exploded || Shown(q.transform, 0));
        // Undo makes the structure and mine whole, puts the platform back heading to target 1, and
        // leaves the structure kinematic until the next frame.
        True(Shown(m.transform) && Shown(m.transform, 0) && Shown(q.transform) && Rb(q).isKinematic);
        Equal("Mine", m.tag);
        Host.Frame();
        False(Rb(q).isKinematic);
        Equal(q.transform.position, piece.position); // the pieces, saved while hidden, are put back
        Same(a, Single(q.GetComponents<ConfigurableJoint>()).connectedBody);
        NoErrors();
    }

    [Fact]
    public void UndoRestoresRocketDronePlankJointsCollectedCubesAndTheLastDeletedOfAWallAndAScaler()
    {
        Load("rocket", "woodPlank", "flyingDrone", "forcefieldWall", "objectScaler");
        // w is where the forcefield wall goes and s where the scaler goes.
        Vector3 w = new Vector3(-4, 1, -3), s = new Vector3(-2, 0.2f, -5);
        Do("select SmallBomb", At(new Vector3(-8, 0, -6)), "select Rocket", At(new Vector3(1.2f, 0.5f, -0.5f)), "select Plank_Wood", At(CubeA),
            "select FlyingDrone", At(Bad), "select ForcefieldWall", At(w), "select ObjectScaler", At(s), "wait 0.5", At(Bad + Vector3.up / 5));
        var r = Gm.rockets[0].GetComponent<Rocket>();
        var pl = Gm.planks[0].transform;
        var d = Gm.drones[0].GetComponent<FlyingDrone>();
        var wall = Gm.forcefieldWalls[0];
        Rigidbody b = Body("Data cube B"), c = Body("Corrupted cube");
        Input.SetButton("Action", true);
        Host.Frame();
        Input.SetButton("Action", false);
        Do("key B");
        Input.SetAxis("Drone Lift", 1);
        // After 10.5 s with lift held, the rocket has finished, the drone's battery is empty, and
        // the dropped cube falls.
        Do("wait 10.5");
        True(r.done && d.done && c.useGravity);
        Undo();
        True(Shown(r));
        False(r.done || r.play || d.done || Rb(d).useGravity);
        Equal(0, r.time_r);
        Equal(100, d.battery);
        // Undo recharges the drone, rejoins it to the corrupted cube and shows its canvas.
        True(d.GetComponentInChildren<Canvas>().enabled && d.attached && c.useGravity);
        Same(c, d.GetComponent<FixedJoint>().connectedBody);
        True(Rb(pl).isKinematic);
        Host.Frame();
        // After one frame the rocket and plank joints are rebuilt onto cube B.
        Same(Rb(r), r.rb);
        Same(b, r.GetComponent<FixedJoint>().connectedBody);
        False(Rb(pl).isKinematic);
        Equal(2, pl.GetComponents<FixedJoint>().Length);
        Same(b, pl.GetChild(1).GetComponent<PlankInteract>().joint.connectedBody);

        // Undone while burning, the rocket's timers are 0 too; a cube Baro collected is whole again.
        Walk(0.5f, -1);
        // Walking diagonally for 3.5 s takes Baro to cube A, which he collects.
        Do("key B", "wait 3.5");
        Walk(0, 0);
        var cc = Cube("Data cube A").GetComponent<CollectCubes>();
        True(cc.collected);
        Undo();
        Equal(0, r.time_r);
        False(cc.collected);
        // Undo makes the collected cube whole and shows its children 0 and 3.
        True(cc.enabled && Shown(cc) && Rb(cc) && Shown(cc, 0) && Shown(cc, 3));

        // The last deleted (the scaler) comes back charged; the wall deleted before it is destroyed.
        Do("wait 2", At(w, "rclick"), At(s, "rclick"));
        Undo();
        Host.Frame();
        True(wall == null);
        Equal(0, Ps.scalerAmount);
        NoErrors();
    }
}
