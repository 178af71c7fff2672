/*
 * Exercises Baro's movement, death and undo, footsteps, the beacon's point zone, the win delay,
 * themes, input-device detection, the camera and small level components, each test starting from a
 * freshly loaded scene 2. Setup goes through Host: reset, register the level, load the first
 * scene, then run simulated seconds or single frames. Meanwhile the test sets axes, buttons and
 * keys on Input or sends text commands through Play. Make and Host.Build add objects and
 * components into the running scene, and Put moves an object and lets time pass. Assertions then
 * read the GameManager and PointSystem singletons, which every test reloads first.
 */
using System;
using System.Linq;
using AlienFXManagedWrapper;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CinematicEffects;
using Xunit;
using static Xunit.Assert;
using Object = UnityEngine.Object;
using Theme = GameManager.Theme;

public class PlayerAndLevelTests
{
    /// <summary>
    /// These shortcuts are read on every use, so they follow whatever scene the last Load or
    /// Play.Level created.
    /// </summary>
    static PointSystem Ps => PointSystem.instance;
    static GameManager Gm => GameManager.instance;
    static Baro B => Gm.baro;
    /// <summary>
    /// The result banner's text comes from the first Text under the winning canvas prefab; tests
    /// compare it with "YOU DIED" or "COMPLETED".
    /// </summary>
    static string Title() => Ps.winningCanvasPrefab.GetComponentInChildren<Text>().text;
    /// <summary>
    /// Names of every clip the effects source has played, joined by commas, so an empty string
    /// means no effect has played yet.
    /// </summary>
    static string Sounds() => string.Join(",", AudioManager.instance.sfxSource.Played.Select(c => c.name));
    /// <summary>
    /// The score text counts as red when its green channel is below 0.1, the sign here that a
    /// corrupted cube sits in the point zone.
    /// </summary>
    static bool Red() => Ps.scoreText.color.g < 0.1f;
    static GameObject Find(string name) => GameObject.Find(name);
    static T Get<T>(string name) => Find(name).GetComponent<T>();
    static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);

    /// <summary>
    /// Same setup as Play.Level, but extra runs inside Host.Build after the scene loads and before
    /// any time passes, so it can find scene objects by name and change them before their first
    /// frames.
    /// </summary>
    static void Load(Action extra)
    {
        Host.Reset();
        Level.Register();
        Host.LoadFirstScene(2);
        Host.Build(extra);
        // The cursor is put over the beacon spot before time runs, because the point system's
        // transform follows the cursor's world point.
        Input.mousePosition = Camera.main.WorldToScreenPoint(Level.BeaconSpot);
        Host.Run(0.1f);
    }

    /// <summary>
    /// Holds an axis for the given simulated seconds, then zeros it so later runs are no longer
    /// driven by it.
    /// </summary>
    static void Hold(string axis, float value, float seconds)
    {
        Input.SetAxis(axis, value);
        Host.Run(seconds);
        Input.SetAxis(axis, 0);
    }

    /// <summary>
    /// Moves a named object to (x, 0.5, z) and runs wait seconds so triggers and scoring see the
    /// new position; a wait of 0 leaves that to the next run.
    /// </summary>
    static void Put(string name, float x, float z, float wait = 0.2f)
    {
        Find(name).transform.position = V(x, 0.5f, z);
        Host.Run(wait);
    }

    static GameObject Make(string name, params Type[] types) => Make(name, default, types);

    /// <summary>
    /// The position is set before the components are added, in the given order, inside one
    /// Host.Build call, so they start where the object already is.
    /// </summary>
    static GameObject Make(string name, Vector3 at, params Type[] types)
    {
        var g = new GameObject(name);
        g.transform.position = at;
        Host.Build(() => Array.ForEach(types, t => g.AddComponent(t)));
        return g;
    }

    [Fact]
    public void BaroWalksJumpsHoversAndLandsToWalkAtHisOwnSpeed()
    {
        Play.Level();
        Baro b = B;
        Transform t = b.transform;
        Text fuel = Get<Text>("Baro/Fuel Canvas/Fuel");
        Hold("Horizontal", 1, 1);
        // The first second of input only turns him to face +x (yaw 90); x stays within 1 of 0.
        Equal(0, t.position.x, 1);
        Equal(90, t.eulerAngles.y, 1);
        // Standing for 4.5 s lets the fuel readout reach 100% before the lift spends some.
        Host.Run(4.5f);
        Equal("100%", fuel.text);
        Input.SetButton("Lift", true);
        Host.Run(1);
        True(t.position.y > 1);
        // One second of lift raises him above y 1 and spends between 0.5 and 5 units of energy.
        InRange(b.energy, 95, 99.5f);
        Input.SetButton("Lift", false);
        // Earlier triggers are cleared, so only a landing after the lift is released can satisfy
        // the "land" check.
        b.GetComponent<Animator>().Triggers.Clear();
        Host.Run(4);
        Contains("land", b.GetComponent<Animator>().Triggers);
        float x = t.position.x;
        Hold("Horizontal", 1, 1);
        // A second of walking after the landing moves him about 3 units along x.
        Equal(x + 3, t.position.x, 1);
        // Once frozen, vertical input leaves his position exactly unchanged over half a second.
        Gm.FreezeBaro();
        Input.SetAxis("Vertical", 1);
        Vector3 at = t.position;
        Host.Run(0.5f);
        Equal(at, t.position);
    }

    [Fact]
    public void HeldKeysDriveTheInputManagersAxesForBaroAndAPilotedDrone()
    {
        // Saving the flying drone's key as unlocked gives it a tool; the keyboard commands then
        // reach Baro and the drone through the input axes.
        Play.Unlocked("flyingDrone");
        Play.Do("hold D 1", "wait 4");
        True(B.transform.position.x > -1);
        Play.Do("hold Space 0.5");
        True(B.transform.position.y > 1 && B.energy < 100);
        // The drone is placed at (0, 1, 0) and clicked just above before Space and D steer it. It
        // ends above y 2, moving along +x.
        Play.Do("select FlyingDrone", "click 0 1 0", "wait 0.1", "click 0 1.2 0", "hold Space 0.5", "hold D 0.5");
        Rigidbody drone = Object.FindObjectOfType<FlyingDrone>().GetComponent<Rigidbody>();
        True(drone.position.y > 2 && drone.velocity.x > 0);
    }

    [Fact]
    public void AHardHitButByTheGroundKillsBaro()
    {
        Play.Level();
        Rigidbody b = B.GetComponent<Rigidbody>();
        // A death is not undone inside the loop, so the lethal case comes last. A rock at 6 and an
        // object named Ground at 20 leave baroDied false, and a rock at 20 gives 20 > 10 and not
        // Ground, so true.
        foreach (var (name, speed) in new[] { ("Rock", 6f), ("Ground", 20f), ("Rock", 20f) })
        {
            // Each body starts 1.5 to his left and 0.5 up, without gravity, flying at him along
            // +x.
            Rigidbody g = Make(name, b.position + V(-1.5f, 0.5f, 0), typeof(BoxCollider), typeof(Rigidbody)).GetComponent<Rigidbody>();
            g.useGravity = false;
            g.velocity = V(speed, 0, 0);
            Host.Run(0.3f);
            Equal(speed > 10 && name != "Ground", Ps.baroDied);
            // The body is removed and Baro stopped so the next case starts from rest.
            Object.DestroyImmediate(g.gameObject);
            b.velocity = Vector3.zero;
        }
        // After the death his main body is kinematic, the first bone's body is not, and the remote
        // has left his hand.
        True(b.isKinematic && !B.bones[0].GetComponent<Rigidbody>().isKinematic && !B.remote.transform.parent);
    }

    [Fact]
    public void BaroFootstepsFollowTheSurface()
    {
        Play.Level();
        AudioSource steps = B.GetComponents<AudioSource>()[0];
        // The terrain spans x 40 to 70. Its alphamap is one row of three cells across x, so x 45,
        // 55 and 65 fall on weights {1,0,0}, {0,1,0.1} and {0,0.2,0.8}. The heaviest layer picks
        // the step: grass, dirt, and white_c at 0.8 giving Stone.
        Make("Terrain", V(40, 0, -10), typeof(Terrain), typeof(TerrainCollider)).GetComponent<Terrain>().terrainData = new TerrainData
        {
            size = V(30, 10, 20),
            Alphamaps = new float[,,] { { { 1, 0, 0 }, { 0, 1, 0.1f }, { 0, 0.2f, 0.8f } } },
            splatPrototypes = new[] { "grass_a", "dirt_b", "white_c" }.Select(n => new SplatPrototype { texture = new Texture2D(1, 1) { name = n } }).ToArray(),
        };
        // Every object off the terrain gets a material named "old wood", yet only the one named
        // Bridge gives Wood, so the object's name picks the surface.
        foreach (var (x, name, step) in new[] { (45, "", "Grass"), (55, "", "Dirt"), (65, "", "Stone"), (100, "modular_platform", "Metal"), (140, "rock", "Stone"), (180, "Bridge", "Wood") })
        {
            if (name != "")
            {
                GameObject g = Make(name, V(x, -0.5f, 0), typeof(BoxCollider), typeof(MeshRenderer));
                g.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "old wood" };
                g.transform.localScale = V(20, 1, 20);
            }
            Put("Baro", x, 0, 0.1f);
            // The source is stopped so the clip read afterwards is one chosen while walking on
            // this surface.
            steps.Stop();
            Hold("Vertical", 1, 0.5f);
            Equal("Step " + step, steps.clip.name);
        }
        // From the bridge onto a rock slab at the same height, with no fall between.
        Make("rock slab", V(180, -0.5f, 20), typeof(BoxCollider)).transform.localScale = V(20, 1, 20);
        // At z 8 he is on the bridge, which spans z -10 to 10. The slab spans z 10 to 30 at the
        // same top height, so 1.5 s forward carries him past z 10.5 onto it.
        Put("Baro", 180, 8);
        Hold("Vertical", 1, 1.5f);
        True(B.transform.position.z > 10.5f);
        Equal("Step Stone", steps.clip.name);
    }

    [Fact]
    public void ABadCubeFailsWithABeaconUntilItLeaves()
    {
        Play.Level();
        // The needed panel starts at 2.
        Equal("2", Get<Text>("Things needed Canvas(Clone)/Needed panel/Needed text").text);
        // Moving the cursor moves the point system, whose transform lands within 0.01 of the
        // cursor's world point.
        Input.mousePosition = Camera.main.WorldToScreenPoint(V(-5, 0, 3));
        Host.Run(0.1f);
        True(Vector3.Distance(V(-5, 0, 3), Ps.transform.position) < 0.01f);
        Input.mousePosition = Camera.main.WorldToScreenPoint(Level.BeaconSpot);
        // The corrupted cube is inside the zone before any beacon exists and does not turn the
        // score red.
        Put("Corrupted cube", 5.2f, 1);
        False(Red());
        Play.Beacon();
        SpriteRenderer zone = Get<SpriteRenderer>("Point Zone/Radius");
        True(Red());
        Equal("Zone corrupted", zone.sprite.name);
        // Placing the beacon over a cube already inside plays no sound; only a later entry plays
        // "Corrupted".
        Equal("", Sounds());
        // Taking the cube out clears the red, and bringing it back sets it again.
        Put("Corrupted cube", -7, 0);
        False(Red());
        Put("Corrupted cube", 5.2f, 1);
        True(Red());
        Equal("Corrupted", Sounds());
    }

    [Fact]
    public void BaroBlownUpDiesOnceAndCostsFive()
    {
        // The light controller is added before the first frames, so it has committed the starting
        // colour when the test begins.
        Load(() => new GameObject("AlienFX").AddComponent<AlienFXBehavior>());
        Play.Beacon();
        // A small bomb is placed 1.5 behind Baro's start and set off with B.
        Play.Do("select SmallBomb", Play.At(Level.BaroStart + V(0, 0, -1.5f)), "key B");
        // Fuel is read after placing the bomb but before the blast, so the undo can be checked
        // against it.
        float fuel = B.energy;
        Play.Do("wait 0.6");
        True(Ps.baroDied);
        False(B.GetComponent<Animator>().enabled || B.remote.transform.parent);
        Equal(0xFFFF0000, AlienFXWrapperMap.Committed); // the lights turn red, the beacon does not
        NotEqual(new Color(7.04f, 0.72f, 0.31f), Get<MeshRenderer>("Beacon(Clone)").sharedMaterial.GetColor("_EmissionColor"));
        // The banner is not shown 0.6 s after the blast; 2 s later it reads "YOU DIED".
        NotEqual("YOU DIED", Title());
        Play.Do("wait 2");
        Equal("YOU DIED", Title());
        // Only one death is counted for the blast.
        Equal(1, Gm.deathCount);
        Equal("Lose", Sounds());
        NotEqual(fuel, B.energy, 0.5f);
        // Undo restores the state before the blast: alive, fuel within 0.5 of the value read,
        // lights blue, animator and capsule on, bones kinematic again and the remote in his hand.
        Play.Do("button Undo Button");
        False(Ps.baroDied);
        Equal(fuel, B.energy, 0.5f);
        Equal(0xFF00D8FF, AlienFXWrapperMap.Committed);
        True(B.GetComponent<Animator>().enabled && B.bones[0].GetComponent<Rigidbody>().isKinematic);
        True(B.GetComponent<CapsuleCollider>().enabled && !B.GetComponent<Rigidbody>().isKinematic);
        Equal("Hand", B.remote.transform.parent.name);
        // The undo put the first bomb back beside him: it is taken back, or B would blow him up again.
        Play.Do(Play.At(Level.BaroStart + V(0, 0.4f, -1.5f), "rclick"), "select SmallBomb", Play.At(Level.BombSpot), "key B", "wait 3");
        // With the second bomb at the bomb spot the level completes and 30 is saved as MetaData.
        Equal("COMPLETED", Title());
        Equal(30, PlayerPrefs.GetInt("MetaData"));
        True(Vector3.Distance(Level.BaroStart + V(0, 0.02f, 0), B.transform.position) < 0.01f, "revived, he stands where he was saved");
    }

    [Fact]
    public void TheWinWaitsDelayToWin()
    {
        Play.Level();
        Play.Beacon();
        // Cube A enters with no wait; cube B's 0.6 s lets both count, giving 2/2.
        Put("Data cube A", 5.2f, 1.2f, 0);
        Put("Data cube B", 5.2f, -1.2f, 0.6f);
        Equal("DATA: 2/2", Ps.scoreText.text);
        // Taking B out drops the score to 1/2.
        Put("Data cube B", -5, 3, 0.6f);
        Equal("DATA: 1/2", Ps.scoreText.text);
        // B back in for 0.8 s is not yet a win, but 0.4 s more is. Had the earlier 0.6 s at 2/2
        // still counted, 0.6 + 0.8 = 1.4 s would already pass 1.2, so the delay restarts when the
        // count drops.
        Put("Data cube B", 5.2f, -1.2f, 0.8f);
        False(Ps.won);
        Host.Run(0.4f);
        // The win freezes Baro, shows his flag and fires the "win" trigger.
        True(Ps.won && B.frozen && B.flag.activeSelf);
        Contains("win", B.GetComponent<Animator>().Triggers);
    }

    [Fact]
    public void AnUndoRefreshesTheBadCount()
    {
        Play.Level();
        // The first click places the beacon at (-11, 0, 0). The bomb at (-5.5, 0, 0) then leaves
        // one corrupted cube counted in redOnGround, which keeps the score red and blocks the win.
        Play.Do("click -11 0 0", "select SmallBomb", "click -5.5 0 0", "key B", "wait 3");
        Equal(1, Ps.redOnGround);
        True(Red() && !Ps.won);
        UndoManager.instance.UndoAction(); // the cube is back out, "Bad"
        // The count is refreshed within 0.6 s of the undo.
        Host.Run(0.6f);
        Equal(0, Ps.redOnGround);
        False(Red());
    }

    [Fact]
    public void FactoryUIWaitsForTheCrate()
    {
        Load(() =>
        {
            // The Factory theme is set on both the manager and the scene's theme object, and the
            // UI hidden, before the first frame.
            Gm.currentTheme = Get<ThemeForLevel>("Theme").currentTheme = Theme.Factory;
            Get<CanvasGroup>("UI Canvas").alpha = 0;
        });
        CanvasGroup ui = Get<CanvasGroup>("UI Canvas");
        Host.Run(1);
        // In this theme the UI stays hidden for a second while the crate is unopened.
        Equal(0, ui.alpha);
        Ps.OpenCrate();
        // After opening the crate and showing the game UI, it fades above half within a second and
        // becomes interactable.
        Ps.ShowGameUI();
        Host.Run(1);
        True(ui.alpha > 0.5f && ui.interactable && Gm.isAllUIVisible);
    }

    [Fact]
    public void PlayManagerTimeAndFriction()
    {
        // The terrain's collider has a physic material named Friction once the level starts.
        Load(() => Make("Terrain", typeof(Terrain), typeof(TerrainCollider)));
        Equal("Friction", Get<TerrainCollider>("Terrain").material.name);
        Get<PlayManager>("PlayManager").SlowTimeSlider(0.5f);
        // The slider's 0.5 survives a pause: time scale reads 0.5, then 0 while paused, then 0.5
        // again, one frame each.
        foreach (bool paused in new[] { false, true, false })
        {
            Gm.isPaused = paused;
            Host.Frame();
            Equal(paused ? 0 : 0.5f, Time.timeScale);
        }
    }

    [Fact]
    public void ThemesSetFogLightAndMusic()
    {
        Play.Level();
        // The level starts in its night look: fog at density 0.03, dark grey ambient light and
        // music from the night list.
        True(RenderSettings.fog && RenderSettings.fogDensity == 0.03f && RenderSettings.ambientLight == new Color(0.1f, 0.1f, 0.1f));
        Equal((Color)new Color32(39, 67, 94, 255), RenderSettings.fogColor);
        AudioManager am = AudioManager.instance;
        Contains(am.musicSource.clip, am.firstPlanetMusicList_Night);
        foreach (Theme t in new[] { Theme.P1Day, Theme.Buffer })
        {
            // A new ThemeForLevel object takes over within one frame. P1Day turns the fog off and
            // Buffer turns it on, and both give skybox ambient and day music.
            Make("Theme " + t, typeof(ThemeForLevel)).GetComponent<ThemeForLevel>().currentTheme = t;
            Host.Frame();
            Equal(t == Theme.Buffer, RenderSettings.fog);
            Equal(UnityEngine.Rendering.AmbientMode.Skybox, RenderSettings.ambientMode);
            Contains(am.musicSource.clip, am.firstPlanetMusicList_Day);
        }
        // The fog colour left at the end is the one the Buffer theme set.
        Equal((Color)new Color32(118, 190, 240, 255), RenderSettings.fogColor);
    }

    [Fact]
    public void BeaconAndLightsTurnRed()
    {
        Load(() => new GameObject("AlienFX").AddComponent<AlienFXBehavior>());
        // The committed light colour is blue right after loading.
        uint red = 0xFFFF0000, blue = 0xFF00D8FF;
        Equal(blue, AlienFXWrapperMap.Committed);
        Play.Beacon();
        Material mat = Get<MeshRenderer>("Beacon(Clone)").sharedMaterial;
        Light light = Find("Beacon(Clone)").GetComponentInChildren<Light>();
        Color r = new Color(7.04f, 0.72f, 0.31f);
        // A corrupted cube in the zone turns the beacon's emission and light to colour r and
        // commits red; taking it out commits blue again.
        Put("Corrupted cube", 5.2f, 1);
        Equal(r, mat.GetColor("_EmissionColor"));
        True(light.enabled && light.color == r);
        Equal(red, AlienFXWrapperMap.Committed);
        Put("Corrupted cube", -7, 0);
        Equal(blue, AlienFXWrapperMap.Committed);
    }

    [Fact]
    public void InputStateFollowsTheDevice()
    {
        Play.Level();
        Make("Input", typeof(InputControl));
        // In order, the horizontal axis and the Q key give mouse state, joystick button 3 and the
        // right stick's vertical axis give controller, and Mouse X switches back to mouse.
        var steps = new[] { (KeyCode.None, "Horizontal", false), (KeyCode.Joystick1Button3, "", true), (KeyCode.Q, "", false), (KeyCode.None, "VerticalRightJoystick", true), (KeyCode.None, "Mouse X", false) };
        foreach (var (key, axis, pad) in steps)
        {
            Input.SetKey(key, true);
            Hold(axis, 1, 0.02f);
            Equal(pad ? GameManager.InputState.Controller : GameManager.InputState.Mouse, Gm.inputState);
            // The key is released and a frame run, so each step starts with nothing held.
            Input.SetKey(key, false);
            Host.Frame();
        }
    }

    [Fact]
    public void ShiftF3TogglesTheUI()
    {
        Play.Level();
        CanvasGroup ui = Get<CanvasGroup>("UI Canvas");
        // DevTools on the UI canvas reads Shift+F3; Shift stays held for both presses.
        Host.Build(() => ui.gameObject.AddComponent<DevTools>());
        Input.SetKey(KeyCode.LeftShift, true);
        Play.Do("key F3");
        // Unpaused, Shift+F3 hides the canvas and clears isAllUIVisible.
        False(ui.alpha > 0 || Gm.isAllUIVisible);
        Gm.isPaused = true;
        Play.Do("key F3");
        // A press while paused sets isAllUIVisible again but leaves alpha at 0; the canvas shows
        // one frame after unpausing.
        True(ui.alpha == 0 && Gm.isAllUIVisible);
        Gm.isPaused = false;
        Host.Frame();
        Equal(1, ui.alpha);
    }

    [Fact]
    public void DemoModeIdles()
    {
        Play.Level();
        GameObject g = Make("Convention"), video = Make("Idle video canvas");
        video.transform.SetParent(g.transform);
        video.SetActive(false);
        // Demo mode is switched on inside Build, and the manager is kept across scene loads so it
        // still runs after the menu loads.
        Host.Build(() => g.AddComponent<ConventionBuildManager>().isDemoBool = true);
        Object.DontDestroyOnLoad(g);
        Gm.isPaused = true;
        // Half-second frames keep 600 s of simulated idling to few frames.
        Host.FrameTime = 0.5f;
        Host.Run(250);
        // Mouse input at 250 s restarts the idle time. 250 s later the level is still loaded, and
        // 51 s more (301 s since the input) returns to scene 1.
        Hold("Mouse Y", -1, 0.5f);
        Host.Run(250);
        Equal(2, Gm.currentSceneIndex);
        Host.Run(51);
        Equal(1, Gm.currentSceneIndex);
        // Thirty more idle seconds in the menu show the idle video and mute the music; Space ends
        // both.
        Host.Run(30);
        True(video.activeSelf && AudioManager.instance.musicSource.mute);
        Play.Do("key Space");
        False(video.activeSelf || AudioManager.instance.musicSource.mute);
    }

    [Fact]
    public void CameraAndCursor()
    {
        Play.Level();
        Camera cam = Camera.main;
        Transform target = B.transform;
        float distance = Vector3.Distance(cam.transform.position, target.position), yaw = cam.transform.eulerAngles.y;
        // xSpeed is static. It is set to 10 for one frame of right-drag, which turns the camera 10
        // degrees, then set to 3 again before other tests run.
        RotateToMouse.xSpeed = 10;
        Input.SetAxis("Mouse X", 1);
        Input.SetMouseButton(1, true);
        Host.Frame();
        RotateToMouse.xSpeed = 3;
        Equal(yaw + 10, cam.transform.eulerAngles.y, 2);
        Input.SetMouseButton(1, false);
        Input.SetAxis("Zoom", 1);
        Host.Frame();
        // One frame of zoom input brings the camera zoomSpeed closer to Baro.
        Equal(distance - RotateToMouse.zoomSpeed, Vector3.Distance(cam.transform.position, target.position), 2);
        // Fifty frames of fade-in bring the near blur radius to between 40 and 41.2.
        for (int i = 0; i < 50; i++, Host.Frame()) cam.GetComponent<CameraEffectsManager>().DepthOfFieldFadeIn();
        InRange(cam.GetComponent<DepthOfField>().focus.nearBlurRadius, 40, 41.2f);
        Host.Build(() => cam.gameObject.AddComponent<EnableCameraDepthInForward>());
        var fx = Make("Jet flame", typeof(ParticleSystemRenderer), typeof(NoMotionBlurParticles)).GetComponent<ParticleSystemRenderer>();
        CursorManager cursor = Object.FindObjectOfType<CursorManager>();
        // The right stick held for 0.4 s moves the cursor to about x 0.7. The same frames set the
        // camera's depth texture mode and the flame renderer's motion vector mode.
        Hold("HorizontalRightJoystick", 1, 0.4f);
        Equal(DepthTextureMode.Depth, cam.depthTextureMode);
        Equal(MotionVectorGenerationMode.Camera, fx.motionVectorGenerationMode);
        Equal(0.7f, cursor.cursorPos.x, 2);
    }

    [Fact]
    public void LevelHelpers()
    {
        Play.Level();
        Baro b = B;
        var bad = Get<Rigidbody>("Corrupted cube");
        // Half a second lets the cube settle; adding and at once destroying a WarpedObject leaves
        // its body awake.
        Host.Run(0.5f);
        Host.Build(() => Object.Destroy(bad.gameObject.AddComponent<WarpedObject>()));
        Host.Frame();
        False(bad.IsSleeping());
        // The renderer of this trigger zone shows only while Baro is inside it.
        GameObject zone = Make("Bomb radius", V(-3, 0.5f, 12), typeof(BoxCollider), typeof(MeshRenderer), typeof(BombRadius), typeof(TriggerDetectionLevel1));
        zone.GetComponent<BoxCollider>().isTrigger = true;
        Put("Baro", -3, 12, 0.1f);
        True(zone.GetComponent<MeshRenderer>().enabled);
        Put("Baro", -3, 6, 0.1f);
        False(zone.GetComponent<MeshRenderer>().enabled);
        Put("Corrupted cube", -3, 12);
        // A corrupted cube inside makes the zone not good; a tutorial cube added at the same spot
        // makes it good again.
        False(zone.GetComponent<TriggerDetectionLevel1>().good);
        Make("Tutorial cube", V(-3, 0.5f, 12), typeof(BoxCollider), typeof(Rigidbody));
        Host.Run(0.1f);
        True(zone.GetComponent<TriggerDetectionLevel1>().good);
        var cube = Find("Data cube A");
        // Baro put 1.3 from data cube A starts collecting, turned to yaw 180 with the collector
        // gun out. A second later the cube is collected, hidden and without a rigidbody, and he
        // has stopped.
        Put("Baro", 0, 1.3f, 0.4f);
        True(b.collecting && b.collectorGun.activeSelf);
        Equal(180, b.transform.eulerAngles.y, 0);
        Host.Run(1);
        True(cube.GetComponent<CollectCubes>().collected && !b.collecting);
        False(cube.GetComponent<MeshRenderer>().enabled || cube.GetComponent<Rigidbody>());
        // Within one frame the bone at (50, 0, 0) turns to face its target at (51, 5, 0).
        OverideBone near = Make("Bone", V(50, 0, 0), typeof(OverideBone)).GetComponent<OverideBone>();
        near.target = Make("Up", V(51, 5, 0)).transform;
        GameObject label = Make("Label"), shadow = Make("Blob shadow", typeof(BlobShadowBaro));
        label.transform.SetParent(cube.transform, false);
        Host.Build(() => label.AddComponent<UIAboveFollow>().offset = Vector3.up);
        shadow.transform.SetParent(b.transform, false);
        DrawingLineHAB rope = Make("Ropes", typeof(LineRenderer), typeof(DrawingLineHAB)).GetComponent<DrawingLineHAB>();
        rope.hab = label.transform;
        rope.hook = near.transform;
        Host.Frame();
        True(Vector3.Angle(near.transform.forward, near.target.position - near.transform.position) < 0.1f);
        near.target.position = V(55, 0, 0);
        Quaternion q = near.transform.rotation;
        Host.Frame();
        Equal(q, near.transform.rotation); // past angleToCheck
        // With offset Vector3.up, the label ends 2 units above the cube it is parented to.
        Equal(cube.transform.position + 2 * Vector3.up, label.transform.position);
        // Rope point 1 is at the hook's position.
        Equal(near.transform.position, rope.GetComponent<LineRenderer>().GetPosition(1));
        // With Baro lifted to y 3, the shadow under him stays at y 0.02.
        b.transform.position = V(0, 3, 3);
        Host.Frame();
        Equal(0.02f, shadow.transform.position.y, 3);
    }
}
