// The host's part of the game: what Unity's scenes, prefabs and assets would hold, built in code.
// No game rule lives here; the scripts in src/ do all the playing.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityStandardAssets.CinematicEffects;
using T = Tool.ToolTypes;

public static class Level
{
    // The Tool assets by type.
    public static readonly Dictionary<T, Tool> Tools = new Dictionary<T, Tool>();
    // Places on the ground of scene 2: where the beacon and the bomb go in the default run.
    public static readonly Vector3 BeaconSpot = new Vector3(4, 0, 0), BombSpot = new Vector3(-1.5f, 0, 0);
    /// <summary>
    /// Baro's spawn point in MakeBaro. Common aims the camera at him, so this point also fixes
    /// where the camera of scenes 2 and 4 starts.
    /// </summary>
    public static readonly Vector3 BaroStart = new Vector3(-3, 0, 6);
    /// <summary>
    /// All four are set by MakeManagers during Register and stay null until it has run. Common
    /// hands GmPrefab and AmPrefab to each scene's PlayManager, and GameManager gets the other two.
    /// </summary>
    public static GameObject GmPrefab, AmPrefab, ToolsSettingPrefab, ToolMousePrefab;
    // The hats by hatID (0: the default one); CharacterSetup puts the saved one on Baro's head.
    public static readonly GameObject[] Hats = new GameObject[3];

    /// <summary>
    /// Built once in Register and shared by reference. The needed canvas goes to every PointSystem,
    /// the unlock canvas and bar go to the buffer scene's NewToolSceneManager, explosion goes to
    /// every bomb prefab, and dust fills both of Baro's dust fields.
    /// </summary>
    static GameObject neededCanvas, unlockCanvas, unlockBar, explosion, dust;

    /// <summary>
    /// Must run before any scene is loaded: Program calls it before Host.LoadFirstScene. The order
    /// inside matters. explosion has to exist before MakeTool builds the bombs, Hats before
    /// MakeBaro reads it, and Tools must be filled before the loop at the end registers one
    /// tutorial scene per key.
    /// </summary>
    public static void Register()
    {
        // Starting from an empty dictionary means a repeated call rebuilds every Tool asset
        // instead of mixing new entries with earlier ones.
        Tools.Clear();
        // The spending canvas is registered with Resources under its own name, with its amount
        // text on an Amount child.
        GameObject spending = Prefab("Canvas_Spending", typeof(Canvas), typeof(SpendingUI));
        Go("Amount", spending, typeof(TextMeshProUGUI));
        Resources.Register("Canvas_Spending", spending);
        Resources.Register("Canvas_Tool_UX", Prefab("Canvas_Tool_UX", typeof(Canvas)));
        Resources.Register("JammedCanvas", Prefab("JammedCanvas", typeof(Canvas)));
        explosion = Prefab("Explosion", typeof(AudioSource));
        dust = Prefab("Dust");
        neededCanvas = Prefab("Things needed Canvas", typeof(Canvas));
        // Needed panel is the middle child, so the text sits two levels below the canvas.
        Go("Needed text", Go("Needed panel", neededCanvas), typeof(Text));
        unlockCanvas = Prefab("Unlock Canvas", typeof(Canvas));
        Go("Tool list", Go("Unlock panel", unlockCanvas));
        unlockBar = Prefab("Tool bar");
        Go("Icon_Tool", unlockBar, typeof(Image));
        Go("Tool_Name", unlockBar, typeof(Text));
        // Enum.GetValues walks every ToolTypes value. None is skipped, so it gets no asset, icon,
        // prefab or tutorial scene.
        foreach (T t in Enum.GetValues(typeof(T)))
            if (t != T.None) Tools[t] = MakeTool(t);
        MakeManagers();
        // The assignment in parentheses stores the prefab in the array and then hands it on, so
        // each hat's hatIndex equals its slot: Hats[2].hatIndex is 2.
        for (int i = 0; i < Hats.Length; i++) (Hats[i] = Prefab("Hat " + i, typeof(HatsSetup))).Get<HatsSetup>().hatIndex = i;

        // The menu's builder is empty, so scene 1 gets no objects from here.
        SceneManager.Register(1, "Menu", () => { });
        // Scenes 2 and 4 share BuildLevel, so both get the same layout.
        SceneManager.Register(2, "Level", BuildLevel);
        SceneManager.Register(3, "Buffer", BuildBuffer);
        SceneManager.Register(4, "Level 2", BuildLevel);
        // Each tutorial scene's index is 10 plus the tool's enum value, and its name is
        // "Tutorial_" plus the type. A tool whose value is 3 would register at 13. All of them
        // share BuildTutorial.
        foreach (T t in Tools.Keys) SceneManager.Register(10 + (int)t, Tools[t].tutorialSceneToLoad, BuildTutorial);
    }

    // ---- helpers ----

    // A child is parented before its components are added, so that a prefab's parts stay assets.
    static GameObject Go(string name, GameObject parent, params Type[] types)
    {
        var g = new GameObject(name);
        // worldPositionStays false keeps the child's local pose at identity instead of preserving
        // its world pose, so a later At is relative to the parent.
        if (parent != null) g.transform.SetParent(parent.transform, false);
        Add(g, types);
        return g;
    }

