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
}
