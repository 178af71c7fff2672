global using Theme = GameManager.Theme;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// Persistent game state, kept as a single instance across scenes. It places the selected tool
/// where the mouse ray meets a surface and raises Saving for the undo snapshots.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager instance = null;

    public static event System.Action Saving;

    public enum Theme { P1Day, P1Night, Buffer, Intro_Theme, Factory }
    public enum InputState { Mouse, Controller }

    [SerializeField]
    GameObject toolMousePrefab;
    [SerializeField]
    GameObject toolsSettingPrefab;

    [HideInInspector] public Theme currentTheme;
    [HideInInspector] public InputState inputState;
    [HideInInspector] public bool isPaused;
    [HideInInspector] public bool isAllUIVisible = true;
    [HideInInspector] public int deathCount;
    [HideInInspector] public bool hideNeededCanvas;
    [HideInInspector] public bool isInBufferScene;
    [HideInInspector] public Tool toolTounlock;
    [HideInInspector] public Animator toolPanelAnimator;
    [HideInInspector] public Baro baro;
    [HideInInspector] public PointSystem ps;

    [HideInInspector] public bool isBeaconActive;
    [HideInInspector] public bool placing;
    [HideInInspector] public Tool selectedTool;
    [HideInInspector] public bool firstPlacement = true;
    [HideInInspector] public bool clicked;
    [HideInInspector] public GameObject currentClickedObj;
    [HideInInspector] public bool interracting;

    [HideInInspector] public List<GameObject> bombs = new List<GameObject>();
    [HideInInspector] public List<GameObject> planks = new List<GameObject>();
    [HideInInspector] public List<GameObject> hotAirBallons = new List<GameObject>();
    [HideInInspector] public List<GameObject> rockets = new List<GameObject>();
    [HideInInspector] public List<GameObject> grapples = new List<GameObject>();
    [HideInInspector] public List<GameObject> drones = new List<GameObject>();
    [HideInInspector] public List<GameObject> supportPoles = new List<GameObject>();
    [HideInInspector] public List<GameObject> warpZones = new List<GameObject>();
    [HideInInspector] public List<GameObject> forcefieldWalls = new List<GameObject>();

    /// <summary>
    /// Always the build index of the active scene.
    /// </summary>
    public int currentSceneIndex
    {
        get { return SceneManager.GetActiveScene().buildIndex; }
    }

    GameObject toolMouse;
    GameObject toolsSetting;
    Tool toolbarTool;
    bool toolClicked;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Layer 9 (a hovered or clicked tool) and triggers are ignored by the placement ray, so the
    /// second click of a two-click tool passes through its own first half.
    /// </summary>
    void Update()
    {
        if (Camera.main == null)
        {
            return;
        }

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        bool onSurface = Physics.Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, ~(1 << 9), QueryTriggerInteraction.Ignore);
        Quaternion rotation = onSurface ? Quaternion.FromToRotation(Vector3.up, hit.normal) : Quaternion.identity;

        if (selectedTool && placing && onSurface)
        {
            if (!toolMouse)
            {
                toolMouse = Instantiate(toolMousePrefab);
            }
            toolMouse.SetActive(true);
            toolMouse.transform.position = hit.point;
            toolMouse.transform.rotation = rotation;
        }
        else if (toolMouse)
        {
            toolMouse.SetActive(false);
        }

        if (onSurface && Input.GetMouseButtonDown(0) && (EventSystem.current == null || !EventSystem.current.IsPointerOverGameObject()))
        {
            if (!firstPlacement)
            {
                // Second click of a two-click tool: the half-placed tool finishes itself.
                if (currentClickedObj)
                {
                    currentClickedObj.GetComponentInChildren<ToolBase>().Spawn(null, hit.collider.gameObject, hit.point, rotation);
                }
            }
            // A click on a placed tool selects or deselects it (OnMouseDown, before Update): it places nothing.
            else if (placing && selectedTool && !hit.collider.GetComponentInParent<ToolBase>())
            {
                selectedTool.prefab.GetComponentInChildren<ToolBase>().Spawn(selectedTool.prefab, hit.collider.gameObject, hit.point, rotation);
                if (selectedTool.type == Tool.ToolTypes.Beacon)
                {
                    isBeaconActive = true;
                }
            }
        }
    }

    public void Save()
    {
        if (Saving != null)
        {
            Saving();
        }
    }

    /// <summary>
    /// Snapshots the level when the play starts (a tool not playing yet: the other bombs that see
    /// the same B find every tool playing), then starts every placed tool.
    /// </summary>
    public void Simulate()
    {
        ToolBase[] tools = FindObjectsOfType<ToolBase>();
        if (System.Array.Exists(tools, tool => !tool.play))
        {
            Save();
        }
        foreach (ToolBase tool in tools)
        {
            tool.play = true;
        }
    }

    /// <summary>
    /// Trashes every placed tool but the beacon (refunded unless used; a deleted one is disabled
    /// and left to the undo) and empties the lists of placed tools.
    /// </summary>
    public void TrashAll()
    {
        foreach (ToolBase tool in FindObjectsOfType<ToolBase>())
        {
            if (tool.enabled && tool.tooltype.type != Tool.ToolTypes.Beacon)
            {
                tool.TrashAll();
            }
        }
        firstPlacement = true;
        ClearTools();
    }

    /// <summary>
    /// A clicked tool's type becomes the selected tool until it is deselected, which gives the
    /// toolbar's choice back.
    /// </summary>
    public void SelectTool(ToolBase tool)
    {
        if (!toolClicked)
        {
            toolbarTool = selectedTool;
            toolClicked = true;
        }
        selectedTool = tool.tooltype;
    }

    public void DeselectTool(ToolBase tool)
    {
        if (toolClicked)
        {
            selectedTool = toolbarTool;
            toolClicked = false;
        }
    }

    public void OpenToolsSetting()
    {
        CloseToolSetting();
        toolsSetting = Instantiate(toolsSettingPrefab);
    }

    public void CloseToolSetting()
    {
        if (toolsSetting)
        {
            Destroy(toolsSetting);
        }
    }

    public void FreezeBaro()
    {
        if (baro)
        {
            baro.frozen = true;
        }
    }

    public void UnFreezeBaro()
    {
        if (baro)
        {
            baro.frozen = false;
        }
    }

    public void ChangeCameraTarget(Transform target)
    {
        Camera.main.GetComponent<RotateToMouse>().target = target;
    }

    /// <summary>
    /// The menu is build index 1.
    /// </summary>
    public void LoadMenu()
    {
        ClearLevel();
        SceneManager.LoadScene(1);
    }

    /// <summary>
    /// Queues the first tool to unlock when the won level unlocks one, raises the saved farthest
    /// level and loads the next build index.
    /// </summary>
    public void LoadNextLevel()
    {
        toolTounlock = ps && ps.unlocking ? ps.toolsToUnlock[0] : null;
        int next = currentSceneIndex + 1;
        if (next > SaveLoad.LoadInt("FarthestLevel"))
        {
            SaveLoad.SaveInt("FarthestLevel", next);
        }
        deathCount = 0;
        ClearLevel();
        SceneManager.LoadScene(next);
    }

    /// <summary>
    /// The placed tools and the selection belong to the level being left.
    /// </summary>
    void ClearLevel()
    {
        isBeaconActive = false;
        placing = false;
        selectedTool = null;
        toolClicked = false;
        firstPlacement = true;
        clicked = false;
        currentClickedObj = null;
        ClearTools();
    }

    /// <summary>
    /// PointSystem walks these lists of placed tools.
    /// </summary>
    void ClearTools()
    {
        bombs.Clear();
        planks.Clear();
        hotAirBallons.Clear();
        rockets.Clear();
        grapples.Clear();
        drones.Clear();
        supportPoles.Clear();
        warpZones.Clear();
        forcefieldWalls.Clear();
    }
}
