/*
 * Sets up a play scene. It creates the GameManager and AudioManager from prefabs when their static
 * instances are null, then gives GameManager the tool panel animator and gives the terrain
 * collider its friction material. Each frame it applies pause and slow motion through
 * Time.timeScale.
 */
using UnityEngine;

public class PlayManager : MonoBehaviour
{
    [SerializeField] private GameObject gmPrefab;
    [SerializeField] private GameObject amPrefab;
    public PhysicMaterial frictionMaterial;

    private CheatCodes cheatScript;

    private float timeMultiplier = 1;

    private void Awake()
    {
        cheatScript = GetComponentInParent<CheatCodes>();
        if (GameManager.instance == null)
        {
            Instantiate(gmPrefab);
        }

        if (AudioManager.instance == null)
        {
            Instantiate(amPrefab);
        }
    }

    void Start()
    {
        GameManager.instance.toolPanelAnimator = GameObject.Find("Panel Tools").GetComponent<Animator>();
        if (GameObject.Find("Terrain") != null && GameObject.Find("Terrain").GetComponent<Terrain>() != null)
        {
            var terrain = GameObject.Find("Terrain");
            terrain.GetComponent<TerrainCollider>().material = frictionMaterial;
        }
    }

    void Update()
    {
        SetGameTime();
    }

    /// <summary>
    /// Pausing forces timeScale to 0; otherwise the slider value is used, so 0.5 runs the game at
    /// half speed and 1 runs it at normal speed.
    /// </summary>
    void SetGameTime()
    {
        if (GameManager.instance.isPaused)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = timeMultiplier;
        }
    }

    public void SlowTimeSlider(float sliderValue)
    {
        timeMultiplier = sliderValue;
    }

}
