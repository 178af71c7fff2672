/*
 * Describes one kind of tool as an asset that can be created from the editor's Create menu,
 * holding its icon name, prefab, preview meshes, tooltip, tutorial scene and video. ToolBase reads
 * iconName, type and electrical; electrical decides whether JamTool has any effect.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Video;

[CreateAssetMenu]
public class Tool : ScriptableObject {
    public string iconName;
    public string description;
    public bool electrical;
    public GameObject menuIcon;
    public ToolTypes type;

    /// <summary>
    /// ToolBase passes the value to ToolAmountTracker when an instance is enabled or disabled.
    /// </summary>
    public enum ToolTypes {
        None,
        Beacon,
        SmallBomb,
        MediumBomb,
        LargeBomb,
        HotAirBalloon,
        Plank_Wood,
        Plank_Metal,
        Rocket,
        Grapple,
        MagnetGrapple,
        FlyingDrone,
        SupportPole,
        ObjectScaler,
        WarpZone,
        ForcefieldWall
    }

    public int numClickToPlace = 1;

    public GameObject prefab;
    public Sprite sprite;

    public Mesh[] previewMeshes;

    [TextArea(1, 10)]
    public string tooltip;
    public string tutorialSceneToLoad;
	public VideoClip video;

	public bool refundable;
}
