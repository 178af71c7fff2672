/*
 * Runs the buffer scene shown when a new tool is unlocked. Awake flags the game as in a buffer
 * scene, records the unlock with ProgressManager and additively loads the tool's tutorial scene;
 * Start hides the game UI and calls ChangeMusic with null. UnlockingTool spawns the unlock canvas
 * and sets unlocked. After that, any left click shows canvasToActivate, and NextLevel loads the
 * next level with the first day music track.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NewToolSceneManager : MonoBehaviour {
    [SerializeField] private GameObject prefabUI;

    /// <summary>
    /// Found in the spawned canvas at its first child's first child; the tool bar prefab is
    /// parented here.
    /// </summary>
    private GameObject unlockPanel;

    [SerializeField] private GameObject canvasToActivate;
    [SerializeField] private GameObject canvasToSpawn;
    [SerializeField] private AudioClip unlockSFX;
    private Tool tool;
    private bool unlocked;

    void Awake () {
        GameManager.instance.isInBufferScene = true;
        GameManager.instance.hideNeededCanvas = true;
        GameManager.instance.placing = false;

        // With nothing queued, tool stays null and no tutorial scene is loaded.
        if (GameManager.instance.toolTounlock != null) {
            tool = GameManager.instance.toolTounlock;
            ProgressManager.instance.UnlockNewTool(tool);
            LoadCubesForTutorial();
        }
    }

    void Start () {
        PointSystem.instance.HideGameUI();
        AudioManager.instance.ChangeMusic(null);
    }

    private void Update () {
        // end tutorial with mouse click
        if (unlocked && Input.GetMouseButtonDown(0)) {
            ActivateNextLevelButton();
        }
    }

    // button
    public void NextLevel () {
        GameManager.instance.LoadNextLevel();
        AudioManager.instance.ChangeMusic(AudioManager.instance.firstPlanetMusicList_Day[0]);
    }

    // unlock panel
    public void UnlockingTool () {
        ToolManager.instance.InitTools();
        GameManager.instance.isBeaconActive = true;
        PointSystem.instance.ShowGameUI();

        GameObject uiObj = Instantiate(canvasToSpawn);
        unlockPanel = uiObj.transform.GetChild(0).GetChild(0).gameObject;

        // Tests GameManager's field rather than tool, which Awake set only when that field was
        // non-null.
        if (GameManager.instance.toolTounlock != null) {
            GameObject toolBar = Instantiate(prefabUI, unlockPanel.transform);
            toolBar.transform.Find("Icon_Tool").GetComponent<Image>().sprite = tool.sprite;
            toolBar.transform.Find("Tool_Name").GetComponent<Text>().text = tool.iconName;
            AudioManager.instance.PlaySound(unlockSFX);
        }

        unlocked = true;
    }

    // load bufferscene with cubes
    private void LoadCubesForTutorial () {
        // Additive, so this scene stays loaded alongside the tutorial scene.
        SceneManager.LoadScene(tool.tutorialSceneToLoad, LoadSceneMode.Additive);
    }

    private void ActivateNextLevelButton () {
        canvasToActivate.SetActive(true);
        GameManager.instance.hideNeededCanvas = false;
    }
}
