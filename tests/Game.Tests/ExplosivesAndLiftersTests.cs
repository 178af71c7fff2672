/*
 * Scripted play of the level checks how each placeable tool behaves: small bombs, mines, hot air
 * balloons, rockets and wooden planks. Each test opens the level with Play.Level or Play.Unlocked
 * and places tools through Play.Do steps, which are clicks at world points, key presses, holds and
 * waits. It then advances the clock and inspects bodies, components, UI text and the counters on
 * GameManager and PointSystem. The helpers at the end build bare mines, boxes and a breakable
 * crate inside Host.Build. Every test ends by asserting that no exception was raised in the frames
 * it ran.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ExplosivesAndLiftersTests
{
    /// <summary>
    /// A point on top of the first data cube. Clicking here hooks tools onto that cube; the bomb
    /// test asserts the bomb becomes a child of "Data cube A".
    /// </summary>
    static readonly Vector3 OnCubeA = new Vector3(0, 1, 0);

    // What the toolbar does on a press: the tool is selected for placing.
    static void Select(Tool.ToolTypes type)
    {
        // Sets the tool directly, for tests that need a tool chosen without the "select" step of
        // Play.Do.
        GameManager.instance.selectedTool = Level.Tools[type];
        GameManager.instance.placing = true;
    }

    static GameObject Find(string name) => GameObject.Find(name);
    static ToolsSetting Panel() => Object.FindObjectOfType<ToolsSetting>();
    /// <summary>
    /// The path follows the feedback canvas hierarchy. If a child is renamed, Find returns null and
    /// this line throws instead of returning text.
    /// </summary>
    static string Warning() => FeedbackManager.instance.transform.Find("Feedback Canvas/Warning").GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void ABombOnACubeIsSetAndBlowsTheLevelApart()
    {
        Play.Level();
        // A beacon must be down before a bomb can be set off; the second test checks the warning
        // shown when there is none.
        Play.Beacon();
        Play.Do("select SmallBomb", Play.At(OnCubeA));
        GameObject bomb = Find("SmallBomb(Clone)");
        Assert.Same(Find("Data cube A").transform, bomb.transform.parent);
        Assert.Contains(bomb, GameManager.instance.bombs);
        // One bomb was spent, so the count reads 2 after this single placement, and the spending
        // popup shows -1.
        Assert.Equal(2, PointSystem.instance.bombsAmount);
        Assert.Equal("-1", Find("Canvas_Spending(Clone)").GetComponentInChildren<TextMeshProUGUI>().text);

        // Clicking the placed bomb, slightly above the cube top, opens its ToolsSetting panel with
        // the default power of 500 and no delay.
        Play.Do(Play.At(OnCubeA + new Vector3(0, 0.2f, 0)));
        ToolsSetting ts = Panel();
        Assert.Equal(500, ts.powerSlider.maxValue);
        Assert.Equal("Power: 500.0", ts.powertext.text);
        Assert.Equal("Delay: 0.0 Seconds", ts.delayText.text);
        ts.powerSlider.value = 400;
        ts.delaySlider.value = 1;
        // The slider values reach BombBase only after a frame runs, so the asserts on
        // explosionPower and delay come after Host.Frame.
        Host.Frame();
        BombBase bb = bomb.GetComponent<BombBase>();
        Assert.Equal(400, bb.explosionPower);
        Assert.Equal(1, bb.delay);
        Play.Do("button Done", Play.At(OnCubeA + new Vector3(0, 0.2f, 0)));
        Assert.Equal(500, Panel().powerSlider.maxValue); // a lowered power can be raised back
        Play.Do("button Done");
        Assert.Null(Panel());

        // Targets are set around the bomb: a crate on the -x side, Baro moved within reach, a pole
        // tagged Support, and data cube B on the +x side.
        GameObject crate = Crate(new Vector3(-1.5f, 0.5f, 0));
        GameObject baro = GameManager.instance.baro.gameObject;
        baro.transform.position = new Vector3(-1, 0, 1);
        Rigidbody cubeB = Find("Data cube B").GetComponent<Rigidbody>(), pole = Box("Pole", new Vector3(1, 0.5f, -1.5f), "Support");
        // With a delay of 1, the bomb is still visible 0.5 s after B is pressed. By 1.1 s it has
        // gone off and hidden its mesh.
        Play.Do("key B", "wait 0.5");
        Assert.True(bomb.GetComponent<MeshRenderer>().enabled);
        Play.Do("wait 0.6");
        Assert.True(bb.done);
        Assert.False(bomb.GetComponent<MeshRenderer>().enabled);
        // Bodies are pushed away from the bomb: cube B moves toward +x, and the crate's piece, on
        // the -x side, moves toward -x.
        Assert.True(cubeB.velocity.x > 0);
        // A body tagged Support is left still by the blast.
        Assert.Equal(0, pole.velocity.magnitude, 2);
        Assert.True(crate.GetComponent<FractureObject>().fractured);
        Assert.True(crate.transform.GetChild(0).GetComponent<Rigidbody>().velocity.x < 0);
        // Baro caught in the blast turns kinematic and PointSystem records his death. The "YOU
        // DIED" text is asserted 1.5 s later.
        Assert.True(baro.GetComponent<Rigidbody>().isKinematic);
        Assert.True(PointSystem.instance.baroDied);
        Assert.NotNull(Find("Explosion(Clone)"));
        Assert.Single(bomb.GetComponent<AudioSource>().Played);
        Play.Do("wait 1.5");
        Assert.Equal("YOU DIED", PointSystem.instance.winningCanvasPrefab.GetComponentInChildren<Text>().text);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ABombNeedsABeaconAndAnUnjammedFuseAndWaitsHalfASecondAtNoDelay()
    {
        Play.Level();
        // Only the bomb is placed here, with no beacon, so pressing B gives the beacon warning and
        // no explosion.
        Select(Tool.ToolTypes.SmallBomb);
        Play.Do(Play.At(Level.BombSpot), "key B", "wait 1");
        BombBase bb = Find("SmallBomb(Clone)").GetComponent<BombBase>();
        Assert.Equal("Need a BEACON to explode the BOMB", Warning());
        Assert.False(bb.done);
        Assert.Null(Find("Explosion(Clone)"));

        Select(Tool.ToolTypes.Beacon);
        Play.Beacon();
        // With a beacon present, the jammed fuse is now what blocks the explosion and what changes
        // the warning text.
        bb.JamTool();
        Play.Do("key B", "wait 1");
        Assert.Equal("This tool is jammed", Warning());
        Assert.False(bb.done);
        Assert.Null(Find("Explosion(Clone)"));

        bb.UnJamTool();
        // At a delay of 0 the bomb still waits: there is no explosion after 0.4 s, and there is
        // one after 0.5 s.
        Play.Do("key B", "wait 0.4");
        Assert.Null(Find("Explosion(Clone)"));
        Play.Do("wait 0.1");
        Assert.NotNull(Find("Explosion(Clone)"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TwoBombsBesideBaroBothGoOffThoughTheFirstLeavesHisRagdollInTheSecondsRadius()
    {
        Play.Level();
        Play.Beacon();
        GameManager.instance.baro.bones[0].tag = "Player"; // the ragdoll's bones, which ExplodeRagdoll pushes
        // Two bombs are placed 2 units apart and set off together. Each AudioSource playing
        // exactly once shows that both went off, even with Baro's Player-tagged bones thrown into
        // the second one's radius.
        Play.Do("select SmallBomb", "click -2 0 4", "click -4 0 4", "key B", "wait 1");
        Assert.All(GameManager.instance.bombs, b => Assert.Single(b.GetComponent<AudioSource>().Played));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AFastBodyArmsAMineThatBlastsAndSetsOffTheMinesInItsRadius()
    {
        Play.Level();
        // Mines a and b lie 2 units apart along x. Mine c lies 7 units from a along z, outside the
        // chain. The box "near" rests 2 units from a.
        Mine a = MakeMine(new Vector3(-5, 0.25f, -5)), b = MakeMine(new Vector3(-3, 0.25f, -5)), c = MakeMine(new Vector3(-5, 0.25f, 2));
        Rigidbody near = Box("Near", new Vector3(-5, 0.5f, -3));
        // The first second passes before anything falls. The next test shows that bodies arriving
        // earlier do not arm a mine.
        Play.Do("wait 1");
        // Dropped from a height of 2 onto mine a, the box arrives fast enough to arm it.
        Rigidbody falling = Box("Falling", new Vector3(-5, 2, -5));
        Play.Do("wait 0.5");
        // Once armed, a mine triggers "light_on" on its light and plays its Alert clip. Mine b has
        // not gone off yet.
        Assert.True(a.exploded);
        Assert.Contains("light_on", a.GetComponentInChildren<Animator>().Triggers);
        Assert.Equal("Alert", a.GetComponent<AudioSource>().Played.Single().name);
        Assert.False(b.exploded);
        Play.Do("wait 0.5");
        Assert.Equal("Exploded", a.tag);
        Assert.False(a.GetComponent<MeshRenderer>().enabled);
        // A second after arming, a blasts: it is tagged Exploded and hidden, and it pushes "near"
        // toward +z, away from itself. Mine b, within the radius, is set off too, while c keeps
        // its Mine tag and mesh.
        Assert.True(near.velocity.z > 0);
        Assert.Equal("Exploded", b.tag);
        Assert.False(b.GetComponent<MeshRenderer>().enabled);
        Assert.Equal("Mine", c.tag);
        Assert.True(c.GetComponent<MeshRenderer>().enabled);

        // A mine set off by the chain while it waits on its own delay goes off once.
        Mine d = MakeMine(new Vector3(5, 0.25f, -5)), e = MakeMine(new Vector3(7, 0.25f, -5));
        // e gets a delay of 1 so that d's blast, 2 units away, reaches e while e is still counting
        // down after its own arming.
        e.explosionDelay = 1;
        Play.Do("wait 1");
        Box("On d", new Vector3(5, 2, -5));
        Box("On e", new Vector3(7, 2, -5));
        Play.Do("wait 2");
        // e plays Alert and then a single Boom. Being set off by the chain does not make it
        // explode a second time.
        Assert.Equal(new[] { "Alert", "Boom" }, e.GetComponent<AudioSource>().Played.Select(s => s.name));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void OnlyTheBodiesAfterTheFirstSecondThatAreFastOrThePlayerArmAMine()
    {
        Play.Level();
        Mine m = MakeMine(new Vector3(-5, 0.25f, -5));
        // "Early" is dropped within the first second, so it lands on the mine too soon to arm it.
        Box("Early", new Vector3(-5.6f, 2, -4.6f));
        Play.Do("wait 1.5");
        // "Slow" is placed at rest after the first second, so it arrives too slowly to arm the
        // mine either.
        Box("Slow", new Vector3(-4.4f, 0.5f, -4.6f));
        Play.Do("wait 1");
        Assert.False(m.exploded);
        GameObject baro = GameManager.instance.baro.gameObject;
        // Baro is moved onto the mine. The player arms it whatever his speed, and the blast kills
        // him.
        baro.transform.position = new Vector3(-5, 0, -5.7f);
        Play.Do("wait 1");
        Assert.Equal("Exploded", m.tag);
        Assert.True(baro.GetComponent<Rigidbody>().isKinematic);
        Assert.True(PointSystem.instance.baroDied);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ABalloonHookedToACubeRisesAndGlowsWhileHeld()
    {
        Play.Unlocked("hotAirBalloon");
        // Two balloons are available, so one placement leaves 1.
        PointSystem.instance.habAmount = 2;
        Play.Do("select HotAirBalloon", Play.At(OnCubeA));
        GameObject rig = Find("HotAirBalloon(Clone)");
        HotAirBalloon hab = rig.GetComponentInChildren<HotAirBalloon>();
        // The hook's FixedJoint binds the balloon to the clicked cube's Rigidbody.
        Assert.Same(Find("Data cube A").GetComponent<Rigidbody>(), hab.hook.GetComponent<FixedJoint>().connectedBody);
        Assert.Contains(rig, GameManager.instance.hotAirBallons);
        Assert.Equal(1, PointSystem.instance.habAmount);

        float start = hab.height;
        AudioSource sound = hab.GetComponent<AudioSource>();
        Play.Do("hold H 1");
        // Holding H for 1 s raises the balloon by about 1 unit, so the lift is close to one unit
        // per second.
        Assert.InRange(hab.height - start, 0.95f, 1.1f);
        Assert.True(hab.done);
        Assert.Single(sound.Played, c => c.name == "Burner");
        // While burning, the emission colour's red channel is above 0.5. One second after release
        // it has faded below half of that.
        Color glow = hab.GetComponent<MeshRenderer>().material.GetColor("_EmissionColor");
        Assert.True(glow.r > 0.5f);
        Assert.False(sound.isPlaying);
        Play.Do("wait 1");
        Assert.True(hab.GetComponent<MeshRenderer>().material.GetColor("_EmissionColor").r < glow.r / 2);

        Assert.Same(Level.Tools[Tool.ToolTypes.HotAirBalloon], GameManager.instance.selectedTool);
        // The ActivateTools button, held while the balloon is the selected tool, also lifts. The
        // total rise is about 1.5, 1 from H and 0.5 from this hold.
        Input.SetButton("ActivateTools", true);
        Play.Do("wait 0.5");
        Assert.True(sound.isPlaying);
        Assert.InRange(hab.height - start, 1.4f, 1.6f);
        Input.SetButton("ActivateTools", false);

        // Deleting a balloon that has been used hides it but gives no refund: the count stays at
        // 1.
        Play.Do(Play.At(hab.transform.position, "rclick"));
        Assert.False(hab.GetComponent<MeshRenderer>().enabled);
        Assert.Equal(1, PointSystem.instance.habAmount);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void HoldingHLiftsTheBalloonAndItsCubeAndUndoPutsThemBack()
    {
        Play.Unlocked("hotAirBalloon");
        // Before the hold, a bomb is also placed far from the cube at (-8, 0, -6) and B is
        // pressed.
        Play.Do("select HotAirBalloon", Play.At(OnCubeA), "select SmallBomb", "click -8 0 -6", "key B");
        Transform balloon = Find("HotAirBalloon(Clone)/Balloon").transform, cube = Find("Data cube A").transform;
        float b = balloon.position.y, c = cube.position.y;
        Play.Do("hold H 2", "wait 1");
        // Holding H for 2 s raises both the balloon and the hooked cube by about 2 units.
        Assert.InRange(balloon.position.y - b, 1.95f, 2.1f);
        Assert.InRange(cube.position.y - c, 1.95f, 2.1f);
        // Undo puts both back to their starting heights, within 0.01.
        UndoManager.instance.UndoAction();
        Play.Do("wait 1");
        Assert.Equal(b, balloon.position.y, 2);
        Assert.Equal(c, cube.position.y, 2);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AnUnusedBalloonIsRefundedAndOneThatLosesItsBodyGoesAway()
    {
        Play.Unlocked("hotAirBalloon");
        Play.Do("select HotAirBalloon", Play.At(OnCubeA));
        HotAirBalloon hab = Find("HotAirBalloon(Clone)").GetComponentInChildren<HotAirBalloon>();
        // Deleting a balloon that was never used refunds it: the count returns to 1, the list
        // empties and the popup shows +1.
        Play.Do("wait 1", Play.At(hab.transform.position, "rclick"));
        Assert.Equal(1, PointSystem.instance.habAmount);
        Assert.Empty(GameManager.instance.hotAirBallons);
        Assert.Equal("+1", Find("Canvas_Spending(Clone)").GetComponentInChildren<TextMeshProUGUI>().text);

        Play.Do("wait 1", "select HotAirBalloon", Play.At(OnCubeA));
        GameObject rig = GameManager.instance.hotAirBallons.Single();
        hab = rig.GetComponentInChildren<HotAirBalloon>();
        FixedJoint joint = hab.hook.GetComponent<FixedJoint>();
        Rigidbody body = joint.connectedBody;
        // Detaching the joint for only 0.3 s and then reattaching it leaves the balloon in place.
        joint.connectedBody = null;
        Play.Do("wait 0.3");
        joint.connectedBody = body;
        Play.Do("wait 0.5");
        Assert.True(hab.GetComponent<MeshRenderer>().enabled);
        // Once the connected Rigidbody is destroyed, the balloon is still shown after 0.4 s. It is
        // hidden and removed from the list by 0.6 s.
        Object.Destroy(body);
        Play.Do("wait 0.4");
        Assert.True(hab.GetComponent<MeshRenderer>().enabled);
        Play.Do("wait 0.2");
        Assert.False(hab.GetComponent<MeshRenderer>().enabled);
        Assert.Empty(GameManager.instance.hotAirBallons);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ARocketOnACubeWaitsItsDelayThenPushesAlongItsUpAndIsSpent()
    {
        Play.Unlocked("rocket");
        // The rocket is placed on the cube's -z face, at z -0.5, and joined to that cube.
        Play.Do("select Rocket", Play.At(new Vector3(0, 0.5f, -0.5f)));
        GameObject rocket = GameManager.instance.rockets.Single();
        Rocket r = rocket.GetComponent<Rocket>();
        Rigidbody cube = Find("Data cube A").GetComponent<Rigidbody>();
        Assert.Same(cube, rocket.GetComponent<FixedJoint>().connectedBody);

        Play.Do(Play.At(rocket.transform.position));
        ToolsSetting ts = Panel();
        // Rocket defaults are a power of 25 and a delay of 0. Unlike the bomb panel, the rocket's
        // delay text has no "Seconds".
        Assert.Equal("Power: 25.0", ts.powertext.text);
        Assert.Equal("Delay: 0.0", ts.delayText.text);
        ts.powerSlider.value = 100;
        ts.delaySlider.value = 0.5f;
        Play.Do("button Done");
        Assert.Equal(100, r.force);
        Assert.Equal(0.5f, r.delay);

        // Simulate starts play directly, with no key press. The 0.5 s delay is counted from this
        // point.
        GameManager.instance.Simulate();
        // At 0.4 s there is no smoke and the cube is still. At 0.7 s there is smoke, rotation is
        // frozen and the cube moves along -z, away from the face the rocket sits on.
        Play.Do("wait 0.4");
        Assert.False(r.smoke.activeSelf);
        Assert.Equal(0, cube.velocity.z, 2);
        Play.Do("wait 0.3");
        Assert.True(r.smoke.activeSelf);
        Assert.Equal(RigidbodyConstraints.FreezeRotation, r.rb.constraints);
        Assert.True(cube.velocity.z < -1);
        // Once spent, the rocket is hidden and its FixedJoint and Rigidbody are removed.
        Play.Do("wait 5");
        Assert.True(r.done);
        Assert.False(rocket.GetComponent<MeshRenderer>().enabled);
        Assert.Null(rocket.GetComponent<FixedJoint>());
        Assert.Null(rocket.GetComponent<Rigidbody>());
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ARocketDeletedBeforePlayIsHiddenAndDropped()
    {
        Play.Unlocked("rocket");
        Play.Do("select Rocket", Play.At(OnCubeA));
        GameObject rocket = GameManager.instance.rockets.Single();
        // A rocket deleted before play is removed from the list, hidden, made kinematic and has
        // its script disabled.
        Play.Do(Play.At(rocket.transform.position, "rclick"));
        Assert.Empty(GameManager.instance.rockets);
        Assert.False(rocket.GetComponent<MeshRenderer>().enabled);
        Assert.True(rocket.GetComponent<Rigidbody>().isKinematic);
        Assert.False(rocket.GetComponent<Rocket>().enabled);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void APlanksEndsBindOnceToTheFirstCubeOrCrateTheyTouch()
    {
        Play.Unlocked("woodPlank");
        // The plank lies across the cube tops at x 0.3. End B binds at once to cube B with a break
        // torque of 300, and end A starts unbound.
        Play.Do("select Plank_Wood", Play.At(new Vector3(0.3f, 1, 0)));
        GameObject plank = GameManager.instance.planks.Single();
        PlankInteract a = plank.transform.Find("End A").GetComponent<PlankInteract>(), b = plank.transform.Find("End B").GetComponent<PlankInteract>();
        Assert.Same(Find("Data cube B").GetComponent<Rigidbody>(), b.joint.connectedBody);
        Assert.Equal(300, b.joint.breakTorque);
        Assert.Null(a.joint.connectedBody);

        // The Support-tagged pole falling by end A is not bound.
        Box("Pole", new Vector3(-1.2f, 2, -0.7f), "Support");
        Play.Do("wait 1");
        Assert.Null(a.joint.connectedBody);
        // The box "Crate", tagged Bad, binds to end A. "Late", dropped by end B, does not replace
        // cube B, so each end binds only once.
        Rigidbody crate = Box("Crate", new Vector3(-1.2f, 2, 0.7f), "Bad");
        Box("Late", new Vector3(1.8f, 2, 0));
        Play.Do("wait 1");
        Assert.Same(crate, a.joint.connectedBody);
        Assert.Same(Find("Data cube B").GetComponent<Rigidbody>(), b.joint.connectedBody);

        Play.Do(Play.At(plank.transform.position));
        Assert.Equal("Break threshold: 300.0", Panel().breakForceText.text);
        // Delete removes the plank from the list, hides it and strips every Joint from it after
        // 0.1 s.
        Play.Do("button Delete", "wait 0.1");
        Assert.Empty(GameManager.instance.planks);
        Assert.False(plank.GetComponent<MeshRenderer>().enabled);
        Assert.Empty(plank.GetComponents<Joint>());
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// A mine is built as the tests need it: a trigger sphere, a "Light" child whose Animator
    /// records "light_on", and single Alert and Boom clips set into its private arrays. The
    /// explosion prefab is made before Host.Build and passed in.
    /// </summary>
    static Mine MakeMine(Vector3 at)
    {
        Mine m = null;
        GameObject boom = Host.Prefab("Mine explosion");
        Host.Build(() =>
        {
            GameObject g = new GameObject("Mine", typeof(MeshRenderer), typeof(SphereCollider), typeof(AudioSource), typeof(Mine));
            g.tag = "Mine";
            g.transform.position = at;
            g.GetComponent<SphereCollider>().isTrigger = true;
            new GameObject("Light", typeof(Animator)).transform.SetParent(g.transform, false);
            m = g.GetComponent<Mine>();
            m.explosionPrefab = boom;
            Host.Set(m, "mineAlerts", new[] { new AudioClip("Alert") });
            Host.Set(m, "explosions", new[] { new AudioClip("Boom") });
        });
        return m;
    }

    /// <summary>
    /// This makes a plain falling box. Its tag decides how tools treat it, for example Support for
    /// blasts and planks.
    /// </summary>
    static Rigidbody Box(string name, Vector3 at, string tag = "Untagged")
    {
        Rigidbody rb = null;
        Host.Build(() =>
        {
            rb = new GameObject(name, typeof(BoxCollider), typeof(Rigidbody)).GetComponent<Rigidbody>();
            rb.transform.position = at;
            rb.tag = tag;
        });
        return rb;
    }

    // A structure that a blast breaks into its piece (child 0, tagged Fracture).
    static GameObject Crate(Vector3 at)
    {
        GameObject crate = null;
        Host.Build(() =>
        {
            crate = new GameObject("Crate", typeof(MeshRenderer), typeof(BoxCollider), typeof(Rigidbody), typeof(FractureObject));
            crate.transform.position = at;
            GameObject piece = new GameObject("Piece", typeof(BoxCollider), typeof(Rigidbody));
            piece.transform.SetParent(crate.transform, false);
            piece.tag = "Fracture";
            // The piece starts inactive; once the crate fractures, the bomb test reads this child
            // 0's velocity.
            piece.SetActive(false);
        });
        return crate;
    }
}
