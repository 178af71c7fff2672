using System;
using Theme = GameManager.Theme;
using System.Linq;
using AlienFXManagedWrapper;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CinematicEffects;
using Xunit;
using Object = UnityEngine.Object;

public class PlayerAndLevelTests
{
    static PointSystem Ps => PointSystem.instance;
    static Baro B => GameManager.instance.baro;
    static string Title() => Ps.winningCanvasPrefab.GetComponentInChildren<Text>().text;
    static string Sounds() => string.Join(",", AudioManager.instance.sfxSource.Played.Select(c => c.name));
    static bool Red() => Ps.scoreText.color.g < 0.1f;
    static GameObject Find(string name) => GameObject.Find(name);

    // The example's level, with the host's extra objects built before its first frame.
    static void Load(Action extra)
    {
        Host.Reset();
        Level.Register();
        Host.LoadFirstScene(2);
        Host.Build(extra);
        Input.mousePosition = Camera.main.WorldToScreenPoint(Level.BeaconSpot);
        Host.Run(0.1f);
    }

    static void Put(string name, float x, float z, float wait = 0.2f)
    {
        Find(name).transform.position = new Vector3(x, 0.5f, z);
        Host.Run(wait);
    }

    static GameObject Make(string name, Vector3 at, params Type[] types)
    {
        GameObject g = null;
        Host.Build(() =>
        {
            g = new GameObject(name);
            g.transform.position = at;
            foreach (Type t in types) g.AddComponent(t);
        });
        return g;
    }

    [Fact]
    public void BaroWalksJumpsHoversOnHisFuelAndLands()
    {
        Play.Level();
        Baro b = B;
        Text fuel = b.transform.Find("Fuel Canvas/Fuel").GetComponent<Text>();
        Input.SetAxis("Horizontal", 1);
        Host.Run(1);
        Input.SetAxis("Horizontal", 0);
        Assert.Equal(0, b.transform.position.x, 1); // the camera looks along +z: Horizontal walks +x, 3 a second
        Assert.Equal(90, b.transform.eulerAngles.y, 1);
        Host.Run(4.5f);
        Assert.Equal(100, b.energy); // 20 a second on the ground, no further than 100
        Assert.Equal("100%", fuel.text);

        Input.SetButton("Lift", true);
        Host.Run(1.5f);
        Assert.Equal(100, b.energy); // jumping off the ground spends nothing
        Host.Run(1);
        Assert.True(b.transform.position.y > 1);
        Assert.InRange(b.energy, 95, 99.5f); // hovering spends 5 a second
        Input.SetButton("Lift", false);
        b.GetComponent<Animator>().Triggers.Clear();
        Host.Run(4);
        Assert.Contains("land", b.GetComponent<Animator>().Triggers);
        Assert.Equal(0, b.transform.position.y, 1);
        Assert.Equal(b.energy.ToString("0") + "%", fuel.text);

        GameManager.instance.FreezeBaro();
        Vector3 at = b.transform.position;
        Input.SetAxis("Vertical", 1);
        Host.Run(0.5f);
        Assert.Equal(at, b.transform.position);
    }

    [Fact]
    public void AHardHitByAnythingButTheGroundMakesBaroARagdollUntilHeRevives()
    {
        Play.Level();
        Baro b = B;
        foreach (var (name, speed) in new[] { ("Rock", 6f), ("Ground", 20f), ("Rock", 20f) })
        {
            GameObject g = Make(name, b.transform.position + new Vector3(-1.5f, 0.5f, 0), typeof(BoxCollider), typeof(Rigidbody));
            g.GetComponent<Rigidbody>().useGravity = false;
            g.GetComponent<Rigidbody>().velocity = new Vector3(speed, 0, 0);
            Host.Run(0.3f);
            Assert.Equal(speed > 10 && name != "Ground", Ps.baroDied);
            Object.DestroyImmediate(g);
            b.GetComponent<Rigidbody>().velocity = Vector3.zero; // he stands again before the next throw
        }
        Assert.False(b.GetComponent<Animator>().enabled);
        Assert.True(b.GetComponent<Rigidbody>().isKinematic);
        Assert.False(b.bones[0].GetComponent<Rigidbody>().isKinematic);
        Assert.Null(b.remote.transform.parent); // the remote is dropped

        b.BaroRevive();
        Assert.True(b.GetComponent<Animator>().enabled && b.GetComponent<CapsuleCollider>().enabled);
        Assert.True(b.bones[0].GetComponent<Rigidbody>().isKinematic);
        Assert.Equal("Hand", b.remote.transform.parent.name);
    }

