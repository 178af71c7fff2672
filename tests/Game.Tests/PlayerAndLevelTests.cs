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

    [Fact]
    public void PlayManagerStopsTimeWhilePausedSlowsItBySliderAndGivesTheTerrainFriction()
    {
        Load(() => Make("Terrain", Vector3.zero, typeof(Terrain), typeof(TerrainCollider)));
        Assert.Equal("Friction", Find("Terrain").GetComponent<TerrainCollider>().material.name);
        Find("PlayManager").GetComponent<PlayManager>().SlowTimeSlider(0.5f);
        Host.Frame();
        Assert.Equal(0.5f, Time.timeScale);
        GameManager.instance.isPaused = true;
        Host.Frame();
        Assert.Equal(0, Time.timeScale);
        GameManager.instance.isPaused = false;
        Host.Frame();
        Assert.Equal(0.5f, Time.timeScale);
    }

    [Fact]
    public void ThemesSetFogLightAndMusic()
    {
        Play.Level(); // P1Night
        Assert.True(RenderSettings.fog);
        Assert.Equal((Color)new Color32(39, 67, 94, 255), RenderSettings.fogColor);
        Assert.Equal(0.03f, RenderSettings.fogDensity);
        Assert.Equal(UnityEngine.Rendering.AmbientMode.Flat, RenderSettings.ambientMode);
        Assert.Equal(new Color(0.1f, 0.1f, 0.1f), RenderSettings.ambientLight);
        AudioSource music = AudioManager.instance.musicSource;
        Assert.Contains(music.clip, AudioManager.instance.firstPlanetMusicList_Night);
        Assert.True(music.isPlaying);
        foreach (Theme t in new[] { Theme.P1Day, Theme.Buffer })
        {
            Make("Theme " + t, Vector3.zero, typeof(ThemeForLevel)).GetComponent<ThemeForLevel>().currentTheme = t;
            Host.Frame();
            Assert.Equal(t == Theme.Buffer, RenderSettings.fog);
            Assert.Equal(UnityEngine.Rendering.AmbientMode.Skybox, RenderSettings.ambientMode);
            Assert.Contains(music.clip, AudioManager.instance.firstPlanetMusicList_Day); // Buffer keeps the music
        }
        Assert.Equal((Color)new Color32(118, 190, 240, 255), RenderSettings.fogColor);
    }

    [Fact]
    public void TheBeaconAndTheLightingDeviceTurnRedOnABadCubeOrADeath()
    {
        Load(() => new GameObject("AlienFX").AddComponent<AlienFXBehavior>());
        uint red = 0xFFFF0000, blue = 0xFF00D8FF;
        Assert.Equal(blue, AlienFXWrapperMap.Committed);
        Play.Beacon();
        GameObject beacon = Find("Beacon(Clone)");
        Material mat = beacon.GetComponent<MeshRenderer>().sharedMaterial;
        Light light = beacon.GetComponentInChildren<Light>();
        Color r = new Color(7.04f, 0.72f, 0.31f), bl = new Color(0.8f, 4.4f, 7.04f);
        Assert.Equal(bl, mat.GetColor("_EmissionColor"));
        Put("Corrupted cube", 5.2f, 1);
        Assert.Equal(r, mat.GetColor("_EmissionColor"));
        Assert.True(light.enabled && light.color == r); // P1Night
        Assert.Equal(red, AlienFXWrapperMap.Committed);
        Put("Corrupted cube", -7, 0);
        Assert.Equal(bl, light.color);
        Assert.Equal(blue, AlienFXWrapperMap.Committed);
        B.HitByExplosion();
        Host.Frame();
        Assert.Equal(red, AlienFXWrapperMap.Committed);
        Assert.Equal(bl, mat.GetColor("_EmissionColor"));
        UndoManager.instance.UndoAction();
        Host.Frame();
        Assert.Equal(blue, AlienFXWrapperMap.Committed);
    }

    [Fact]
    public void InputStateFollowsTheLastDeviceUsed()
    {
        Play.Level();
        Make("Input", Vector3.zero, typeof(InputControl));
        var steps = new (Action set, GameManager.InputState state)[]
        {
            (() => Input.SetAxis("Horizontal", 1), GameManager.InputState.Mouse), // the left stick alone
            (() => Input.SetKey(KeyCode.Joystick1Button3, true), GameManager.InputState.Controller),
            (() => Input.SetKey(KeyCode.Joystick1Button3, false), GameManager.InputState.Controller),
            (() => Input.SetKey(KeyCode.Q, true), GameManager.InputState.Mouse),
            (() => Input.SetAxis("VerticalRightJoystick", -1), GameManager.InputState.Controller),
            (() => Input.SetAxis("Mouse X", 1), GameManager.InputState.Mouse),
            (() => Input.SetKey(KeyCode.JoystickButton0, true), GameManager.InputState.Controller),
            (() => Input.mousePosition += Vector3.one, GameManager.InputState.Mouse),
        };
        foreach (var s in steps)
        {
            s.set();
            Host.Frame();
            Assert.Equal(s.state, GameManager.instance.inputState);
            foreach (string a in new[] { "Horizontal", "VerticalRightJoystick", "Mouse X" }) Input.SetAxis(a, 0);
            foreach (KeyCode k in new[] { KeyCode.Q, KeyCode.JoystickButton0 }) Input.SetKey(k, false);
            Host.Frame();
        }
    }

    [Fact]
    public void ShiftF3HidesAndShowsTheGameUIExceptDuringAPauseOrTheIntro()
    {
        Play.Level();
        CanvasGroup ui = Find("UI Canvas").GetComponent<CanvasGroup>();
        Host.Build(() => ui.gameObject.AddComponent<DevTools>());
        Play.Do("key F3");
        Assert.Equal(1, ui.alpha);
        Input.SetKey(KeyCode.LeftShift, true);
        Play.Do("key F3");
        Assert.Equal(0, ui.alpha);
        Assert.False(GameManager.instance.isAllUIVisible);
        GameManager.instance.isPaused = true;
        Play.Do("key F3");
        Assert.True(GameManager.instance.isAllUIVisible);
        Assert.Equal(0, ui.alpha);
        GameManager.instance.isPaused = false;
        Host.Frame();
        Assert.Equal(1, ui.alpha);
        GameManager.instance.currentTheme = Theme.Intro_Theme;
        Play.Do("key F3");
        Assert.Equal(1, ui.alpha);
    }

    [Fact]
    public void DemoModeGoesBackToTheMenuWhenIdleAndPlaysTheIdleVideoThere()
    {
        Play.Level();
        GameObject video = null;
        Host.Build(() =>
        {
            var g = new GameObject("Convention");
            video = new GameObject("Idle video canvas");
            video.transform.SetParent(g.transform);
            video.SetActive(false);
            g.AddComponent<ConventionBuildManager>().isDemoBool = true;
            Object.DontDestroyOnLoad(g);
        });
        GameManager.instance.isPaused = true; // the count runs on unscaled time
        Host.FrameTime = 0.5f;
        Host.Run(250);
        Input.SetAxis("Mouse Y", -1);
        Host.Frame();
        Input.SetAxis("Mouse Y", 0);
        Host.Run(250);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        Host.Run(51);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Host.Run(28);
        Assert.False(video.activeSelf);
        Host.Run(1.5f);
        Assert.True(video.activeSelf && AudioManager.instance.musicSource.mute);
        Play.Do("key Space");
        Assert.False(video.activeSelf || AudioManager.instance.musicSource.mute);
    }

    [Fact]
    public void TheCameraOrbitsOnTheRightButtonZoomsFadesItsBlurAndDrawsDepth()
    {
        Play.Level();
        Camera cam = Camera.main;
        Transform target = cam.GetComponent<RotateToMouse>().target;
        float distance = Vector3.Distance(cam.transform.position, target.position), yaw = cam.transform.eulerAngles.y;
        Input.SetAxis("Mouse X", 1);
        Host.Frame();
        Assert.Equal(yaw, cam.transform.eulerAngles.y, 2);
        RotateToMouse.xSpeed = 10; // as Options sets it
        Input.SetMouseButton(1, true);
        Host.Frame();
        Assert.Equal(yaw + 10, cam.transform.eulerAngles.y, 2);
        Input.SetMouseButton(1, false);
        Input.SetAxis("Zoom", 1);
        Host.Frame();
        Assert.Equal(distance - RotateToMouse.zoomSpeed, Vector3.Distance(cam.transform.position, target.position), 2);
        RotateToMouse.xSpeed = 3;

        DepthOfField dof = cam.GetComponent<DepthOfField>();
        for (int i = 0; i < 50; i++)
        {
            cam.GetComponent<CameraEffectsManager>().DepthOfFieldFadeIn();
            Host.Frame();
        }
        Assert.InRange(dof.focus.nearBlurRadius, 40, 41.2f); // 60 a second, stopping once past 40
        Assert.Equal(345, dof.focus.focusPlane);

        Host.Build(() => cam.gameObject.AddComponent<EnableCameraDepthInForward>());
        GameObject other = Make("Camera 2", Vector3.zero, typeof(Camera));
        other.GetComponent<Camera>().depthTextureMode = DepthTextureMode.DepthNormals;
        Host.Build(() => other.AddComponent<EnableCameraDepthInForward>());
        ParticleSystemRenderer fx = Make("Jet flame", Vector3.zero, typeof(ParticleSystemRenderer), typeof(NoMotionBlurParticles)).GetComponent<ParticleSystemRenderer>();
        Host.Frame();
        Assert.Equal(DepthTextureMode.Depth, cam.depthTextureMode);
        Assert.Equal(DepthTextureMode.DepthNormals, other.GetComponent<Camera>().depthTextureMode);
        Assert.Equal(MotionVectorGenerationMode.Camera, fx.motionVectorGenerationMode);

        CursorManager cursor = Object.FindObjectOfType<CursorManager>();
        Input.SetAxis("HorizontalRightJoystick", 1);
        Host.Run(0.4f);
        Assert.Equal(0.7f, cursor.cursorPos.x, 2);
        Host.Run(2);
        Assert.Equal(1, cursor.cursorPos.x);
    }

    [Fact]
    public void TheLevelHelpersFollowTheirObjects()
    {
        Play.Level();
        Baro b = B;
        Rigidbody bad = Find("Corrupted cube").GetComponent<Rigidbody>(), good = Find("Data cube B").GetComponent<Rigidbody>();
        Host.Run(0.5f);
        Assert.True(bad.IsSleeping() && good.IsSleeping());
        Host.Build(() => { bad.gameObject.AddComponent<WarpedObject>(); good.gameObject.AddComponent<WarpedObject>().collected = true; });
        Object.Destroy(bad.GetComponent<WarpedObject>());
        Object.Destroy(good.GetComponent<WarpedObject>());
        Host.Frame();
        Assert.False(bad.IsSleeping()); // unlinked, it wakes up
        Assert.True(good.IsSleeping() && bad.GetComponent<BoxCollider>().enabled);

        GameObject zone = Make("Bomb radius", new Vector3(-3, 0.5f, 12), typeof(BoxCollider), typeof(MeshRenderer), typeof(BombRadius), typeof(TriggerDetectionLevel1));
        zone.GetComponent<BoxCollider>().isTrigger = true;
        zone.GetComponent<MeshRenderer>().enabled = false;
        b.transform.position = new Vector3(-3, 0, 12);
        Host.Run(0.1f);
        Assert.True(zone.GetComponent<MeshRenderer>().enabled);
        Put("Baro", -3, 6, 0.1f);
        Assert.False(zone.GetComponent<MeshRenderer>().enabled);
        Put("Corrupted cube", -3, 12);
        Assert.False(zone.GetComponent<TriggerDetectionLevel1>().good); // tagged
        Make("Tutorial cube", new Vector3(-3, 0.5f, 12), typeof(BoxCollider), typeof(Rigidbody));
        Host.Run(0.1f);
        Assert.True(zone.GetComponent<TriggerDetectionLevel1>().good);

        GameObject cube = Find("Data cube A");
        b.transform.position = new Vector3(0, 0, 1.3f);
        Host.Run(0.4f);
        Assert.True(b.collecting && b.collectorGun.activeSelf);
        Assert.Equal(180, b.transform.eulerAngles.y, 0); // he faces the cube
        Host.Run(1);
        Assert.True(cube.GetComponent<CollectCubes>().collected && !b.collecting);
        Assert.False(cube.GetComponent<MeshRenderer>().enabled || cube.GetComponent<Rigidbody>());

        OverideBone near = Make("Bone", new Vector3(50, 0, 0), typeof(OverideBone)).GetComponent<OverideBone>();
        OverideBone far = Make("Bone 2", new Vector3(60, 0, 0), typeof(OverideBone)).GetComponent<OverideBone>();
        near.target = Make("Up", new Vector3(51, 5, 0)).transform;
        far.target = Make("Aside", new Vector3(65, 1, 0)).transform;
        GameObject label = Make("Label", Vector3.zero), shadow = Make("Blob shadow", Vector3.zero, typeof(BlobShadowBaro));
        label.transform.SetParent(cube.transform, false);
        Host.Build(() => label.AddComponent<UIAboveFollow>().offset = Vector3.up);
        shadow.transform.SetParent(b.transform, false);
        DrawingLineHAB rope = Make("Ropes", Vector3.zero, typeof(LineRenderer), typeof(DrawingLineHAB)).GetComponent<DrawingLineHAB>();
        rope.hab = label.transform;
        rope.hook = near.transform;
        CoffeMug mug = Make("Mug", Vector3.zero, typeof(CoffeMug)).GetComponent<CoffeMug>();
        Host.Set(mug, "coffeeMesh", Make("Coffee", Vector3.zero));
        mug.SetMugFilled(false);
        Host.Frame();
        Assert.True(Vector3.Angle(near.transform.forward, near.target.position - near.transform.position) < 0.1f);
        Assert.Equal(Quaternion.identity, far.transform.rotation); // beyond angleToCheck
        Assert.Equal(cube.transform.position + 2 * Vector3.up, label.transform.position);
        Assert.True(Vector3.Angle(label.transform.forward, label.transform.position - Camera.main.transform.position) < 0.1f);
        Assert.Equal(near.transform.position, rope.GetComponent<LineRenderer>().GetPosition(1));
        Assert.False(mug.isFilled);
        b.transform.position = new Vector3(0, 3, 3);
        Host.Frame();
        Assert.Equal(0.02f, shadow.transform.position.y, 3);
        Assert.True(b.transform.position.y > 2);
    }
}
