using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Xunit;

public class RigsAndDevicesTests
{
    // Cube A's side facing the corrupted cube, the corrupted cube's side facing back, cube B's top.
    const string OnA = "click -0.5 0.5 0", OnC = "click -6.5 0.5 0", OnB = "click 1.2 1 0";

    // The level with the tools of these save keys unlocked, and its beacon placed.
    static void Level(params string[] unlocked)
    {
        Host.Reset();
        foreach (string k in unlocked) PlayerPrefs.SetInt(k, 1);
        global::Level.Register();
        Host.LoadFirstScene(2);
        Input.mousePosition = Camera.main.WorldToScreenPoint(global::Level.BeaconSpot);
        Host.Run(0.1f);
        Play.Beacon();
    }

    static GameObject Find(string name) => GameObject.Find(name);

    static string Warning()
    {
        Transform w = FeedbackManager.instance.transform.Find("Feedback Canvas/Warning");
        return w.gameObject.activeSelf ? w.GetComponent<TextMeshProUGUI>().text : "";
    }

    static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected + " != " + actual);

    static void Press(string button)
    {
        Input.SetButton(button, true);
        Host.Frame();
        Input.SetButton(button, false);
        Host.Frame();
    }

    [Fact]
    public void GrappleHooksTwoBodiesAndReelsThemInWhileGIsHeld()
    {
        Level("grapple");
        Play.Do("select Grapple", OnA);
        GameObject g = Find("Grapple(Clone)");
        GrappleBase gb = g.GetComponent<GrappleBase>();
        Assert.Same(Find("Data cube A").GetComponent<Rigidbody>(), g.GetComponent<FixedJoint>().connectedBody);
        Assert.Equal("Power: 2000", Find("Tool Settings(Clone)").GetComponent<ToolsSetting>().powertext.text);
        Play.Do(OnB);
        Assert.Equal("Something in the way!", Warning());
        Assert.False(gb.grappleHook.activeSelf);
        Play.Do(OnC);
        SpringJoint spring = g.GetComponent<SpringJoint>();
        Assert.Same(Find("Corrupted cube").GetComponent<Rigidbody>(), gb.grappleHook.GetComponent<FixedJoint>().connectedBody);
        Assert.Equal(6, spring.minDistance, 3);
        Input.SetKey(KeyCode.G, true);
        Host.Run(1);
        Assert.Equal(4, spring.minDistance, 1);
        Assert.True(g.GetComponent<AudioSource>().isPlaying);
        Host.Run(3);
        Assert.InRange(Vector3.Distance(g.transform.position, gb.grappleHook.transform.position), 0.9f, 1.1f);
        Assert.False(gb.done);
        Input.SetKey(KeyCode.G, false);
        Host.Frame();
        Assert.True(gb.done);
        Assert.False(g.GetComponent<AudioSource>().isPlaying);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AJammedGrappleWarnsOncePerPressAndOneThatLosesABodyGoesHalfASecondLater()
    {
        Level("grapple");
        Play.Do("select Grapple", OnA, OnC);
        GameObject g = Find("Grapple(Clone)");
        GrappleBase gb = g.GetComponent<GrappleBase>();
        float min = g.GetComponent<SpringJoint>().minDistance;
        gb.JamTool();
        Input.SetKey(KeyCode.G, true);
        Host.Frame();
        Assert.Equal("This tool is jammed", Warning());
        Host.Run(2.5f);
        Assert.Equal("", Warning());
        Assert.Equal(min, g.GetComponent<SpringJoint>().minDistance);
        Input.SetKey(KeyCode.G, false);
        Host.Frame();
        Play.Do("key G");
        Assert.Equal("This tool is jammed", Warning());

        Object.Destroy(Find("Corrupted cube").GetComponent<Rigidbody>());
        Host.Run(0.4f);
        Assert.Contains(g, GameManager.instance.grapples);
        Host.Run(0.2f);
        Assert.DoesNotContain(g, GameManager.instance.grapples);
        Assert.False(gb.grappleHook.activeSelf);
        Assert.False(g.GetComponent<BoxCollider>().enabled);
        Assert.Same(g.GetComponent<UndoSystem_Grapple>(), UndoManager.instance.scriptToUndo);
    }

    [Fact]
    public void MagnetGrapplePullsItsEndsTogetherOnlyWhileTheLevelPlaysAndIsDestroyedOnDelete()
    {
        Level("magnetGrapple");
        Transform a = Find("Data cube A").transform, b = Find("Data cube B").transform;
        Play.Do("select MagnetGrapple", OnA, OnB, "wait 1");
        GameObject g = Find("MagnetGrapple(Clone)");
        Assert.True(g.GetComponent<MagneticGrapple>().grappleHook.activeSelf);
        Assert.Equal(0, a.position.x);
        Play.Do("select SmallBomb", "click -12 0 8", "key B", "wait 1");
        Assert.True(a.position.x > 0.05f);
        Assert.Equal(a.position.x, 1.2f - b.position.x, 3);
        Play.Do("rclick -0.65 0.5 0", "wait 0.1");
        Assert.True(g == null);
    }

    [Fact]
    public void SupportPoleSpansItsSupportsWithJointsThatBreakAt3000()
    {
        Level("supportPole");
        Play.Do("select SupportPole", OnA, OnB);
        SupportPole sp = Find("SupportPole(Clone)").GetComponent<SupportPole>();
        Assert.Equal("Something in the way!", Warning());
        Assert.False(sp.support2.gameObject.activeSelf);
        Play.Do(OnC);
        Near(new Vector3(0.08f, 0.08f, 6), sp.pole.localScale);
        Near(new Vector3(-3.5f, 0.5f, 0), sp.pole.position);
        Near(Vector3.left, sp.pole.forward);
        Rigidbody pole = sp.pole.GetComponent<Rigidbody>();
        foreach (var (s, body) in new[] { (sp.support1, "Data cube A"), (sp.support2.gameObject, "Corrupted cube") })
        {
            FixedJoint[] j = s.GetComponents<FixedJoint>();
            Assert.Same(Find(body).GetComponent<Rigidbody>(), j[0].connectedBody);
            Assert.Same(pole, j[1].connectedBody);
            Assert.Equal(3000, j[1].breakForce);
            Assert.Equal(3000, j[1].breakTorque);
        }
    }

    [Fact]
    public void WarpZoneLinksUpToTwoCubesAndLetsThemGo()
    {
        Level("warpZone");
        GameObject a = Find("Data cube A"), b = Find("Data cube B"), c = Find("Corrupted cube");
        string Mat(GameObject cube) => cube.GetComponent<MeshRenderer>().sharedMaterial.name;
        Play.Do("select WarpZone", "click -7 1 0", "wait 0.1");
        WarpZone wz = Find("WarpZone(Clone)").GetComponent<WarpZone>();
        Assert.Same(c.GetComponent<Rigidbody>(), wz.GetComponent<FixedJoint>().connectedBody);
        Play.Do("click -7 1.1 0");
        Assert.True(wz.transform.Find("Radius").GetComponent<MeshRenderer>().enabled);
        Assert.Equal("preselected", Mat(b));
        Play.Do("click 0 0.5 -0.5");
        Assert.True(a.transform.GetChild(2).gameObject.activeSelf);
        Assert.NotNull(a.GetComponent<WarpedObject>());
        Assert.Null(a.GetComponent<FixedJoint>());
        Play.Do("click 1.2 0.5 -0.5");
        Assert.Same(b.GetComponent<Rigidbody>(), a.GetComponent<FixedJoint>().connectedBody);
        Play.Do("click -7 0.5 -0.5");
        Assert.Equal("You can only attach 2 objects", Warning());
        Assert.Equal(2, wz.attachedObj.Count);
        Play.Do("click 1.2 0.5 -0.5");
        Assert.Equal(new[] { a }, wz.attachedObj);
        Assert.Null(a.GetComponent<FixedJoint>());
        Assert.False(b.transform.GetChild(2).gameObject.activeSelf);
        Play.Do("click 1.2 0.5 -0.5", "click -7 1.1 0");
        Assert.Null(GameManager.instance.currentClickedObj);
        Assert.Equal("data cube b (Instance)", Mat(b));
        Assert.Equal("corrupted cube (Instance)", Mat(c));

        b.transform.position = new Vector3(3, 0.5f, 0);
        Play.Do("wait 0.1");
        Assert.Equal(new[] { a }, wz.attachedObj);
        wz.JamTool();
        Play.Do("click -7 1.1 0");
        Assert.Equal("This tool is jammed", Warning());
        Assert.Null(GameManager.instance.currentClickedObj);
        wz.UnJamTool();
        Play.Do("rclick -7 1.1 0", "wait 0.1");
        Assert.Null(a.GetComponent<WarpedObject>());
        Assert.False(a.transform.GetChild(2).gameObject.activeSelf);
        Assert.Equal(1, PointSystem.instance.warpAmount);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void DroneFliesWhilePilotedCarriesTheBodyUnderItAndFallsWhenItsBatteryIsEmpty()
    {
        Level("flyingDrone");
        GameObject a = Find("Data cube A");
        Play.Do("select FlyingDrone", "click 0 1 0", "wait 0.1");
        FlyingDrone d = Find("FlyingDrone(Clone)").GetComponent<FlyingDrone>();
        Rigidbody rb = d.GetComponent<Rigidbody>();
        Assert.False(GameManager.instance.baro.frozen);
        Play.Do("click 0 1.2 0");
        Assert.True(GameManager.instance.baro.frozen);
        Press("Action");
        Assert.Same(a.GetComponent<Rigidbody>(), d.GetComponent<FixedJoint>().connectedBody);
        Input.SetAxis("Drone Lift", 1);
        Host.Run(1);
        Input.SetAxis("Drone Lift", 0);
        Assert.True(a.transform.position.y > 2);
        Assert.Equal(90, d.battery, 1);
        Assert.Equal(0.9f, d.bar.fillAmount, 2);
        Input.SetAxis("Horizontal", 1);
        Host.Run(0.5f);
        Input.SetAxis("Horizontal", 0);
        Assert.True(rb.velocity.x > 0 && Mathf.Abs(rb.velocity.z) < 0.01f);
        Press("Action");
        Assert.Null(d.GetComponent<FixedJoint>());
        Input.SetAxis("Vertical", 1);
        Host.Run(8.6f);
        Assert.True(d.battery <= 0);
        Assert.True(d.done);
        Assert.Null(GameManager.instance.currentClickedObj);
        Assert.False(GameManager.instance.baro.frozen);
        Assert.True(rb.useGravity);
        Assert.False(d.GetComponentInChildren<Canvas>().enabled);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AJammedDroneLetsGoOfItsLoadAndIsDone()
    {
        Level("flyingDrone");
        Play.Do("select FlyingDrone", "click 0 1 0", "wait 0.1", "click 0 1.2 0");
        FlyingDrone d = Find("FlyingDrone(Clone)").GetComponent<FlyingDrone>();
        Press("Action");
        Assert.True(d.attached);
        d.JamTool();
        Host.Run(0.1f);
        Assert.Null(d.GetComponent<FixedJoint>());
        Assert.True(d.done);
        Assert.Null(GameManager.instance.currentClickedObj);
        Assert.False(GameManager.instance.baro.frozen);
        Assert.True(d.GetComponent<Rigidbody>().useGravity);
    }

    [Fact]
    public void ForcefieldWallHidesWhileJammedAndDeletedAndComesBackOnUndo()
    {
        Level("forcefieldWall");
        Play.Do("select ForcefieldWall", "click 0 1 0");
        GameObject g = Find("ForcefieldWall(Clone)");
        ForcefieldWall f = g.GetComponent<ForcefieldWall>();
        Transform wall = g.transform.GetChild(0);
        Assert.Same(Find("Data cube A").transform, g.transform.parent);
        Near(Vector3.one, g.transform.lossyScale);
        f.JamTool();
        Host.Frame();
        Assert.False(wall.GetComponent<MeshRenderer>().enabled);
        Assert.False(wall.GetComponent<BoxCollider>().enabled);
        f.UnJamTool();
        Host.Frame();
        Assert.True(wall.GetComponent<MeshRenderer>().enabled && wall.GetComponent<BoxCollider>().enabled);
        Play.Do("wait 1", "rclick 0 2 0");
        Assert.False(wall.gameObject.activeSelf);
        Assert.False(g.GetComponent<MeshRenderer>().enabled);
        Assert.Equal("+1", Object.FindObjectOfType<SpendingUI>().GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.Empty(GameManager.instance.forcefieldWalls);
        UndoManager.instance.UndoAction();
        Host.Frame();
        Assert.True(wall.gameObject.activeSelf);
        Assert.True(g.GetComponent<MeshRenderer>().enabled);
        Assert.Equal(new[] { g }, GameManager.instance.forcefieldWalls);
    }

    [Fact]
    public void ObjectScalerIsRefundedOnDeleteAndChargedAgainOnUndo()
    {
        Level("objectScaler");
        Play.Do("select ObjectScaler", OnB);
        GameObject g = Find("ObjectScaler(Clone)");
        Assert.Equal(0, PointSystem.instance.scalerAmount);
        Play.Do("rclick 1.2 1.2 0");
        Assert.Equal(1, PointSystem.instance.scalerAmount);
        Assert.False(g.GetComponent<MeshRenderer>().enabled || g.GetComponent<Collider>().enabled);
        UndoManager.instance.UndoAction();
        Host.Frame();
        Assert.Equal(0, PointSystem.instance.scalerAmount);
        Assert.True(g.GetComponent<MeshRenderer>().enabled && g.GetComponent<Collider>().enabled);
    }
}