    [Fact]
    public void BaroFootstepsFollowTheSurface()
    {
        Play.Level();
        Baro b = B;
        AudioSource steps = b.GetComponents<AudioSource>()[0];
        Terrain t = Make("Terrain", new Vector3(40, 0, -10), typeof(Terrain), typeof(TerrainCollider)).GetComponent<Terrain>();
        t.terrainData = new TerrainData { size = new Vector3(30, 10, 20), Alphamaps = new float[1, 3, 3] { { { 1, 0, 0 }, { 0, 1, 0.1f }, { 0, 0.2f, 0.8f } } } };
        t.terrainData.splatPrototypes = new[] { "grass_a", "dirt_b", "white_c" }.Select(n => new SplatPrototype { texture = new Texture2D(1, 1) { name = n } }).ToArray();
        var walks = new (float x, string name, string mat, string step)[]
        {
            (45, null, null, "Grass"), (55, null, null, "Dirt"), (65, null, null, "Stone"),
            (100, "modular_platform 2", "metal", "Metal"), (140, "big rock", "rock", "Stone"),
            (180, "Bridge", "old wood", "Wood"), (220, "Bridge 2", "paint", "Wood"), // none: no new step
        };
        foreach (var w in walks)
        {
            if (w.name != null)
            {
                GameObject g = Make(w.name, new Vector3(w.x, -0.5f, 0), typeof(BoxCollider), typeof(MeshRenderer));
                g.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = w.mat };
                g.transform.localScale = new Vector3(20, 1, 20);
            }
            b.transform.position = new Vector3(w.x, 0, 0);
            Host.Run(0.1f);
            steps.Stop();
            Input.SetAxis("Vertical", 1);
            Host.Run(0.5f);
            Input.SetAxis("Vertical", 0);
            Assert.Equal("Step " + w.step, steps.clip.name);
        }
        Assert.Equal(6, steps.Played.Count);
    }

    [Fact]
    public void ABadCubeFailsTheLevelOnceTheBeaconIsPlacedAndUntilItLeaves()
    {
        Play.Level();
        Assert.Equal("2", Find("Things needed Canvas(Clone)/Needed panel/Needed text").GetComponent<Text>().text);
        Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(-5, 0, 3));
        Host.Run(0.1f);
        Assert.True(Vector3.Distance(new Vector3(-5, 0, 3), Ps.transform.position) < 0.01f); // the zone follows the tool cursor
        Input.mousePosition = Camera.main.WorldToScreenPoint(Level.BeaconSpot);
        Host.Run(0.1f);

        Put("Corrupted cube", 5.2f, 1);
        Assert.Equal(1, Ps.redOnGround);
        Assert.False(Red());
        Play.Beacon();
        SpriteRenderer zone = Ps.transform.Find("Radius").GetComponent<SpriteRenderer>();
        Assert.True(Red());
        Assert.Equal("Zone corrupted", zone.sprite.name);
        Assert.Equal("", Sounds()); // it came in before the beacon

        Put("Corrupted cube", -7, 0);
        Assert.False(Red());
        Assert.Equal("Zone", zone.sprite.name);
        Put("Corrupted cube", 5.2f, 1);
        Assert.True(Red());
        Assert.Equal("Corrupted", Sounds());
    }

    [Fact]
    public void BaroBlownUpDiesOnceAndTheWinThenPaysFiveLess()
    {
        Play.Level();
        Play.Beacon();
        Play.Do("select SmallBomb", Play.At(Level.BaroStart + new Vector3(0, 0, -1.5f)), "key B", "wait 0.6");
        Assert.True(Ps.baroDied);
        Assert.False(B.GetComponent<Animator>().enabled); // the blast made him a ragdoll
        Assert.Null(B.remote.transform.parent);
        Assert.NotEqual("YOU DIED", Title());
        Play.Do("wait 1");
        Assert.Equal("YOU DIED", Title());
        Play.Do("wait 1");
        Assert.Equal(1, GameManager.instance.deathCount);
        Assert.Equal("Lose", Sounds());

        Play.Do("button Undo Button", "select SmallBomb", Play.At(Level.BombSpot), "key B", "wait 3");
        Assert.Equal("COMPLETED", Title());
        Assert.Equal(30, PlayerPrefs.GetInt("MetaData"));
    }

    [Fact]
    public void TheWinWaitsForTheFullScoreHeldDelayToWinAndBaroPlantsTheFlag()
    {
        Play.Level();
        Play.Beacon();
        Put("Data cube A", 5.2f, 1.2f, 0);
        Put("Data cube B", 5.2f, -1.2f, 0.6f);
        Assert.Equal("DATA: 2/2", Ps.scoreText.text);
        Put("Data cube B", -5, 3, 0.6f);
        Assert.Equal("DATA: 1/2", Ps.scoreText.text);
        Put("Data cube B", 5.2f, -1.2f, 0.8f);
        Assert.False(Ps.won);
        Host.Run(0.4f);
        Assert.True(Ps.won);
        Assert.True(B.flag.activeSelf);
        Assert.Contains("win", B.GetComponent<Animator>().Triggers);
        Assert.True(B.frozen);
    }

    [Fact]
    public void AnUndoRefreshesTheZoneCountOfBadCubes()
    {
        Play.Level();
        Play.Do("click -11 0 0", "select SmallBomb", "click -5.5 0 0", "key B", "wait 3");
        Assert.Equal(1, Ps.redOnGround);
        UndoManager.instance.UndoAction(); // the cube is put back outside, tagged "Bad" again
        Host.Run(0.6f);
        Assert.Equal(0, Ps.redOnGround);
        Assert.False(Red());
    }

    [Fact]
    public void InTheFactoryTheGameUIWaitsForTheCrate()
    {
        Load(() =>
        {
            GameManager.instance.currentTheme = Find("Theme").GetComponent<ThemeForLevel>().currentTheme = Theme.Factory;
            Find("UI Canvas").GetComponent<CanvasGroup>().alpha = 0;
        });
        CanvasGroup ui = Find("UI Canvas").GetComponent<CanvasGroup>();
        Host.Run(1);
        Assert.Equal(0, ui.alpha);
        Ps.OpenCrate();
        Ps.ShowGameUI();
        Host.Run(1);
        Assert.True(ui.alpha > 0.5f && ui.interactable && GameManager.instance.isAllUIVisible);
    }
}
