/*
 * Runs a level's scoring zone. It counts Good and Bad tagged objects inside its trigger, moves
 * itself and its radius sprite onto the active beacon or tool cursor, and decides each frame
 * whether the level is won or failed. Trigger callbacks retag objects so each one is counted once
 * while inside, and Update reads those counts, sets the colour state and schedules Win. Win and
 * Lose drive the end-of-level canvas, and Win pays out currency and checks tool unlocks once.
 * ShowGameUI and HideGameUI toggle the in-game canvas, and RefreshZone rebuilds the red count from
 * objects still in the zone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Playables;

public class PointSystem : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later copies destroy their GameObject in Awake.
    /// </summary>
    public static PointSystem instance = null;

    /// <summary>
    /// Remaining uses per tool family, reset from the init values in Start and changed through
    /// ChangeToolAmount.
    /// </summary>
    [HideInInspector]
    [Header("Important stuff")]
    public int beaconAmount = 0;
    [HideInInspector]
    public int bombsAmount = 0;
    [HideInInspector]
    public int warpAmount = 0;
    [HideInInspector]
    public int habAmount = 0;
    [HideInInspector]
    public int grappleAmount = 0;
    [HideInInspector]
    public int supportAmount = 0;
    [HideInInspector]
    public int scalerAmount = 0;

    /// <summary>
    /// Starting counts copied into the live counters by SetInitialToolAmount.
    /// </summary>
    [HideInInspector]
    public int initBeaconAmount = 1;
    public int initBombsAmount = 0;
    public int initWarpAmount = 0;
    public int initHabAmount = 0;
    public int initGrappleAmount = 0;
    public int initSupportAmount = 0;
    public int initScalerAmount = 0;

    /// <summary>
    /// Filled only during a refresh window, with distinct colliders tagged Bad Consumed.
    /// </summary>
    List<Collider> others = new List<Collider>();
    int pointPerObject = 1;
    [HideInInspector]
    public int score = 0;
    string scoreString;
    public Text scoreText;
    /// <summary>
    /// Stays at 2 only when the scene has no Good-tagged objects; otherwise Start sets it to their
    /// count.
    /// </summary>
    [HideInInspector]
    public int pointsToWin = 2;
    string scoreNeededString;
    public GameObject winningCanvasPrefab;
    public GameObject prefabNeededCanvas;
    /// <summary>
    /// Base currency for a win, before the death penalty in CalculateMetaDataCurrency.
    /// </summary>
    int levelEarnings = 35;
    [SerializeField]
    TextMeshProUGUI earningText;
    [SerializeField]
    TextMeshProUGUI deathPenaltyText;
    [SerializeField]
    TextMeshProUGUI budgetPenaltyText;
    [SerializeField]
    TextMeshProUGUI metadataText;
    /// <summary>
    /// Opacity of the end canvas while losing; it grows with each Lose call and ShowGameUI resets
    /// it to 0.
    /// </summary>
    float alpha;

    GameObject[] scoreObjectsG;
    GameObject[] scoreObjectsB;

    float scoreObjectsVelocity;
    float newVelocity;
    bool failed;
    [HideInInspector]
    public bool won = false;
    [HideInInspector]
    public bool baroDied = false;
    int blueOnground = 0;

    [SerializeField]
    SpriteRenderer radiusSprite;

    [HideInInspector]
    public int redOnGround;

    /// <summary>
    /// Headline shown by Lose; Update switches it to another text once baroDied is seen.
    /// </summary>
    string deathMessage = "FAILED";

    bool[] b_done;
    bool[] h_done;
    bool[] r_done;
    bool[] g_done;
    bool[] fd_done;

    /// <summary>
    /// Each is true when its tool group is empty or every member reports done, recomputed each
    /// Update.
    /// </summary>
    bool bombsDone;
    bool habsDone;
    bool rocketsDone;
    bool grapplesDone;
    bool dronesDone;

    bool noToolActive;

    public float delayToWin = 1f;

    bool refreshing;

    /// <summary>
    /// Makes the losing sound and death count happen once per failure; ShowGameUI clears it.
    /// </summary>
    bool onlyOnce;

    [HideInInspector]
    public bool crateOpened;

    [HeaderAttribute("Progression System")]
    public List<Tool> toolsToUnlock = new List<Tool>();
    [HideInInspector]
    public bool unlocking;

    void Awake()
    {
        animatorText = winningCanvasPrefab.transform.Find("Winning Panel").GetComponent<Animator>();
        animatorMeta = winningCanvasPrefab.transform.Find("Panel MetaData").GetComponent<Animator>();

        // The zone's mesh is hidden; only radiusSprite shows its extent.
        gameObject.GetComponent<MeshRenderer>().enabled = false;

        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Looked up by exact object name, so the scene needs an object with that name carrying a
        // ProgressManager.
        pm = GameObject.Find("NEEDED IN EACH LEVEL").GetComponent<ProgressManager>();

        GameManager.instance.ps = this;

        camFxScript = Camera.main.GetComponent<CameraEffectsManager>();

        // Tool counters are reset before the level's objects are counted.
        SetInitialToolAmount();

        scoreObjectsG = GameObject.FindGameObjectsWithTag("Good");
        scoreObjectsB = GameObject.FindGameObjectsWithTag("Bad");

        // Example: three Good objects give pointsToWin 3 and a display of 0/3; with none, the
        // default 2 stays.
        if (scoreObjectsG.Length != 0)
        {
            pointsToWin = scoreObjectsG.Length;
        }           

        scoreNeededString = "/" + pointsToWin;

        if(!GameManager.instance.hideNeededCanvas)
        {
            spawned = Instantiate(prefabNeededCanvas);
            // The path begins with a slash, so Find searches from the hierarchy root and relies on
            // the clone's default name.
            spawned.transform.Find("/Things needed Canvas(Clone)/Needed panel/Needed text").GetComponent<Text>().text = pointsToWin.ToString();
        }            

        ShowGameUI();
    }

    void SetInitialToolAmount()
    {
        beaconAmount = initBeaconAmount;
        bombsAmount = initBombsAmount;
        warpAmount = initWarpAmount;
        habAmount = initHabAmount;
        grappleAmount = initGrappleAmount;
        supportAmount = initSupportAmount;
        scalerAmount = initScalerAmount;        
    }

    public void ChangeToolAmount(Tool tool, int value)
    {
        // All three bomb sizes share one counter. The value is added as given, so a negative value
        // spends uses and nothing keeps the count at or above zero.
        switch (tool.type)
        {
            case Tool.ToolTypes.None:
                break;
            case Tool.ToolTypes.Beacon:
                beaconAmount += value;
                break;
            case Tool.ToolTypes.SmallBomb:
                bombsAmount += value;
                break;
            case Tool.ToolTypes.MediumBomb:
                bombsAmount += value;
                break;
            case Tool.ToolTypes.LargeBomb:
                bombsAmount += value;
                break;
            case Tool.ToolTypes.HotAirBalloon:
                habAmount += value;
                break;
            case Tool.ToolTypes.Grapple:
                grappleAmount += value;
                break;
            case Tool.ToolTypes.SupportPole:
                supportAmount += value;
                break;
            case Tool.ToolTypes.ObjectScaler:
                scalerAmount += value;
                break;
            case Tool.ToolTypes.WarpZone:
                warpAmount += value;
                break;
            default:
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Runs on every frame once won is set.
        if(won)
        {
            HideGameUI();
        }    

        //Detect if a Beacon is active and move the Mesh according to him
        if (GameManager.instance.isBeaconActive)
        {
            // While a beacon is active the zone sits on the beacon clone and shows its radius.
            if (GameObject.Find("Beacon(Clone)"))
            {
                radiusSprite.enabled = true;
                this.transform.position = GameObject.Find("Beacon(Clone)").transform.position;
            }
        }
        //Detect if a Tool is selected, except if the selected tool is a Beacon while a beacon is in game.
        else if (GameManager.instance.selectedTool != null)
        {
            if (!GameManager.instance.isBeaconActive || GameManager.instance.selectedTool.type == Tool.ToolTypes.Beacon)
            {
                // With no active beacon, the zone follows the tool cursor clone while a tool is
                // selected.
                if (GameObject.Find("Tool Mouse(Clone)"))
                {
                    radiusSprite.enabled = true;
                    this.transform.position = GameObject.Find("Tool Mouse(Clone)").transform.position;
                }
            }
        }

        // Starts the Died coroutine, which calls Lose after delayToWin seconds; a new one starts
        // on each frame the flag stays set.
        if(baroDied)
        {
            deathMessage = "YOU DIED";
            StartCoroutine("Died");
        }

        // Example: score 2 with pointsToWin 3 displays DATA: 2/3.
        scoreString = score + scoreNeededString;
        scoreText.text = "DATA: " + scoreString;

        //Detect if the player have succed
        if (GameManager.instance.isBeaconActive)
        {
            // Recomputed only while a beacon is active: any red object in the zone or a death
            // marks failure; with no beacon, failed keeps its last value.
            if(redOnGround > 0 || baroDied)
            {
                failed = true;
            }
            else
            {
                failed = false;
            }
        }

        //Detect if the a bombs have been activated and not finish yet, if those bomb are in multiple levels, wait for all to be done to
        //enter the next area
        #region -- BOMBS --

        //Add up the velocity of each elements in the scene
        scoreObjectsVelocity = 0;
        // Sum of the speeds of all Good and Bad objects, rebuilt from zero each frame; Good
        // objects without a Rigidbody are skipped.
        foreach (GameObject g in scoreObjectsG)
        {
            if (g.GetComponent<Rigidbody>())
            {
                Rigidbody rb = g.GetComponent<Rigidbody>();

                scoreObjectsVelocity += rb.velocity.magnitude;
            }
        }

        foreach (GameObject g in scoreObjectsB)
        {
            Rigidbody rb = g.GetComponent<Rigidbody>();

            scoreObjectsVelocity += rb.velocity.magnitude;
        }

        //Detect if a Tool was activated and place it's reference in a list if true. Then detect if the list contains an element that is still in movement
        if (GameManager.instance.bombs.Count != 0)
        {
            // bombsDone ends true only when every bomb reports done, because the loop stops at the
            // first unfinished one and leaves false.
            foreach (GameObject g in GameManager.instance.bombs)
            {
                bombsDone = g.GetComponent<BombBase>().done;
                if (!bombsDone)
                {
                    break;
                }
            }
        }
        else
        {
            bombsDone = true;
        }

        #endregion

        #region -- HABS --

        if (GameManager.instance.hotAirBallons.Count != 0)
        {
            // Same rule as bombs; the done flag comes from a ToolBase on the balloon or one of its
            // children.
            foreach (GameObject g in GameManager.instance.hotAirBallons)
            {
                habsDone = g.GetComponentInChildren<ToolBase>().done;
                if (!habsDone)
                {
                    break;
                }
            }
        }
        else
        {
            habsDone = true;
        }

        #endregion

        #region -- ROCKETS --

        if (GameManager.instance.rockets.Count != 0)
        {
            foreach (GameObject g in GameManager.instance.rockets)
            {
                // Same all-done rule, read from each Rocket.
                rocketsDone = g.GetComponent<Rocket>().done;
                if (!rocketsDone)
                {
                    break;
                }
            }
        }
        else
        {
            rocketsDone = true;
        }

        #endregion

        #region -- GRAPPLES --

        if (GameManager.instance.grapples.Count != 0)
        {
            foreach (GameObject g in GameManager.instance.grapples)
            {
                // Same all-done rule for grapples.
                grapplesDone = g.GetComponent<ToolBase>().done;
                if (!grapplesDone)
                {
                    break;
                }
            }
        }
        else
        {
            grapplesDone = true;
        }

        #endregion

        #region -- FLYING DRONES --

        if (GameManager.instance.drones.Count != 0)
        {
            foreach (GameObject g in GameManager.instance.drones)
            {
                // Same all-done rule for drones.
                dronesDone = g.GetComponent<ToolBase>().done;
                if (!dronesDone)
                {
                    break;
                }
            }
        }
        else
        {
            dronesDone = true;
        }

        #endregion        

        //fail if blue and red collide together when win is not yet achieved
        if(score >= pointsToWin && !failed)
        {
            // Invoke is queued again every frame while the level is winnable, and one frame out of
            // that state cancels every pending call. Win therefore first runs once the state has
            // held for delayToWin seconds without a break. Calls queued later keep arriving each
            // frame, which is why Win guards its rewards with done.
            Invoke("Win", delayToWin);
        }
        else
        {
            CancelInvoke("Win");
        }

        // Three display states: goal reached and not failed shows blue, failed shows red with the
        // corrupted sprite, and anything else shows white text with the normal sprite.
        if (score >= pointsToWin && !failed)
        {
            scoreText.color = new Color32(0, 96, 255, 255);
            radiusSprite.color = new Color32(60, 190, 255, 255);
            radiusSprite.sprite = normalSprite;
        }
        else if (failed)
        {
            scoreText.color = new Color32(255, 0, 0, 139);
            radiusSprite.color = Color.red;
            radiusSprite.sprite = radiusSprite_Corrupted;
        }
        else
        {
            radiusSprite.color = new Color32(60, 190, 255, 255);
            scoreText.color = new Color32(255, 255, 255, 255);
            radiusSprite.sprite = normalSprite;
        }
    }

    IEnumerator Died()
    {
        // The loss screen waits the same delay as a win.
        yield return new WaitForSeconds(delayToWin);
        Lose();
    }

    void OnTriggerEnter(Collider other)
    {
        // Retagging marks the object as counted, so it scores once per entry; exit reverses both
        // the tag and the count. Each Good object adds pointPerObject, which is 1.
        if (other.tag == "Good")
        {
            blueOnground++;
            score += pointPerObject;

            other.tag = "Consumed";
        }
        if (other.tag == "Bad")
        {
            redOnGround++;

            other.tag = "Bad Consumed";

            // The corruption sound plays only while a beacon is active, but red objects are
            // counted either way.
            if(GameManager.instance.isBeaconActive)
            {
                AudioManager.instance.PlaySound(corruptedSfx);
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        // A leaving object gets its Good or Bad tag back, so it can be counted again if it
        // returns.
        if (other.tag == "Consumed")
        {
            blueOnground--;
            score -= pointPerObject;

            other.tag = "Good";
        }
        if (other.tag == "Bad Consumed")
        {
            redOnGround--;

            other.tag = "Bad";
        }
    }

    public void RemovePoints(bool redTouching)
    {

    }

    public void Win()
    {
        // Each call reapplies the canvas setup and triggers; the sound, payout and unlock check
        // run only on the first call, guarded by done.
        GameManager.instance.FreezeBaro();

        won = true;

        animatorMeta.SetTrigger("SlideIn");

        // The first Text under the canvas holds the headline, which Lose also writes.
        winningCanvasPrefab.GetComponentInChildren<Text>().text = "COMPLETED";
        winningCanvasPrefab.GetComponentInChildren<Text>().color = new Color32(254, 150, 21, 255);

        winningCanvasPrefab.GetComponent<CanvasGroup>().alpha = 1;
        winningCanvasPrefab.GetComponent<CanvasGroup>().blocksRaycasts = true;
        winningCanvasPrefab.GetComponent<CanvasGroup>().interactable = true;

        winningCanvasPrefab.transform.Find("Retry button").gameObject.SetActive(true);
        winningCanvasPrefab.transform.Find("Reset Button").gameObject.SetActive(false);
        winningCanvasPrefab.transform.Find("Undo Button").gameObject.SetActive(false);

        animatorText.SetTrigger("SlideIn");

        if (!done)
        {
            AudioManager.instance.PlayWinningSound();

            CalculateMetaDataCurrency();

            UnlockToolSystem();

            //Win
            done = true;
        }
    }

    void WinSequence()
    {
        
    }

    void Lose()
    {
        HideGameUI();

        // The sound and the death count happen once until ShowGameUI clears onlyOnce.
        if(!onlyOnce)
        {
            AudioManager.instance.PlaySound(losingSound);

            //Lose
            GameManager.instance.deathCount++;

            onlyOnce = true;
        }            

        metadataPanel.SetActive(false);

        winningCanvasPrefab.GetComponentInChildren<Text>().text = deathMessage;
        winningCanvasPrefab.GetComponentInChildren<Text>().color = new Color32(200, 29, 30, 255);

        // Each call adds the frame time, clamped to 1, so repeated calls fade the canvas in from
        // the 0 set by ShowGameUI.
        alpha += Time.deltaTime;

        alpha = Mathf.Clamp(alpha, 0, 1);

        winningCanvasPrefab.GetComponent<CanvasGroup>().alpha = alpha;
        winningCanvasPrefab.GetComponent<CanvasGroup>().blocksRaycasts = true;
        winningCanvasPrefab.GetComponent<CanvasGroup>().interactable = true;

        winningCanvasPrefab.transform.Find("Retry button").gameObject.SetActive(false);

        winningCanvasPrefab.transform.Find("Continue_Button").gameObject.SetActive(false);
    }

    void UnlockToolSystem()
    {
        if(toolsToUnlock.Count > 0)
        {
            foreach (Tool tool in toolsToUnlock)
            {
                // unlocking is set when the list is not empty and farthestLevel - 1 is below
                // currentSceneIndex. Example: farthestLevel 3 in scene index 3 gives 2 < 3, so
                // unlocking becomes true.
                if(ProgressManager.instance.farthestLevel - 1 < GameManager.instance.currentSceneIndex)
                {                   
                    unlocking = true;
                }
            }
        }
    }

    void CalculateMetaDataCurrency()
    {
        // Each recorded death costs 5. Example: 3 deaths give 35 - 15 = 20 added and saved; 8
        // deaths give -5, which lowers the balance.
        float deathMalus = GameManager.instance.deathCount * 5;

        float total = levelEarnings - deathMalus;

        ProgressManager.instance.metaData += Mathf.RoundToInt(total);

        SaveLoad.SaveInt("MetaData", ProgressManager.instance.metaData);

        earningText.text = "+" + levelEarnings.ToString("0") + "MD";
        deathPenaltyText.text = "(" + GameManager.instance.deathCount + ")-" + deathMalus.ToString("0") + "MD";
        // The displayed balance already includes total, because it is read after the addition.
        metadataText.text = "(" + ProgressManager.instance.metaData.ToString("0") + ")+" + total.ToString("0") + "MD";
    }

    [SerializeField]
    Sprite radiusSprite_Corrupted;
    [SerializeField]
    Sprite normalSprite;
    [SerializeField]
    GameObject metadataPanel;
    [SerializeField]
    AudioClip winningSound;
    [SerializeField]
    AudioClip losingSound;
    [SerializeField]
    AudioClip corruptedSfx;

    Animator animatorText;
    Animator animatorMeta;

    /// <summary>
    /// Set by the first Win call so later calls skip the one-time rewards.
    /// </summary>
    bool done;

    public void OpenCrate()
    {
        // Matters only in the Factory theme, where ShowGameUI shows nothing until this is set.
        crateOpened = true;
    }

    public void HideGameUI()
    {
        // Stops any running fade first, so FadeValue cannot raise the alpha again after it is set
        // to 0.
        StopCoroutine("FadeValue");

        uiCanvas.GetComponent<CanvasGroup>().alpha = 0;
        uiCanvas.GetComponent<CanvasGroup>().interactable = false;
        uiCanvas.GetComponent<CanvasGroup>().blocksRaycasts = false;

        GameManager.instance.isAllUIVisible = false;
    }

    public void ShowGameUI()
    {
        // Outside the Factory theme the UI is shown on every call; in Factory it is shown only
        // after OpenCrate, and otherwise the call does nothing.
        if(GameManager.instance.currentTheme != GameManager.Theme.Factory)
        {
            if (metadataPanel)
            {
                metadataPanel.SetActive(true);
            }

            onlyOnce = false;

            StartCoroutine("FadeValue");

            uiCanvas.GetComponent<CanvasGroup>().interactable = true;
            uiCanvas.GetComponent<CanvasGroup>().blocksRaycasts = true;

            GameManager.instance.isAllUIVisible = true;

            // Hides the end canvas and stops it from blocking input; alpha goes back to 0 so a
            // later Lose fades in from nothing.
            alpha = 0;

            winningCanvasPrefab.GetComponent<CanvasGroup>().alpha = alpha;
            winningCanvasPrefab.GetComponent<CanvasGroup>().blocksRaycasts = false;
            winningCanvasPrefab.GetComponent<CanvasGroup>().interactable = false;

            winningCanvasPrefab.transform.Find("Continue_Button").gameObject.SetActive(true);
        }
        else if(crateOpened)
        {
            metadataPanel.SetActive(true);

            onlyOnce = false;

            StartCoroutine("FadeValue");

            uiCanvas.GetComponent<CanvasGroup>().interactable = true;
            uiCanvas.GetComponent<CanvasGroup>().blocksRaycasts = true;

            GameManager.instance.isAllUIVisible = true;

            alpha = 0;

            winningCanvasPrefab.GetComponent<CanvasGroup>().alpha = alpha;
            winningCanvasPrefab.GetComponent<CanvasGroup>().blocksRaycasts = false;
            winningCanvasPrefab.GetComponent<CanvasGroup>().interactable = false;

            winningCanvasPrefab.transform.Find("Continue_Button").gameObject.SetActive(true);
        }        
    }

    public GameObject uiCanvas;

    CameraEffectsManager camFxScript;

    ProgressManager pm;
    GameObject spawned;
    IEnumerator FadeValue()
    {
        // Each frame the alpha moves a deltaTime fraction of the remaining gap toward 1; at 60 fps
        // the first step from 0 is about 0.017, and the fade slows as it nears 1.
        while (uiCanvas.GetComponent<CanvasGroup>().alpha < 1)
        {
            uiCanvas.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(uiCanvas.GetComponent<CanvasGroup>().alpha, 1, Time.deltaTime);

            yield return null;
        }
    }

    public void RefreshZone()
    {
        // Calling this again during a refresh clears the list anew; whichever coroutine ends first
        // clears refreshing.
        StartCoroutine(StartRefreshing());
    }

    IEnumerator StartRefreshing()
    {
        // For half a second OnTriggerStay rebuilds the red list from scratch; clearing it first
        // drops objects that have left the zone.
        refreshing = true;

        others.Clear();

        yield return new WaitForSeconds(0.5f);
        refreshing = false;
    }

    void OnTriggerStay(Collider other)
    {
        if (refreshing)
        {
            if (!others.Contains(other))
            {
                if (other.tag == "Bad Consumed")
                {
                    others.Add(other);
                }
            }

            // redOnGround is overwritten with the number of distinct Bad Consumed colliders seen
            // so far in this window.
            redOnGround = others.Count;
        }
    }
}
