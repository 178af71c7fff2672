/*
 * Shared behaviour for placed tools. It charges a tool when the tool starts and refunds it when
 * the tool is deleted or trashed, and it handles hover, click-to-select and hold-and-release
 * deletion. It keeps GameManager's clicked, placing and currentClickedObj fields in step.
 * Subclasses override Spawn, the selection methods and Delete, and they usually call the base
 * version first.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ToolBase : MonoBehaviour {
    [HideInInspector]
    public new string name;
    /// <summary>
    /// The instance Spawn creates, which subclasses configure after calling base.Spawn.
    /// </summary>
    protected GameObject placedPrefab;

    /// <summary>
    /// The hover canvas made in OnMouseOver; OnMouseExit and DeselectTool destroy it.
    /// </summary>
    GameObject lastUX;
    GameObject jammedUX;

    /// <summary>
    /// While true, Delete and TrashAll give no refund. Only Done sets it.
    /// </summary>
    [HideInInspector]
    public bool done;
    [HideInInspector]
    public bool play;

    public Tool tooltype;

    public AudioClip deleteSound;

    /// <summary>
    /// JamTool sets it only for electrical tools, and WarpZone refuses to be selected while it is
    /// set.
    /// </summary>
    [HideInInspector]
    public bool jammed;
    /// <summary>
    /// Registering on enable and removing on disable keeps the tracker's list in step with the
    /// active instances.
    /// </summary>
    void OnEnable() {
        name = tooltype.iconName;
        ToolAmountTracker.instance.AddToolToList(tooltype.type);
    }
    void OnDisable() {
        ToolAmountTracker.instance.RemoveToolFromList(tooltype.type);
    }
    public virtual void Spawn(GameObject prefab, GameObject hit, Vector3 mousePos, Quaternion mouseRot) {
        placedPrefab = Instantiate(prefab, mousePos, mouseRot);
    }

    /// <summary>
    /// Records that a remove press began over this tool, so only a release over the same tool
    /// deletes it. OnMouseExit clears it.
    /// </summary>
    bool started = false;
    /// <summary>
    /// Subclasses' RestoreTool calls this again to charge for a restored tool.
    /// </summary>
    public virtual void Start() {
        PointSystem.instance.ChangeToolAmount(tooltype, -1);
        
            GameObject spendingCanvas = Instantiate(Resources.Load("Canvas_Spending") as GameObject, transform.position, Quaternion.identity);
            spendingCanvas.GetComponent<SpendingUI>().itemAmount = -1;
        
    }

    public virtual void ClickOnTool() {
        // Does nothing between the two clicks of a two-click placement.
        if (GameManager.instance.firstPlacement == true) {
            GameManager.instance.SelectTool(this);
            GameManager.instance.clicked = true;
            GameManager.instance.placing = false;
            gameObject.layer = 9;

            GameManager.instance.currentClickedObj = gameObject;
            GameManager.instance.OpenToolsSetting();
        }
    }

    public virtual void OnMouseDown() {
        // clicked is global, so while any tool is selected, a click here deselects this tool
        // instead of selecting it.
        if (GameManager.instance.clicked == false) {
            ClickOnTool();
        }
        else {
            DeselectTool();
        }
    }

    public virtual void DeselectTool() {
        if (lastUX) {
            Destroy(lastUX);
        }
        GameManager.instance.clicked = false;
        GameManager.instance.placing = true;
        gameObject.layer = LayerMask.NameToLayer("Default");
        GameManager.instance.CloseToolSetting();
        // Only clears the selection if it points here, so another tool's selection survives.
        if (GameManager.instance.currentClickedObj == gameObject) {
            GameManager.instance.currentClickedObj = null;
        }
        GameManager.instance.DeselectTool(this);
    }
    /// <summary>
    /// Runs every frame while the cursor is over the tool. Clearing placing at the end blocks
    /// placement while hovering, and OnMouseExit turns it back on.
    /// </summary>
    public virtual void OnMouseOver() {
        if (GameManager.instance.placing) {
            gameObject.layer = 9;
            if (lastUX == false) {
                lastUX = Instantiate(Resources.Load("Canvas_Tool_UX") as GameObject, transform, false);
            }
        }

        if (Input.GetMouseButtonDown(1) || Input.GetButtonDown("RemoveTool")) {
            started = true;
        }
        else if (Input.GetMouseButtonUp(1) && started || Input.GetButtonUp("RemoveTool") && started) {
            Delete();
            started = false;
        }

        if (Input.GetButtonDown("ToolJoystick")) {
            OnMouseDown();
        }

        GameManager.instance.placing = false;
    }

    public virtual void OnMouseExit() {
        started = false;
        if (GameManager.instance.clicked == false) {
            gameObject.layer = LayerMask.NameToLayer("Default");
            GameManager.instance.placing = true;
        }
        if (lastUX) {
            Destroy(lastUX);
        }
    }

    /// <summary>
    /// Default panel with sliders locked and every value N/A. Subclasses call this first and then
    /// overwrite fields.
    /// </summary>
    public virtual void SetUISetting(ToolsSetting ts) {
        ts.powerSlider.interactable = false;
        ts.delaySlider.interactable = false;
        ts.powertext.text = "Power: N/A";
        ts.delayText.text = "Delay: N/A";
        ts.breakForceText.text = "Break threshold: N/A";
    }

    public virtual void UpdateUISetting(ToolsSetting ts) {

    }
    /// <summary>
    /// Destroys the tool outright, with no undo record, after a refund unless it is done.
    /// </summary>
    public virtual void TrashAll() {
        if (done == false) {
            PointSystem.instance.ChangeToolAmount(tooltype, 1);
        }

        DeselectTool();
        Destroy(gameObject);
    }

    /// <summary>
    /// Resetting firstPlacement stops a half-placed two-click tool from leaving the next click in
    /// second-point mode. Refunds unless Done. The tools' own Delete then hide them for the undo
    /// (KillTool); a plain tool such as the beacon is destroyed here.
    /// </summary>
    public virtual void Delete() {
        GameManager.instance.firstPlacement = true;
        if (done == false) {
            PointSystem.instance.ChangeToolAmount(tooltype, 1);
        }
        GameManager.instance.Save();
        AudioManager.instance.PlaySound(deleteSound);
        UnJamTool();
        DeselectTool();
        // Destroys only exact ToolBase instances; subclasses hide or remove themselves in their
        // own Delete.
        if (GetType() == typeof(ToolBase)) {
            Destroy(gameObject);
        }
    }

    public virtual void Done() {
        done = true;
    }


    public virtual void JamTool() {
        if (tooltype.electrical) {
            jammed = true;
            // The jammed canvas is created only once, however often JamTool is called.
            if (jammedUX == false) {
                jammedUX = Instantiate(Resources.Load("JammedCanvas") as GameObject, transform, false);
            }
        }
    }
    public virtual void UnJamTool() {
        jammed = false;
        if (jammedUX) {
            Destroy(jammedUX);
        }
    }
}