    /// <summary>
    /// Components are added in the order given. This matters where code later reads several of one
    /// kind by index, such as the plank's two FixedJoints and Baro's three AudioSources.
    /// </summary>
    static GameObject Prefab(string name, params Type[] types) => Add(Host.Prefab(name), types);

    /// <summary>
    /// Each Renderer other than a SpriteRenderer gets a material of its own, named after the object
    /// in lower case, so no two renderers share one. BeaconEmissive later receives exactly this
    /// material.
    /// </summary>
    static GameObject Add(GameObject g, Type[] types)
    {
        foreach (Type t in types)
            if (g.AddComponent(t) is Renderer r && !(r is SpriteRenderer))
                r.sharedMaterial = new Material((Shader)null) { name = g.name.ToLower() };
        return g;
    }

    /// <summary>
    /// Sets the local position, so on a child it is an offset from the parent. It returns the
    /// object so calls can be chained.
    /// </summary>
    static GameObject At(this GameObject g, float x, float y, float z)
    {
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    static GameObject Box(this GameObject g, float y, float sx, float sy, float sz, bool trigger = false)
    {
        // The existing BoxCollider is reused, or one is added when there is none. Only the
        // centre's y is set: x and z stay 0.
        var b = g.GetComponent<BoxCollider>() ?? g.AddComponent<BoxCollider>();
        b.center = new Vector3(0, y, 0);
        b.size = new Vector3(sx, sy, sz);
        b.isTrigger = trigger;
        return g;
    }

    /// <summary>
    /// Deactivates the object. Used for parts that start hidden: hooks, ropes, the smoke, the
    /// second support, the flag.
    /// </summary>
    static GameObject Off(this GameObject g)
    {
        g.SetActive(false);
        return g;
    }

    static C Get<C>(this GameObject g) => g.GetComponent<C>();
    /// <summary>
    /// Makes a child holding a TextMeshProUGUI and returns that component rather than the object.
    /// </summary>
    static TextMeshProUGUI Tmp(string name, GameObject parent) => Go(name, parent, typeof(TextMeshProUGUI)).Get<TextMeshProUGUI>();
    static AudioClip Clip(string name) => new AudioClip(name, 1);
    static Material Mat(string name) => new Material((Shader)null) { name = name };

    /// <summary>
    /// With a null action the button gets no listener here, as with Retry and Reset on the winning
    /// canvas.
    /// </summary>
    static GameObject Button(string name, GameObject parent, UnityAction action)
    {
        GameObject g = Go(name, parent, typeof(RectTransform), typeof(Image), typeof(Button));
        if (action != null) g.Get<Button>().onClick.AddListener(action);
        return g;
    }

    // ---- tools ----

    static Tool MakeTool(T type)
    {
        // Every field is derived from the enum name. For example, Plank_Wood gives iconName "Plank
        // Wood", description "The plank wood." and tutorialSceneToLoad "Tutorial_Plank_Wood".
        Tool t = ScriptableObject.CreateInstance<Tool>();
        t.name = type.ToString();
        t.type = type;
        t.iconName = type.ToString().Replace("_", " ");
        t.description = "The " + t.iconName.ToLower() + ".";
        t.tooltip = "Left click to place, right click to remove";
        // Only the beacon, the balloon, both planks and the support pole are non-electrical. Every
        // other type is electrical.
        t.electrical = !(type == T.Beacon || type == T.HotAirBalloon || type == T.Plank_Wood
            || type == T.Plank_Metal || type == T.SupportPole);
        // The grapple, magnet grapple and support pole take two clicks to place. Every other tool
        // takes one.
        t.numClickToPlace = type == T.Grapple || type == T.MagnetGrapple || type == T.SupportPole ? 2 : 1;
        t.refundable = true;
        t.sprite = new Sprite { name = t.name };
        t.tutorialSceneToLoad = "Tutorial_" + type;
        t.video = new VideoClip(t.name, 4);
        // These two come last because they read fields set above. The icon uses sprite and type,
        // and the prefab uses type and name, and it gets this Tool as tooltype.
        t.menuIcon = MenuIcon(t);
        t.prefab = ToolPrefab(t);
        return t;
    }

    // The toolbar icon: the button (ToolsButton) under a parent that also holds the amount text.
    static GameObject MenuIcon(Tool t)
    {
        // The Amount text is a sibling of the button, not its child. Only the Beacon's ToolsButton
        // is given a reference to it.
        GameObject root = Prefab("Icon_" + t.name, typeof(RectTransform));
        GameObject b = Go("Button_" + t.name, root, typeof(RectTransform), typeof(Image), typeof(Button), typeof(ToolsButton));
        TextMeshProUGUI amount = Tmp("Amount", root);
        b.Get<Image>().sprite = t.sprite;
        ToolsButton tb = b.Get<ToolsButton>();
        tb.toolAsset = t;
        tb.amount = 99; // the serialized amount: tools without a counter in PointSystem show "-" and stay enabled
        if (t.type == T.Beacon) tb.toolAmount = amount;
        // A click on the Button calls OnPointerDown. Program's select command picks a tool by
        // pressing this Button.
        b.Get<Button>().onClick.AddListener(tb.OnPointerDown);
        return root;
    }

    static GameObject ToolPrefab(Tool t)
    {
        GameObject g;
        switch (t.type)
        {
            case T.Beacon:
                // BeaconEmissive gets the renderer's own material, made by Add, and a child light
                // 1.2 above the base.
                g = Prefab("Beacon", typeof(MeshRenderer), typeof(ToolBase), typeof(BeaconEmissive)).Box(0.5f, 0.5f, 1, 0.5f);
                Host.Set(g.Get<BeaconEmissive>(), "mat", g.Get<MeshRenderer>().sharedMaterial);
                Host.Set(g.Get<BeaconEmissive>(), "light", Go("Light", g, typeof(Light)).At(0, 1.2f, 0).Get<Light>());
                break;
            case T.SmallBomb:
            case T.MediumBomb:
            case T.LargeBomb:
                // size is the distance from SmallBomb in the enum. For sizes 0, 1 and 2,
                // explosionPower below is 500, 800 and 1100, and radius is 4, 5 and 6.
                int size = t.type - T.SmallBomb;
                g = Prefab(t.name, typeof(MeshRenderer), typeof(AudioSource), typeof(Rigidbody), typeof(BombBase), typeof(UndoSystem_Bombs)).Box(0.2f, 0.4f, 0.4f, 0.4f);
                Go("Model", g, typeof(MeshRenderer));
                GameObject radius = Go("Radius", g, typeof(MeshRenderer));
                // The radius preview starts hidden. BombBase holds its renderer as visualRadius.
                radius.Get<MeshRenderer>().enabled = false;
                BombBase bomb = g.Get<BombBase>();
                g.Get<Rigidbody>().isKinematic = true; // its own body: clicks on it reach it when it sits on a cube
                bomb.explosionPower = 500 + 300 * size;
                bomb.radius = 4 + size;
                // The explosion spawns at a socket 0.25 above the base. Every bomb prefab shares
                // the single explosion prefab from Register.
                bomb.explosionSocket = Go("Socket", g).At(0, 0.25f, 0).transform;
                bomb.explosionPrefab = explosion;
                Host.Set(bomb, "visualRadius", radius.Get<MeshRenderer>());
                Host.Set(bomb, "explosionSounds", new[] { Clip("Explosion 1"), Clip("Explosion 2") });
                break;
            case T.HotAirBalloon:
                g = Prefab("HotAirBalloon", typeof(UndoSystem_HAB));
                // The balloon floats 2.5 up with gravity off. The hook is its sibling, not its
                // child, so the hook's body moves freely and is tied back only by the spring joint
                // below.
                GameObject balloon = Go("Balloon", g, typeof(MeshRenderer), typeof(SphereCollider), typeof(Rigidbody), typeof(AudioSource), typeof(HotAirBalloon)).At(0, 2.5f, 0);
                balloon.Get<Rigidbody>().useGravity = false;
                Go("Basket", balloon, typeof(MeshRenderer)).At(0, -0.8f, 0);
                Go("Ropes", balloon, typeof(LineRenderer));
                GameObject hook = Go("Hook", g, typeof(MeshRenderer), typeof(Rigidbody), typeof(FixedJoint)).Box(0, 0.2f, 0.2f, 0.2f).At(0, 0.1f, 0);
                balloon.Get<HotAirBalloon>().hook = hook;
                SpringJoint rope = balloon.AddComponent<SpringJoint>(); // the ropes: the hook and what it holds hang from the balloon
                // The hook starts 2.5 - 0.1 = 2.4 below the balloon, exactly maxDistance, so the
                // spring (1000, damped by 50) holds it from the first frame.
                rope.connectedBody = hook.Get<Rigidbody>(); rope.spring = 1000; rope.damper = 50; rope.maxDistance = 2.4f;
                Host.Set(balloon.Get<HotAirBalloon>(), "oneShotHab", Clip("Burner"));
                balloon.Get<AudioSource>().clip = Clip("Burner loop");
                balloon.Get<AudioSource>().loop = true;
                break;
            case T.Rocket:
                g = Prefab("Rocket", typeof(MeshRenderer), typeof(Rigidbody), typeof(FixedJoint), typeof(Rocket), typeof(UndoSystem_Rocket)).Box(0.4f, 0.3f, 0.8f, 0.3f);
                // The smoke and the rotation ring start inactive, and Rocket holds references to
                // both.
                g.Get<Rocket>().smoke = Go("Smoke", g).Off();
                g.Get<Rocket>().rotRing = Go("Rotation Ring", g, typeof(Animator)).Off();
                break;
            case T.Plank_Wood:
            case T.Plank_Metal:
                // FixedJoint is listed twice to give the plank two joints. GetComponents returns
                // them in the order they were added, so joints[0] goes to End A and joints[1] to
                // End B.
                g = Prefab(t.name, typeof(MeshRenderer), typeof(Rigidbody), typeof(FixedJoint), typeof(FixedJoint), typeof(PlankBase), typeof(UndoSystem_Planks)).Box(0.05f, 3, 0.1f, 0.4f);
                // Wood breaks at 300, metal at 600.
                g.Get<PlankBase>().breakForce = t.type == T.Plank_Wood ? 300 : 600;
                FixedJoint[] joints = g.GetComponents<FixedJoint>();
                for (int i = 0; i < 2; i++)
                {
                    // Each end is a trigger at x = -1.5 or 1.5, the two ends of the 3-long plank
                    // collider. It links PlankInteract to the plank and to that end's joint.
                    PlankInteract end = Go(i == 0 ? "End A" : "End B", g, typeof(PlankInteract)).Box(0, 0.3f, 0.3f, 0.5f, true).At(i == 0 ? -1.5f : 1.5f, 0.05f, 0).Get<PlankInteract>();
                    end.pb = g.Get<PlankBase>();
                    end.joint = joints[i];
                }
                break;
            case T.Grapple:
                g = Prefab("Grapple", typeof(Rigidbody), typeof(FixedJoint), typeof(Animator), typeof(AudioSource), typeof(GrappleBase), typeof(UndoSystem_Grapple)).Box(0.15f, 0.3f, 0.3f, 0.3f);
                GameObject model = Go("Model", g, typeof(SkinnedMeshRenderer));
                GrappleBase gb = g.Get<GrappleBase>();
                g.Get<AudioSource>().clip = Clip("Reeling");
                g.Get<AudioSource>().loop = true;
                // The hook and rope start inactive. The looping reel sound sits on the grapple
                // root.
                gb.grappleHook = Go("Hook", g, typeof(MeshRenderer), typeof(Rigidbody), typeof(FixedJoint)).Box(0, 0.2f, 0.2f, 0.2f).Off();
                gb.rope = Go("Rope", g, typeof(LineRenderer)).Off();
                Host.Set(gb, "baseSocket", model.transform);
                // DefaultRaycastLayers leaves out Ignore Raycast (layer 2), so a raycast with this
                // mask passes through Baro and the point zones, which are put on that layer.
                Host.Set(gb, "mask", (LayerMask)Physics.DefaultRaycastLayers);
                break;
            case T.MagnetGrapple:
                g = Prefab("MagnetGrapple", typeof(MeshRenderer), typeof(Rigidbody), typeof(FixedJoint), typeof(MagneticGrapple)).Box(0.15f, 0.3f, 0.3f, 0.3f);
                g.Get<MagneticGrapple>().grappleHook = Go("Hook", g, typeof(MeshRenderer), typeof(Rigidbody), typeof(FixedJoint)).Box(0, 0.2f, 0.2f, 0.2f).Off();
                break;
            case T.FlyingDrone:
                g = Prefab("FlyingDrone", typeof(MeshRenderer), typeof(Rigidbody), typeof(AudioSource), typeof(FlyingDrone), typeof(UndoSystem_Drone)).Box(0.15f, 0.6f, 0.3f, 0.6f);
                // The drone ignores gravity. Its battery bar is an Image on a canvas 0.6 above it.
                g.Get<Rigidbody>().useGravity = false;
                g.Get<FlyingDrone>().bar = Go("Bar", Go("Battery Canvas", g, typeof(Canvas)).At(0, 0.6f, 0), typeof(Image)).Get<Image>();
                break;
            case T.SupportPole:
                // The mouse reaches the body hit, and each part has its own: SupportPole gets it through a trigger around the first support.
                g = Prefab("SupportPole", typeof(SupportPole), typeof(UndoSystem_Support)).Box(0.2f, 0.5f, 0.5f, 0.5f, true);
                SupportPole sp = g.Get<SupportPole>();
                sp.support1 = Go("Support 1", g, typeof(MeshRenderer), typeof(Rigidbody), typeof(FixedJoint)).Box(0.1f, 0.3f, 0.2f, 0.3f);
                // The pole starts inactive, with its collider off and its body kinematic. Support
                // 2 also starts inactive, so at placement only Support 1 and the root trigger are
                // live.
                GameObject pole = Go("Pole", g, typeof(MeshRenderer), typeof(Rigidbody)).Box(0, 1, 1, 1).Off();
                pole.Get<BoxCollider>().enabled = false;
                pole.Get<Rigidbody>().isKinematic = true;
                sp.pole = pole.transform;
                sp.support2 = Go("Support 2", g, typeof(MeshRenderer), typeof(Rigidbody), typeof(FixedJoint)).Box(0.1f, 0.3f, 0.2f, 0.3f).Off().transform;
                Host.Set(sp, "mask", (LayerMask)Physics.DefaultRaycastLayers);
                break;
            case T.ObjectScaler:
                g = Prefab("ObjectScaler", typeof(MeshRenderer), typeof(ObjectScaler), typeof(UndoSystem_ObjectScaler)).Box(0.2f, 0.4f, 0.4f, 0.4f);
                break;
            case T.WarpZone:
                // The warp zone is a 0.3-radius sphere. Its radius visual starts hidden and is
                // passed to WarpZone as visualRadius.
                g = Prefab("WarpZone", typeof(MeshRenderer), typeof(SphereCollider), typeof(Rigidbody), typeof(FixedJoint), typeof(WarpZone), typeof(UndoSystem_WarpZone));
                g.Get<SphereCollider>().radius = 0.3f;
                GameObject visual = Go("Radius", g, typeof(MeshRenderer), typeof(Animator));
                visual.Get<MeshRenderer>().enabled = false;
                // Two positions give the link line a single segment.
                Go("Line", g, typeof(LineRenderer)).Get<LineRenderer>().positionCount = 2;
                WarpZone wz = g.Get<WarpZone>();
                Host.Set(wz, "visualRadius", visual.Get<MeshRenderer>());
                wz.selectedMat = Mat("selected");
                wz.preSelectedMat = Mat("preselected");
                break;
            default: // ForcefieldWall
                g = Prefab("ForcefieldWall", typeof(MeshRenderer), typeof(Rigidbody), typeof(ForcefieldWall), typeof(UndoSystem_ForcefieldWall)).Box(0.1f, 0.4f, 0.2f, 0.4f);
                // Kinematic, so the wall stays where it is placed. Its Wall child has a 2 by 2 by
                // 0.1 box centred one unit up.
                g.Get<Rigidbody>().isKinematic = true;
                Go("Wall", g, typeof(MeshRenderer)).Box(1, 2, 2, 0.1f);
                break;
        }
        // Stamps the Tool and the delete sound on every ToolBase on the prefab. This overload
        // skips children made inactive by Off.
        foreach (ToolBase tb in g.GetComponentsInChildren<ToolBase>())
        {
            tb.tooltype = t;
            tb.deleteSound = Clip("Delete");
        }
        return g;
    }

    // ---- persistent managers and their prefabs ----

    static void MakeManagers()
    {
        // The tool mouse and settings prefabs are built first because GameManager receives both
        // below.
        ToolMousePrefab = Prefab("Tool Mouse", typeof(MeshRenderer));

        ToolsSettingPrefab = Prefab("Tool Settings", typeof(Canvas), typeof(CanvasGroup), typeof(ToolsSetting));
        ToolsSetting ts = ToolsSettingPrefab.Get<ToolsSetting>();
        ts.textName = Tmp("Tool Name", ToolsSettingPrefab);
        ts.powerSlider = Go("Power Slider", ToolsSettingPrefab, typeof(Slider)).Get<Slider>();
        // The power slider runs 0 to 2000 and the delay slider 0 to 10, with minValue left at 0.
        // Each change calls the matching ToolsSetting handler.
        ts.powerSlider.maxValue = 2000;
        ts.powerSlider.onValueChanged.AddListener(ts.PowerSlider);
        ts.powertext = Tmp("Power", ToolsSettingPrefab);
        ts.delaySlider = Go("Delay Slider", ToolsSettingPrefab, typeof(Slider)).Get<Slider>();
        ts.delaySlider.maxValue = 10;
        ts.delaySlider.onValueChanged.AddListener(ts.DelaySlider);
        ts.delayText = Tmp("Delay", ToolsSettingPrefab);
        ts.breakForceText = Tmp("Break force", ToolsSettingPrefab);
        Button("Done", ToolsSettingPrefab, ts.DoneButton);
        Button("Delete", ToolsSettingPrefab, ts.DeleteButton);

        // One object carries four managers. FeedbackManager's texts sit under the Feedback Canvas
        // child, and Program.Report looks the warning up by the path Feedback Canvas/Warning.
        GmPrefab = Prefab("GameManager", typeof(GameManager), typeof(ToolAmountTracker), typeof(FeedbackManager), typeof(LocalizationManager));
        Host.Set(GmPrefab.Get<GameManager>(), "toolMousePrefab", ToolMousePrefab);
        Host.Set(GmPrefab.Get<GameManager>(), "toolsSettingPrefab", ToolsSettingPrefab);
        GameObject feedback = Go("Feedback Canvas", GmPrefab, typeof(Canvas));
        Host.Set(GmPrefab.Get<FeedbackManager>(), "warningText", Tmp("Warning", feedback));
        Host.Set(GmPrefab.Get<FeedbackManager>(), "feedbackText", Tmp("Feedback", feedback));

        AmPrefab = Prefab("AudioManager", typeof(AudioManager));
        AudioManager am = AmPrefab.Get<AudioManager>();
        am.musicSource = Go("Music", AmPrefab, typeof(AudioSource)).Get<AudioSource>();
        // Music loops. The sfx source is left at its default.
        am.musicSource.loop = true;
        am.sfxSource = Go("Sounds", AmPrefab, typeof(AudioSource)).Get<AudioSource>();
        am.winningSound = Clip("Win");
        am.firstPlanetMusicList_Day = new List<AudioClip> { Clip("Day 1"), Clip("Day 2") };
        am.firstPlanetMusicList_Night = new List<AudioClip> { Clip("Night 1"), Clip("Night 2") };
    }

    // ---- scenes ----

    // What every playable scene holds: the managers, the scoring zone, the game UI, the camera.
    static PointSystem Common(Transform cameraTarget, Vector3 zoneAt)
    {
        // Built fresh in each playable scene. ToolManager's fields take every tool except the
        // Beacon, which goes to PopulateToolsUI instead, so Tools must already be filled.
        GameObject needed = Go("NEEDED IN EACH LEVEL", null, typeof(ProgressManager), typeof(ToolManager), typeof(UndoManager), typeof(CheatCodes));
        ToolManager tm = needed.Get<ToolManager>();
        tm.sb = Tools[T.SmallBomb]; tm.mb = Tools[T.MediumBomb]; tm.lb = Tools[T.LargeBomb];
        tm.hab = Tools[T.HotAirBalloon]; tm.wp = Tools[T.Plank_Wood]; tm.mp = Tools[T.Plank_Metal];
        tm.r = Tools[T.Rocket]; tm.g = Tools[T.Grapple]; tm.mg = Tools[T.MagnetGrapple];
        tm.fd = Tools[T.FlyingDrone]; tm.sp = Tools[T.SupportPole]; tm.oS = Tools[T.ObjectScaler];
        tm.wZ = Tools[T.WarpZone]; tm.ffw = Tools[T.ForcefieldWall];
        GameObject play = Go("PlayManager", needed, typeof(PlayManager));
        // Each scene's PlayManager receives the manager prefabs.
        Host.Set(play.Get<PlayManager>(), "gmPrefab", GmPrefab);
        Host.Set(play.Get<PlayManager>(), "amPrefab", AmPrefab);
        play.Get<PlayManager>().frictionMaterial = new PhysicMaterial("Friction");

        GameObject ui = Go("UI Canvas", null, typeof(Canvas), typeof(CanvasGroup));
        Text score = Go("Score", ui, typeof(Text)).Get<Text>();
        GameObject tools = Go("Panel Tools", ui, typeof(RectTransform), typeof(Animator), typeof(PopulateToolsUI), typeof(SelectToolsWithController));
        Host.Set(tools.Get<PopulateToolsUI>(), "beacon", Tools[T.Beacon]);
        // The Trash and winning canvas buttons reach GameManager.instance and UndoManager.instance
        // only when clicked, not while this scene is being built.
        Button("Trash", ui, () => GameManager.instance.TrashAll());
        // The info panel has a canvas of its own and sits 200 units up on it.
        GameObject info = Go("Panel_Tool_Info", Go("Canvas Tool Info", null, typeof(Canvas), typeof(CanvasGroup)), typeof(RectTransform)).At(0, 200, 0);
        foreach (string n in new[] { "_Tool Name", "_Tool Info", "_Tool Inputs" }) Tmp(n, info);
        Go("_Tool function", info, typeof(Image));
        Go("EventSystem", null, typeof(EventSystem));
        Go("Cursor", null, typeof(CursorManager));

        // The winning canvas: its first Text is the title.
        GameObject win = Go("Winning Canvas", null, typeof(Canvas), typeof(CanvasGroup));
        Go("Title", Go("Winning Panel", win, typeof(Animator)), typeof(Text));
        GameObject meta = Go("Panel MetaData", win, typeof(Animator));
        Button("Retry button", win, null);
        Button("Reset Button", win, null);
        Button("Undo Button", win, () => UndoManager.instance.UndoAction());
        Button("Continue_Button", win, () => GameManager.instance.LoadNextLevel());

        // The zone is a 4 by 2 by 4 trigger centred one unit above zoneAt. Its Remove Points child
        // is a 0.5-thick trigger two units below zoneAt, so the two never overlap: the zone spans
        // y 0 to 2 and the child spans -2.25 to -1.75.
        GameObject zone = Go("Point Zone", play, typeof(MeshRenderer), typeof(Rigidbody), typeof(PointSystem), typeof(UndoSystem_Game)).Box(1, 4, 2, 4, true);
        zone.Get<Rigidbody>().isKinematic = true; // a moving trigger: it also meets the beacon, so RefreshZone's recount runs
        // Set after parenting, so this is a world position.
        zone.transform.position = zoneAt;
        GameObject remove = Go("Remove Points Zone", zone, typeof(MeshRenderer), typeof(RemovePointsZone)).Box(0, 4, 0.5f, 4, true).At(0, -2, 0);
        // Both zones go to layer 2, Ignore Raycast, so raycasts with DefaultRaycastLayers, such as
        // the grapple's and support pole's, pass through them.
        zone.layer = remove.layer = 2;
        PointSystem ps = zone.Get<PointSystem>();
        ps.winningCanvasPrefab = win;
        ps.prefabNeededCanvas = neededCanvas;
        ps.scoreText = score;
        ps.uiCanvas = ui;
        ps.delayToWin = 1;
        Host.Set(ps, "radiusSprite", Go("Radius", zone, typeof(SpriteRenderer)).Get<SpriteRenderer>());
        Host.Set(ps, "normalSprite", new Sprite { name = "Zone" });
        Host.Set(ps, "radiusSprite_Corrupted", new Sprite { name = "Zone corrupted" });
        Host.Set(ps, "metadataPanel", meta);
        // Each metadata field is a TMP child of the metadata panel named exactly after that field.
        foreach (string n in new[] { "earningText", "deathPenaltyText", "budgetPenaltyText", "metadataText" })
            Host.Set(ps, n, Tmp(n, meta));
        Host.Set(ps, "winningSound", Clip("Win"));
        Host.Set(ps, "losingSound", Clip("Lose"));
        Host.Set(ps, "corruptedSfx", Clip("Corrupted"));

        GameObject cam = Go("Main Camera", null, typeof(Camera), typeof(DepthOfField), typeof(CameraEffectsManager), typeof(RotateToMouse));
        // The tag lets Camera.main find this camera. Program uses it to turn world points into
        // mouse positions.
        cam.tag = "MainCamera";
        // The camera sits 14 up and 12 behind the target, looking at it. With Baro at (-3, 0, 6)
        // it starts at (-3, 14, -6).
        cam.transform.position = cameraTarget.position + new Vector3(0, 14, -12);
        cam.transform.rotation = Quaternion.LookRotation(cameraTarget.position - cam.transform.position);
        cam.Get<RotateToMouse>().target = cameraTarget;
        return ps;
    }

    /// <summary>
    /// The object drops 0.5 while its default unit collider, scaled to height 1, spans 0.5 either
    /// way. So the top face lies at at.y.
    /// </summary>
    static GameObject Ground(string name, Vector3 at, float size)
    {
        GameObject g = Go(name, null, typeof(MeshRenderer), typeof(BoxCollider));
        g.transform.position = at + new Vector3(0, -0.5f, 0);
        g.transform.localScale = new Vector3(size, 1, size);
        return g;
    }

    // A data cube: children 0 glow, 1 "Forcefield", 2 warp link (shown while linked), 3 particles.
    static GameObject Cube(string name, string tag, Vector3 at, bool collectable)
    {
        // The centre is lifted 0.5, so a unit cube rests on a ground whose top is at at.y. Only
        // collectable cubes get CollectCubes.
        GameObject g = Go(name, null, typeof(MeshRenderer), typeof(BoxCollider), typeof(Rigidbody), typeof(Light), typeof(UndoSystem_Cubes));
        if (collectable) g.AddComponent<CollectCubes>();
        g.tag = tag;
        g.transform.position = at + new Vector3(0, 0.5f, 0);
        // Children are created in the order given in the comment above. Reordering these lines
        // changes their indices.
        Go("Glow", g, typeof(MeshRenderer));
        Go("Forcefield", g);
        Go("Warp link", g).Off();
        Go("Particles", g);
        return g;
    }

    /// <summary>
    /// Each call adds a separate Theme object carrying the chosen theme.
    /// </summary>
    static void Theme(GameManager.Theme theme) => Go("Theme", null, typeof(ThemeForLevel)).Get<ThemeForLevel>().currentTheme = theme;

    static void BuildLevel()
    {
        // Baro is made first because Common aims the camera at his transform.
        GameObject baro = MakeBaro();
        PointSystem ps = Common(baro.transform, BeaconSpot);
        // The starting stock is three bombs and one each of balloon, grapple, support pole, warp
        // zone and scaler. MediumBomb is the only entry in toolsToUnlock.
        ps.initBombsAmount = 3;
        ps.initHabAmount = ps.initGrappleAmount = ps.initSupportAmount = ps.initWarpAmount = ps.initScalerAmount = 1;
        ps.toolsToUnlock = new List<Tool> { Tools[T.MediumBomb] };
        Ground("Ground", Vector3.zero, 40);
        // Cubes A and B (x 0 and 1.2) lie between BombSpot (-1.5) and BeaconSpot (4), and are Good
        // and collectable. The corrupted cube at x -7 is Bad and not collectable.
        Cube("Data cube A", "Good", new Vector3(0, 0, 0), true);
        Cube("Data cube B", "Good", new Vector3(1.2f, 0, 0), true);
        Cube("Corrupted cube", "Bad", new Vector3(-7, 0, 0), false);
        Theme(GameManager.Theme.P1Night);
    }

    static GameObject MakeBaro()
    {
        GameObject g = Go("Baro", null, typeof(Rigidbody), typeof(CapsuleCollider), typeof(Animator),
            typeof(AudioSource), typeof(AudioSource), typeof(AudioSource), typeof(Baro), typeof(UndoSystem_Baro));
        g.tag = "Player";
        g.layer = 2; // Ignore Raycast: his ground check (CheckCapsule) must not meet his own collider
        g.transform.position = BaroStart;
        // Frozen rotation keeps the capsule upright under physics.
        g.Get<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
        CapsuleCollider body = g.Get<CapsuleCollider>();
        body.center = new Vector3(0, 0.48f, 0); // the scene's capsule reaches a little below his feet: rays cast from them start above the floor
        body.radius = 0.3f;
        body.height = 1;
        Baro b = g.Get<Baro>();
        b.jumpForce = 30; // the scene's value: a held Lift takes him off the ground at once
        GameObject hand = Go("Hand", g).At(0.3f, 0.6f, 0);
        // The remote's collider is off and its body kinematic, so it adds no collisions while
        // riding in the hand. The hips below are set up the same way.
        b.remote = Go("Remote", hand, typeof(MeshRenderer), typeof(Rigidbody)).Box(0, 0.1f, 0.2f, 0.1f);
        b.remote.Get<Rigidbody>().isKinematic = true;
        b.remote.Get<BoxCollider>().enabled = false;
        b.collectorGun = Go("Collector", hand);
        b.crowbar = Go("Crowbar", hand);
        b.flag = Go("Flag", g).Off();
        GameObject hips = Go("Hips", g, typeof(Rigidbody)).Box(0.5f, 0.4f, 0.4f, 0.4f);
        hips.Get<Rigidbody>().isKinematic = true;
        hips.Get<BoxCollider>().enabled = false;
        b.bones = new[] { hips };
        b.gunSocket = hand.transform;
        GameObject fuel = Go("Fuel Canvas", g, typeof(Canvas), typeof(CanvasGroup)).At(0, 1.5f, 0);
        // GetComponents returns the three sources in the order added: 0 feeds footsteps, 1 the
        // remote and 2 Baro.
        AudioSource[] sources = g.GetComponents<AudioSource>();
        // Baro's fields are set by name through Host.Set from this table, so each key must match a
        // field name exactly.
        var fields = new Dictionary<string, object>
        {
            ["particles"] = new[] { Go("Jet flame", g).Off() },
            ["fuelCanvas"] = fuel.Get<CanvasGroup>(),
            ["bar"] = Go("Fuel bar", fuel, typeof(Image)).Get<Image>(),
            ["fuelAmountText"] = Go("Fuel", fuel, typeof(Text)).Get<Text>(),
            ["handForHolding"] = hand.transform,
            ["remoteSound"] = Clip("Remote"),
            ["sourceFootsteps"] = sources[0], ["sourceRemote"] = sources[1], ["sourceBaro"] = sources[2],
            ["jetpackLiftSound"] = Clip("Jetpack lift"), ["jetpackLandSound"] = Clip("Jetpack land"),
            ["headScript"] = Go("Head", g, typeof(OverideBone)).At(0, 0.9f, 0).Get<OverideBone>(),
            ["armScript"] = Go("Arm", hand, typeof(OverideBone)).Get<OverideBone>(),
            ["dustStepFX"] = dust, ["dustJumpFx"] = dust,
            ["plantingFlagSFX"] = Clip("Flag"),
        };
        // Adds one clip per ground kind under the key footstepsSound_ plus the kind, for example
        // footstepsSound_Grass.
        foreach (string s in new[] { "Grass", "Wood", "Stone", "Dirt", "Metal" })
            fields["footstepsSound_" + s] = new[] { Clip("Step " + s) };
        foreach (var f in fields) Host.Set(b, f.Key, f.Value);
        CharacterSetup hat = g.AddComponent<CharacterSetup>();
        // Find looks only at direct children by name. It finds the Head made for headScript above.
        Host.Set(hat, "hatSocket", g.transform.Find("Head"));
        Host.Set(hat, "hatsPrefabs", Hats);
        return g;
    }

    // Scene 3: the new tool is unlocked here; its tutorial cubes load beside it.
    static void BuildBuffer()
    {
        // An empty object at the origin gives the camera its aim, so the camera starts at (0, 14,
        // -12). The zone is put 8 ahead of it at (0, 0, 8).
        GameObject target = Go("Camera Target", null);
        PointSystem ps = Common(target.transform, new Vector3(0, 0, 8));
        // 99 bombs, against 3 in BuildLevel.
        ps.initBombsAmount = 99;
        Ground("Ground", Vector3.zero, 20);
        Theme(GameManager.Theme.Buffer);
        // The Next Level canvas starts inactive. NewToolSceneManager gets it as canvasToActivate,
        // and its button calls NextLevel.
        GameObject next = Go("Next Level Canvas", null, typeof(Canvas)).Off();
        NewToolSceneManager nts = Go("New Tool Scene Manager", null, typeof(NewToolSceneManager)).Get<NewToolSceneManager>();
        Button("Next Level", next, nts.NextLevel);
        Host.Set(nts, "prefabUI", unlockBar);
        Host.Set(nts, "canvasToActivate", next);
        Host.Set(nts, "canvasToSpawn", unlockCanvas);
        Host.Set(nts, "unlockSFX", Clip("Unlock"));
        // Stands in for the scene's intro animation, whose end event shows the unlock panel.
        TimelineSignal signal = Go("Unlock Timeline", null, typeof(TimelineSignal)).Get<TimelineSignal>();
        // Two seconds after Start, UnlockingTool runs.
        signal.time = 2;
        signal.action.AddListener(nts.UnlockingTool);
    }

    // Loaded additively by the buffer scene: a few cubes to try the new tool on.
    static void BuildTutorial()
    {
        // Untagged and not collectable, one unit either side of x 0 and two units ahead.
        Cube("Tutorial cube 1", "Untagged", new Vector3(-1, 0, 2), false);
        Cube("Tutorial cube 2", "Untagged", new Vector3(1, 0, 2), false);
    }
}

// Stands in for an animation or timeline event of a scene: calls its action once, time seconds in.
public class TimelineSignal : MonoBehaviour
{
    public float time;
    /// <summary>
    /// Created inline so AddListener can be called right after AddComponent.
    /// </summary>
    public UnityEvent action = new UnityEvent();

    /// <summary>
    /// Invoke finds Fire by its name string, so renaming Fire without changing the string stops the
    /// signal from firing.
    /// </summary>
    void Start() => Invoke("Fire", time);
    void Fire() => action.Invoke();
}
