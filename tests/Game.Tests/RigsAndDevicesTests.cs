/*
 * Scripted play sessions drive the tool rigs and level devices, then assertions check their
 * joints, positions, warnings and counters. Each test unlocks tools and starts a level, acts
 * through Play.Do commands or direct Input settings, and moves time forward with Host frames
 * before it reads component state. The helpers wrap repeated steps: Get and Held find objects and
 * the body a FixedJoint holds, Warning reads the feedback canvas, Action and Axis hold an input
 * for a span of time, and Go, Box, Body and Platform build extra objects. Clicks use world points,
 * with cube A near the origin, cube B at x 1.2 and the corrupted cube around x -7.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Xunit;

public class RigsAndDevicesTests
{
    // Cube A's side facing the corrupted cube, the corrupted cube's side facing back, cube B's top.
    const string OnA = "click -0.5 0.5 0", OnC = "click -6.5 0.5 0", OnB = "click 1.2 1 0";

    static GameManager Gm => GameManager.instance;

    static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();

    /// <summary>
    /// Reads the first FixedJoint that GetComponent returns, so for objects with several joints it
    /// gives only the first one's body; an object with no joint throws.
    /// </summary>
    static Rigidbody Held(Component c) => c.GetComponent<FixedJoint>().connectedBody;

    // The warning shown, or the feedback line.
    static string Warning(string text = "Warning")
    {
        // The lookup is by path under the FeedbackManager, so "Warning" and "Feedback" are two
        // texts on one canvas; an inactive text counts as no message and gives "".
        Transform t = FeedbackManager.instance.transform.Find("Feedback Canvas/" + text);
        return t.gameObject.activeSelf ? t.GetComponent<TextMeshProUGUI>().text : "";
    }

    /// <summary>
    /// Uses a distance tolerance of 0.01 instead of exact equality, because these vectors come out
    /// of simulated physics; on failure the message prints both.
    /// </summary>
    static void Near(Vector3 e, Vector3 a) => Assert.True(Vector3.Distance(e, a) < 0.01f, e + " != " + a);

    // Its renderer and collider both on, or both off.
    static bool Shows(Component c, bool on) => c.GetComponent<Renderer>().enabled == on && c.GetComponent<Collider>().enabled == on;

    /// <summary>
    /// Parenting uses worldPositionStays false, and the world position is set after it, so `at` is
    /// a world point whatever the parent's transform; a null parent leaves the object at the scene
    /// root.
    /// </summary>
    static GameObject Go(string name, GameObject parent, Vector3 at, params System.Type[] types)
    {
        var g = new GameObject(name, types);
        if (parent) g.transform.SetParent(parent.transform, false);
        g.transform.position = at;
        return g;
    }

    static void Box(GameObject g, Vector3 size, bool trigger = true)
    {
        // Needs a BoxCollider on the object, otherwise b is null and the assignment throws; by
        // default the box is made a trigger.
        BoxCollider b = g.GetComponent<BoxCollider>();
        (b.size, b.isTrigger) = (size, trigger);
    }

    static GameObject Body(Vector3 at, float mass)
    {
        // A free dynamic box used as a load, for example weight on the pressure plate or an
        // obstacle under the modular platform.
        GameObject g = Go("Body", null, at, typeof(BoxCollider), typeof(Rigidbody));
        g.GetComponent<Rigidbody>().mass = mass;
        return g;
    }

    static void Action(float wait = 0)
    {
        // The button is held for exactly one frame and released for one frame, so code that reacts
        // to a press sees a single press; the extra wait then runs with nothing held.
        Input.SetButton("Action", true);
        Host.Frame();
        Input.SetButton("Action", false);
        Host.Frame();
        Host.Run(wait);
    }

    static void Axis(string axis, float value, float seconds)
    {
        // The value stays on for the whole run and is set back to 0 afterwards, so later steps
        // start with no movement input.
        Input.SetAxis(axis, value);
        Host.Run(seconds);
        Input.SetAxis(axis, 0);
    }

    [Fact]
    public void GrappleHooksTwoBodiesAndReelsThemInWhileGIsHeld()
    {
        Play.Unlocked("grapple");
        Play.Do("select Grapple", OnA);
        // The first click, on cube A's side, placed the base, and the base holds cube A with a
        // FixedJoint.
        GrappleBase gb = Get<GrappleBase>("Grapple(Clone)");
        Assert.Same(Get<Rigidbody>("Data cube A"), Held(gb));
        Assert.Equal("Power: 2000", Get<ToolsSetting>("Tool Settings(Clone)").powertext.text);
        // The line from the base to cube B's top is blocked, so the warning shows and the hook
        // stays inactive.
        Play.Do(OnB);
        Assert.Equal("Something in the way!", Warning());
        Assert.False(gb.grappleHook.activeSelf);
        Play.Do(OnC);
        SpringJoint spring = gb.GetComponent<SpringJoint>();
        Assert.Same(Get<Rigidbody>("Corrupted cube"), Held(gb.grappleHook.transform));
        // 6 is the gap from cube A's side at x -0.5 to the corrupted cube's side at x -6.5.
        Assert.Equal(6, spring.minDistance, 3);
        Input.SetKey(KeyCode.G, true);
        Host.Run(1);
        // One second of G takes the spring from 6 to 4, a reel of about 2 per second, and the reel
        // sound plays meanwhile.
        Assert.Equal(4, spring.minDistance, 1);
        Assert.True(gb.GetComponent<AudioSource>().isPlaying);
        Host.Run(3);
        // At that rate three more seconds would reel past zero, but base and hook end about 1
        // apart, so the reel stops near a distance of 1.
        Assert.InRange(Vector3.Distance(gb.transform.position, gb.grappleHook.transform.position), 0.9f, 1.1f);
        Assert.False(gb.done);
        Input.SetKey(KeyCode.G, false);
        Host.Frame();
        // done stays false while G is held and becomes true on the frame G is released, which also
        // stops the sound.
        Assert.True(gb.done);
        Assert.False(gb.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void JammedGrappleWarnsOncePerPressAndOneThatLosesABodyGoesHalfASecondLater()
    {
        Play.Unlocked("grapple");
        Play.Do("select Grapple", OnA, OnC);
        GrappleBase gb = Get<GrappleBase>("Grapple(Clone)");
        gb.JamTool();
        Input.SetKey(KeyCode.G, true);
        Host.Frame();
        // Pressing G on a jammed grapple shows the jam warning.
        Assert.Equal("This tool is jammed", Warning());
        Host.Run(2.5f);
        // G is still held after 2.5 s, yet the warning has gone and has not come back, so one
        // press gives one warning.
        Assert.Equal("", Warning());
        Input.SetKey(KeyCode.G, false);
        Host.Frame();
        Play.Do("key G");
        // Releasing G and pressing it again gives a second warning.
        Assert.Equal("This tool is jammed", Warning());

        // Only the corrupted cube's Rigidbody is destroyed, which leaves the hook with no body to
        // hold.
        Object.Destroy(Get<Rigidbody>("Corrupted cube"));
        Host.Run(0.4f);
        Assert.Contains(gb.gameObject, Gm.grapples);
        Host.Run(0.2f);
        // The grapple is still listed after 0.4 s and is gone from GameManager.grapples by 0.6 s,
        // so it is removed somewhere in between, about half a second later.
        Assert.Empty(Gm.grapples);
        Assert.False(gb.grappleHook.activeSelf || gb.GetComponent<BoxCollider>().enabled);
    }

    [Fact]
    public void MagnetGrapplePullsItsEndsOnlyWhileTheLevelPlaysAndIsDestroyedOnDelete()
    {
        Play.Unlocked("magnetGrapple");
        Transform a = GameObject.Find("Data cube A").transform, b = GameObject.Find("Data cube B").transform;
        // The base goes on cube A's side and the other end on cube B's top, and one second then
        // passes before the level runs.
        Play.Do("select MagnetGrapple", OnA, OnB, "wait 1");
        MagneticGrapple g = Get<MagneticGrapple>("MagnetGrapple(Clone)");
        Assert.Equal(0, a.position.x);
        // The bomb sits far off at (-12, 0, 8), and key B starts the level.
        Play.Do("select SmallBomb", "click -12 0 8", "key B", "wait 1");
        Assert.True(a.position.x > 0.05f);
        // Cube A started at x 0 and cube B at x 1.2, so a.x = 1.2 - b.x means both moved the same
        // distance toward each other; for example, A at 0.1 goes with B at 1.1.
        Assert.Equal(a.position.x, 1.2f - b.position.x, 3);
        Play.Do("rclick -0.65 0.5 0", "wait 0.1");
        // Unity's overloaded == makes a destroyed object equal null even though the test still
        // holds the reference.
        Assert.True(g == null);
    }

    [Fact]
    public void SupportPoleSpansItsSupportsAndJoinsThemToThePoleWithABreakForceOf3000()
    {
        Play.Unlocked("supportPole");
        Play.Do("select SupportPole", OnA, OnB);
        SupportPole sp = Get<SupportPole>("SupportPole(Clone)");
        // A support pole from cube A to cube B's top is refused, so the second support stays
        // hidden.
        Assert.Equal("Something in the way!", Warning());
        Assert.False(sp.support2.gameObject.activeSelf);
        Play.Do(OnC);
        // The pole is stretched along z to 6, the distance between the supports at x -0.5 and x
        // -6.5.
        Near(new Vector3(0.08f, 0.08f, 6), sp.pole.localScale);
        // The midpoint of x -0.5 and x -6.5 is -3.5, at the side height 0.5.
        Near(new Vector3(-3.5f, 0.5f, 0), sp.pole.position);
        // The pole's forward points from the first support toward the second, along negative x.
        Near(Vector3.left, sp.pole.forward);
        foreach (var (s, body) in new[] { (sp.support1, "Data cube A"), (sp.support2.gameObject, "Corrupted cube") })
        {
            // On each support, joint 0 holds the surface it stands on and joint 1 holds the pole.
            FixedJoint[] j = s.GetComponents<FixedJoint>();
            Assert.Same(Get<Rigidbody>(body), j[0].connectedBody);
            Assert.Same(sp.pole.GetComponent<Rigidbody>(), j[1].connectedBody);
            Assert.True(j[1].breakForce == 3000 && j[1].breakTorque == 3000);
        }
    }

    [Fact]
    public void APlacedSupportPoleIsHoveredSelectedAndDeletedAtItsFirstSupport()
    {
        Play.Unlocked("supportPole");
        // Two ground clicks place both supports; after 0.2 s a click on the first support selects
        // the pole instead of starting another one.
        Play.Do("select SupportPole", "click -2 0 -3", "click -2 0 -1.5", "wait 0.2", "click -2 0 -3");
        SupportPole sp = Get<SupportPole>("SupportPole(Clone)");
        Assert.Same(sp.gameObject, Gm.currentClickedObj);
        Assert.NotNull(sp.transform.Find("Canvas_Tool_UX(Clone)"));
        Play.Do("button Done", "rclick -2 0 -3");
        // After Done, a right-click on the first support deletes the pole, which disables its
        // component and refunds the support count back to 1.
        Assert.True(!sp.enabled && PointSystem.instance.supportAmount == 1);
    }

    [Fact]
    public void WarpZoneLinksUpToTwoCubesAndLetsThemGo()
    {
        Play.Unlocked("warpZone");
        GameObject a = GameObject.Find("Data cube A"), b = GameObject.Find("Data cube B");
        string Mat(GameObject cube) => cube.GetComponent<MeshRenderer>().sharedMaterial.name;
        // A click on the corrupted cube's top places the zone, which is held to that cube.
        Play.Do("select WarpZone", "click -7 1 0", "wait 0.1");
        WarpZone wz = Get<WarpZone>("WarpZone(Clone)");
        Assert.Same(Get<Rigidbody>("Corrupted cube"), Held(wz));
        // Clicking the zone selects it: its radius shows and cube B gets the "preselected"
        // material.
        Play.Do("click -7 1.1 0");
        Assert.True(wz.transform.Find("Radius").GetComponent<MeshRenderer>().enabled);
        Assert.Equal("preselected", Mat(b));
        Play.Do("click 0 0.5 -0.5");
        // The first cube clicked gets its child 2 shown but no joint, because a link needs a
        // second cube.
        Assert.True(a.transform.GetChild(2).gameObject.activeSelf);
        Assert.Null(a.GetComponent<FixedJoint>());
        Play.Do("click 1.2 0.5 -0.5");
        // The second cube clicked is linked, and cube A now holds cube B with a FixedJoint.
        Assert.Same(b.GetComponent<Rigidbody>(), Held(a.transform));
        Play.Do("click -7 0.5 -0.5");
        // A third cube is refused, with a warning about the limit of 2.
        Assert.Equal("You can only attach 2 objects", Warning());
        Play.Do("click 1.2 0.5 -0.5");
        // Clicking a linked cube again lets it go: only A stays listed, and B's child 2 is hidden.
        Assert.Equal(new[] { a }, wz.attachedObj);
        Assert.False(b.transform.GetChild(2).gameObject.activeSelf);
        Play.Do("click 1.2 0.5 -0.5", "click -7 1.1 0");
        // After these two clicks nothing is selected and cube B has its own material back.
        Assert.Null(Gm.currentClickedObj);
        Assert.Equal("data cube b (Instance)", Mat(b));

        b.transform.position = new Vector3(3, 0.5f, 0);
        Play.Do("wait 0.1");
        // Moving cube B and waiting links nothing more, so the list still holds only A.
        Assert.Equal(new[] { a }, wz.attachedObj);
        wz.JamTool();
        Play.Do("click -7 1.1 0");
        // Clicking a jammed zone shows the jam warning instead of selecting it.
        Assert.Equal("This tool is jammed", Warning());
        wz.UnJamTool();
        Play.Do("rclick -7 1.1 0", "wait 0.1");
        // Deleting the zone takes the WarpedObject off cube A.
        Assert.Null(a.GetComponent<WarpedObject>());
    }

    [Fact]
    public void DoneOnAWarpZoneWithTheMouseOnACubeOrAfterAReclickLeavesNoCubePreselected()
    {
        Play.Unlocked("warpZone");
        Play.Do("select WarpZone", "click -7 1 0", "wait 0.1", "click -7 1.1 0", "click 0 0.5 -0.5", "button Done");
        Assert.Equal("data cube a (Instance)", Get<MeshRenderer>("Data cube A").sharedMaterial.name);
        // Clicked again while still selected (a click on a bomb deselected the bomb, not the zone).
        Play.Do("select SmallBomb", "click -4 0 -3", "click -7 1.1 0", "click -4 0.2 -3", "click -7 1.1 0", "click 0 0.5 -0.5", "button Done");
        Assert.Equal("data cube b (Instance)", Get<MeshRenderer>("Data cube B").sharedMaterial.name);
        // Deleted with no cube linked (the last click let cube A go), it comes back charged on undo.
        Play.Do("rclick -7 1.1 0");
        UndoManager.instance.UndoAction();
        Assert.Equal(0, PointSystem.instance.warpAmount);
    }

    [Fact]
    public void PilotedDroneCarriesTheBodyUnderItAndDropsItWhenItsBatteryIsEmpty()
    {
        Play.Unlocked("flyingDrone");
        GameObject a = GameObject.Find("Data cube A");
        // The drone is placed on cube A's top.
        Play.Do("select FlyingDrone", "click 0 1 0", "wait 0.1");
        FlyingDrone d = Get<FlyingDrone>("FlyingDrone(Clone)");
        Rigidbody rb = d.GetComponent<Rigidbody>();
        Play.Do("click 0 1.2 0");
        // Clicking the placed drone pilots it, and Baro is frozen while it does.
        Assert.True(Gm.baro.frozen);
        // Each Action press toggles the grab: the first grabs the body under the drone, the second
        // drops it and the third grabs it again.
        Action();
        Assert.Same(a.GetComponent<Rigidbody>(), Held(d));
        Action();
        Assert.Null(d.GetComponent<FixedJoint>());
        Action();
        Axis("Drone Lift", 1, 1);
        Assert.True(a.transform.position.y > 2);
        // One second of lift takes the battery from 100 to 90, and the bar shows battery / 100 =
        // 0.9.
        Assert.Equal(90, d.battery, 1);
        Assert.Equal(0.9f, d.bar.fillAmount, 2);
        Axis("Horizontal", 1, 0.5f);
        // Horizontal input moves the drone only along x.
        Assert.True(rb.velocity.x > 0 && Mathf.Abs(rb.velocity.z) < 0.01f);
        // At the 10 per second seen under lift, the further 0.5 + 8.6 = 9.1 s of input takes the
        // 90 left to about -1. The battery is therefore empty inside this run, and the drone drops
        // its load and hands control back.
        Axis("Vertical", 1, 8.6f);
        Assert.True(d.battery <= 0 && d.done);
        Assert.Null(d.GetComponent<FixedJoint>());
        Assert.Null(Gm.currentClickedObj);
        Assert.False(Gm.baro.frozen);
        Assert.True(rb.useGravity);
    }

    [Fact]
    public void ASecondDroneLeavesBaroFrozenAndItsLoadAloneWhileTheOtherIsPiloted()
    {
        Play.Unlocked("flyingDrone");
        // Two drones are placed, on cube A and on cube B, and the one on A is then clicked to
        // pilot it.
        Play.Do("select FlyingDrone", "click 0 1 0", OnB, "wait 0.1", "click 0 1.2 0", "wait 0.5");
        Assert.True(Gm.baro.frozen);
        Action();
        Assert.Same(Get<Rigidbody>("Data cube A"), Held(Gm.drones[0].transform));
        Assert.Null(Gm.drones[1].GetComponent<FixedJoint>()); // only the piloted drone grabs
        // Done ends piloting and unfreezes Baro.
        Play.Do("button Done");
        Assert.False(Gm.baro.frozen);
    }

    [Fact]
    public void ForcefieldWallHidesWhileJammedAndDeletedAndComesBackOnUndo()
    {
        Play.Unlocked("forcefieldWall");
        // The wall is placed on cube A's top, which makes it a child of that cube with a world
        // scale of one.
        Play.Do("select ForcefieldWall", "click 0 1 0");
        ForcefieldWall f = Get<ForcefieldWall>("ForcefieldWall(Clone)");
        Transform wall = f.transform.GetChild(0);
        Assert.Same(GameObject.Find("Data cube A").transform, f.transform.parent);
        Near(Vector3.one, f.transform.lossyScale);
        f.JamTool();
        Host.Frame();
        // After one frame the jammed wall's renderer and collider are both off, and after
        // unjamming both are on again.
        Assert.True(Shows(wall, false));
        f.UnJamTool();
        Host.Frame();
        Assert.True(Shows(wall, true));
        // The right-click on the wall's top deletes it, and the spending popup reads "+1".
        Play.Do("wait 1", "rclick 0 2 0");
        Assert.True(!wall.gameObject.activeSelf && Shows(f, false));
        Assert.Equal("+1", Object.FindObjectOfType<SpendingUI>().GetComponentInChildren<TextMeshProUGUI>().text);
        UndoManager.instance.UndoAction();
        Host.Frame();
        Assert.True(wall.gameObject.activeSelf && Shows(f, true));
    }

    [Fact]
    public void SupportPoleFromACubesTopToTheCorruptedCubesSideIsNotStoppedByTheCubeItStartsOn()
    {
        Play.Unlocked("supportPole");
        // The pole starts on cube A's own top, so that cube does not count as in the way of the
        // line to the corrupted cube.
        Play.Do("select SupportPole", "click -0.4 1 0", OnC);
        Assert.True(Get<SupportPole>("SupportPole(Clone)").placed);
        Assert.Equal("", Warning());
    }

    [Fact]
    public void ObjectScalerIsRefundedOnDeleteAndChargedAgainOnUndo()
    {
        Play.Unlocked("objectScaler");
        // Placing the scaler on cube B's top uses the only one, so the count is 0.
        Play.Do("select ObjectScaler", OnB);
        ObjectScaler s = Get<ObjectScaler>("ObjectScaler(Clone)");
        Assert.Equal(0, PointSystem.instance.scalerAmount);
        // A right-click deletes it, the count returns to 1, and the scaler is hidden until undo.
        Play.Do("rclick 1.2 1.2 0");
        Assert.Equal(1, PointSystem.instance.scalerAmount);
        Assert.True(Shows(s, false));
        UndoManager.instance.UndoAction();
        Host.Frame();
        Assert.Equal(0, PointSystem.instance.scalerAmount);
        Assert.True(Shows(s, true));
    }

    [Fact]
    public void PressurePlateSwitchesItsForcefieldsUnderWeightUnlessJammed()
    {
        Play.Unlocked();
        PressurePlate plate = null;
        GameObject on = new GameObject("Field on"), off = new GameObject("Field off");
        // The plate is a 2 x 0.2 x 2 trigger at (6, 0, -6). Its first field starts on and its
        // second starts off, and a press swaps both.
        Host.Build(() =>
        {
            GameObject g = Go("Plate", null, new Vector3(6, 0, -6), typeof(MeshRenderer), typeof(BoxCollider), typeof(PressurePlate));
            g.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
            Box(g, new Vector3(2, 0.2f, 2));
            plate = g.GetComponent<PressurePlate>();
            plate.forcefields.Add(new PressurePlate.ForcefieldWall { forcefield = on, isActiveOnStart = true });
            plate.forcefields.Add(new PressurePlate.ForcefieldWall { forcefield = off });
        });
        Color32 Colour() => plate.GetComponent<MeshRenderer>().sharedMaterial.color;
        // Runs the given time, then checks the fields: unpressed means "Field on" is active and
        // "Field off" is not, and pressed means the reverse.
        void After(float seconds, bool pressed)
        {
            Host.Run(seconds);
            Assert.Equal(!pressed, on.activeSelf);
            Assert.Equal(pressed, off.activeSelf);
        }
        Body(new Vector3(6, 0.5f, -6), 0.5f);
        // A body of mass 0.5 alone does not press the plate, even after a second.
        After(1, false);
        GameObject heavy = Body(new Vector3(6.5f, 0.5f, -6), 1);
        After(0.1f, false);
        // With 1 more mass (1.5 in all) the plate is not yet pressed after 0.1 s but is by 0.3 s,
        // so a press needs a short hold.
        After(0.2f, true);
        Assert.Equal(new Color32(251, 151, 20, 255), Colour());
        heavy.transform.position = new Vector3(12, 0.5f, -6);
        // With the heavy body moved off, 0.5 is left: the plate is still pressed 0.4 s later and
        // released by 0.6 s.
        After(0.4f, true);
        After(0.2f, false);
        Assert.Equal(new Color32(79, 79, 79, 255), Colour());

        Gm.baro.GetComponent<Rigidbody>().mass = 0.5f;
        Gm.baro.transform.position = new Vector3(5.5f, 0, -6);
        // Baro's mass set to 0.5, plus the 0.5 body, gives 1 in all, which presses the plate.
        After(0.5f, true);
        plate.Jam();
        // Jamming releases the plate despite the weight and adds a jam canvas.
        After(1, false);
        Assert.NotNull(plate.transform.Find("JammedCanvas(Clone)"));
        plate.UnJam();
        // After unjamming, the same weight presses it again within 0.5 s and the canvas is
        // removed.
        After(0.5f, true);
        Assert.Null(plate.transform.Find("JammedCanvas(Clone)"));
    }

    // A console platform: the root turned so its local z (lift axis) is up, the trigger around Baro.
    static ModularPlatform Platform(bool autoPilot, bool targets = true)
    {
        ModularPlatform m = null;
        Host.Build(() =>
        {
            Vector3 at = global::Level.BaroStart;
            GameObject root = Go("Modular Platform", null, at, typeof(Animator), typeof(AudioSource), typeof(BoxCollider), typeof(ModularPlatform));
            root.transform.rotation = Quaternion.Euler(-90, 0, 0);
            Box(root, new Vector3(2, 2, 4));
            // The console is set back to identity rotation, so it is not turned with the root;
            // Baro is later seated at its position.
            Go("console", root, at + Vector3.forward / 2).transform.rotation = Quaternion.identity;
            Go("UX Canvas", root, at, typeof(CanvasGroup));
            // The platform is at world point (2, 0.1, 6). Its box is thin along local z, which is
            // world up, and it is kinematic, so it moves only when the script sets it.
            GameObject p = Go("Platform", root, new Vector3(2, 0.1f, 6), typeof(BoxCollider), typeof(Rigidbody), typeof(AudioSource));
            Box(p, new Vector3(2, 2, 0.2f), false);
            p.GetComponent<Rigidbody>().isKinematic = true;
            Go("UX Arrows", p, at);
            // The Under trigger is a slightly smaller thin box just below the platform.
            Box(Go("Under", p, new Vector3(2, -0.05f, 6), typeof(BoxCollider), typeof(ModularPlatformUnderCollision)), new Vector3(1.8f, 1.8f, 0.1f));
            if (targets)
            {
                // One target is at Baro's start and one at (5, 0, 6).
                Go("Target", root, at);
                Go("Target", root, new Vector3(5, 0, 6));
            }
            m = root.GetComponent<ModularPlatform>();
            // Host.Set writes these fields by name, and the target list starts empty.
            Host.Set(m, "mainPlatform", p.transform);
            Host.Set(m, "target", new List<Transform>());
            Host.Set(m, "autoPilot", autoPilot);
        });
        return m;
    }

    [Fact]
    public void ModularPlatformMovesFromItsConsoleOrOnAutopilot()
    {
        Play.Unlocked();
        ModularPlatform mp = Platform(false);
        Transform p = mp.transform.Find("Platform");
        GameObject arrows = p.Find("UX Arrows").gameObject;
        Host.Run(0.1f);
        List<string> anim = mp.GetComponent<Animator>().Triggers;
        // After 0.1 s with Baro inside the trigger, only "open" has fired.
        Assert.Equal(new[] { "open" }, anim);
        Action(0.5f);
        Assert.True(mp.isBeingUsed && Gm.baro.frozen && Gm.interracting && arrows.activeSelf);
        // Seated at the console, Baro is at its position plus 0.02 up.
        Near(mp.transform.GetChild(0).position + Vector3.up * 0.02f, Gm.baro.transform.position); // he rests on his capsule's bottom, 0.02 below his feet
        Assert.Same(p, Camera.main.GetComponent<RotateToMouse>().target);
        Assert.Equal("Press <sprite=7> to leave the console", Warning("Feedback"));
        Axis("Vertical", 1, 3);
        // Three seconds of Vertical +1 raise the platform from 0.1 to 4.14.
        Assert.Equal(4.14f, p.position.y, 2);
        GameObject box = Body(new Vector3(2, 0.5f, 6), 1);
        Axis("Vertical", -1, 3);
        // A box under the platform at y 0.5 stops the descent at 1.18.
        Assert.Equal(1.18f, p.position.y, 2);
        Object.Destroy(box);
        Axis("Vertical", -1, 1);
        // Once the box is removed, the platform goes down below 0.2.
        Assert.True(p.position.y < 0.2f);
        Axis("Horizontal", -1, 2);
        Assert.Equal(5, p.position.x, 2);
        Axis("Horizontal", 1, 2);
        // Two seconds of Horizontal -1 carry the platform from x 2 to 5, and two seconds of +1
        // bring it back to 2.
        Assert.Equal(2, p.position.x, 2);
        Action();
        // A second Action leaves the console and clears every flag and the arrows.
        Assert.False(mp.isBeingUsed || Gm.baro.frozen || Gm.interracting || arrows.activeSelf);

        Action(0.5f);
        Gm.baro.transform.position = new Vector3(-3, 0, 10);
        Host.Run(0.1f);
        // When Baro walks out of the trigger while in use, the console lets him go and the last
        // animator trigger is "close".
        Assert.False(mp.isBeingUsed || Gm.baro.frozen);
        Assert.Equal("close", anim[^1]);
        Gm.baro.transform.position = global::Level.BaroStart;
        Host.Run(0.1f);
        Action(0.5f);
        Play.Do("select SmallBomb", Play.At(global::Level.BombSpot), "key B", "wait 3");
        Assert.True(PointSystem.instance.won);
        Action();
        // After a win, Action still seats Baro at the console.
        Assert.True(Gm.baro.frozen && arrows.activeSelf);

        Play.Unlocked();
        mp = Platform(true);
        p = mp.transform.Find("Platform");
        Host.Run(1.5f);
        Assert.True(p.position.x > 4.8f);
        Host.Run(1.5f);
        Assert.True(p.position.x < 2.4f);
        Host.Run(0.5f);
        Assert.True(p.position.x > 2.9f);
        // On autopilot the platform passes 4.8 by 1.5 s, is below 2.4 at 3 s and above 2.9 at 3.5
        // s, so it shuttles between about 2 and 5. Its console is hidden and its trigger is off.
        Assert.False(mp.transform.Find("console").gameObject.activeSelf || mp.GetComponent<BoxCollider>().enabled);

        // With no target set, the one added at the start is where the platform stands.
        Play.Unlocked();
        p = Platform(false, false).transform.Find("Platform");
        Host.Run(0.1f);
        Action();
        Axis("Horizontal", 1, 0.5f);
        // With no Target children, piloted Horizontal input leaves the platform at x 2, and no
        // exception is raised.
        Assert.Equal(2, p.position.x, 2);
        Assert.Empty(Host.Exceptions);
    }
}
