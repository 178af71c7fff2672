/*
 * A placed tool that, once selected, recolours the cubes within effectRadius and lets the player
 * point at a cube, by mouse or by the controller cursor, to attach or detach it. Up to
 * numberOfPossibleAttachment cubes can be attached, and each needs a Forcefield child. All joints
 * live on the first attached object and connect it to each of the others. Every Update checks the
 * cursor for picking and then detaches any object at effectRadius or farther. Delete hides the
 * zone and hands it to UndoSystem_WarpZone, and RestoreTool reattaches the objects listed there.
 */
using System.Collections.Generic;
using UnityEngine;

public class WarpZone : ToolBase {
    
    [SerializeField]
    MeshRenderer visualRadius;
    /// <summary>
    /// True from ClickOnTool until DeselectTool. ChoosingAttachements only runs while it is set.
    /// </summary>
    bool selected;
    /// <summary>
    /// Found the first time the zone is hovered.
    /// </summary>
    LineRenderer lr;
    /// <summary>
    /// The cube under the cursor, currently shown with selectedMat. oldMtl holds its earlier
    /// material so it can be put back when the cursor moves away.
    /// </summary>
    GameObject obj;
    Renderer objRenderer;
    public Material selectedMat;
    Material oldMtl;
    public Material preSelectedMat;
    public CursorManager cursorManager;
    
    /// <summary>
    /// Pairs a cube with the material it had before preSelectedMat, so
    /// ResetShaderOfAllCubesWithinRadius can restore it.
    /// </summary>
    public class CubesInside {
        public GameObject cube;
        public Material mat;

        public CubesInside(GameObject aCube, Material aMat) {
            cube = aCube;
            mat = aMat;
        }
    }

    List<CubesInside> cubesInside = new List<CubesInside>();

    public float effectRadius = 10;
    /// <summary>
    /// With the default of 2, at most one joint exists.
    /// </summary>
    public int numberOfPossibleAttachment = 2;
    /// <summary>
    /// Index 0 is the hub: every joint sits on attachedObj[0] and connects to one of the others.
    /// </summary>
    public List<GameObject> attachedObj = new List<GameObject>();
    public override void Spawn(GameObject prefab, GameObject hit, Vector3 mousePos, Quaternion mouseRot) {
        base.Spawn(prefab, hit, mousePos, mouseRot);
        placedPrefab.transform.localScale = Vector3.one;
        // The zone is fixed to the rigidbody it was placed on.
        placedPrefab.GetComponent<FixedJoint>().connectedBody = hit.transform.GetComponent<Rigidbody>();
        GameManager.instance.warpZones.Add(placedPrefab);
    }
    public override void Start() {
        base.Start();
        cursorManager = FindObjectOfType<CursorManager>();
    }
    public override void OnMouseOver() {
        base.OnMouseOver();
        if (!lr) {
            lr = GetComponentInChildren<LineRenderer>();
        }
        // The radius is shown while hovering and hidden again by OnMouseExit when nothing is
        // selected.
        visualRadius.enabled = true;
    }

    public override void ClickOnTool() {
        if (jammed == false) {
            // On a re-click while selected, the animator goes back to idle and the cubes get their
            // own materials back before expanding again.
            if (selected == true) {
                visualRadius.GetComponent<Animator>().SetTrigger("idle");
                ResetShaderOfAllCubesWithinRadius();
            }
            // base.ClickOnTool acts only when firstPlacement is true, but the lines after it run
            // either way.
            base.ClickOnTool();
            selected = true;


            GameManager.instance.selectedTool = this.tooltype;

            visualRadius.enabled = true;
            visualRadius.GetComponent<Animator>().SetTrigger("expand");
            // Saves each cube's material before recolouring it, so DeselectTool can undo the
            // change.
            ChangeShaderOfAllCubeWithinRadius();
        }
        else {
            FeedbackManager.instance.SpawnWarning("This tool is jammed");
        }

    }

    public override void DeselectTool() {
        base.DeselectTool();
        lr.enabled = false;
        // Gives the cube under the cursor back the material it had before, then every cube in the
        // radius its own.
        if (obj != null) {
            objRenderer.material = oldMtl;
            obj = null;
        }
        ResetShaderOfAllCubesWithinRadius();
        visualRadius.GetComponent<Animator>().SetTrigger("idle");
        gameObject.layer = LayerMask.NameToLayer("Default");
        visualRadius.enabled = false;

        selected = false;
    }

    public override void OnMouseExit() {
        // While a tool is selected, the radius stays visible after the cursor leaves.
        if (GameManager.instance.clicked == false) {
            base.OnMouseExit();
            gameObject.layer = LayerMask.NameToLayer("Default");
            visualRadius.enabled = false;
            visualRadius.GetComponent<Animator>().SetTrigger("idle");
        }
    }


    public override void SetUISetting(ToolsSetting ts) {
        base.SetUISetting(ts);
    }

    public override void UpdateUISetting(ToolsSetting ts) {
    }

    public override void TrashAll() {
        // Removes the joints and WarpedObject components from the cubes before the base class
        // destroys the zone.
        DetachEverything();
        base.TrashAll();
    }

    public override void Delete() {
        base.Delete();

        GameManager.instance.warpZones.Remove(gameObject);
        DetachEverything();
        KillTool();
    }


    /// <summary>
    /// Hides child 0, the colliders and the renderer instead of destroying anything. The +1 canvas
    /// matches the refund given in base.Delete.
    /// </summary>
    public void KillTool() {
        GameObject spendingCanvas = Instantiate(Resources.Load("Canvas_Spending") as GameObject, transform.position, Quaternion.identity);
        spendingCanvas.GetComponent<SpendingUI>().itemAmount = 1;
        transform.GetChild(0).gameObject.SetActive(false);
        foreach (Collider c in GetComponents<Collider>()) {
            c.enabled = false;
        }
        GetComponent<MeshRenderer>().enabled = false;
        GetComponent<UndoSystem_WarpZone>().StoreDeletedObject();
    }

    /// <summary>
    /// Drops the current attachments, then attaches each object the undo component lists through
    /// AttachedObject, so the cap still holds. InitializeJoints rebuilds the hub's joints from
    /// scratch, so calling it again after the loop gives the same set. base.Start charges the tool
    /// again.
    /// </summary>
    public void RestoreTool() {
        DetachEverything();
        attachedObj.Clear();
        foreach(GameObject obj in GetComponent<UndoSystem_WarpZone>().attachedObj) {
            AttachedObject(obj);
        }
        transform.GetChild(0).gameObject.SetActive(true);
        foreach (Collider c in GetComponents<Collider>()) {
            c.enabled = true;
        }
        GetComponent<MeshRenderer>().enabled = true;
        GameManager.instance.warpZones.Add(gameObject);
        if (attachedObj.Count > 0) {
            InitializeJoints();
        }
        base.Start();
    }

    void Update() {
        ChoosingAttachements();
        CheckingDistance();
    }

    private void CheckingDistance() {
        // Works over a copy because DetachObject removes items from attachedObj. For example, with
        // effectRadius 10, an object exactly 10 away is detached.
        foreach (GameObject obj in new List<GameObject>(attachedObj)) {
            if (Vector3.Distance(obj.transform.position, transform.position) >= effectRadius) {
                DetachObject(obj);
            }
        }

    }

    void ChoosingAttachements() {
        // If another object becomes currentClickedObj while this zone is selected, the zone
        // deselects itself.
        if (selected == true && GameManager.instance.placing == false) {                       
            if (GameManager.instance.currentClickedObj == gameObject) {
                switch (GameManager.instance.inputState) {
                    case GameManager.InputState.Controller:
                        RaycastHit hitRay;
                        // The controller cursor is in viewport coordinates; the mouse branch uses
                        // screen pixels.
                        Ray ray = Camera.main.ViewportPointToRay(cursorManager.cursorPos);
                        Debug.DrawRay(ray.origin, ray.direction * 10, Color.yellow);
                        if (Physics.Raycast(ray, out hitRay)) {
                            // Matches any object whose name contains "cube", case-sensitively. The
                            // range is 0.7 wider than CheckingDistance's, so with radius 10 a cube
                            // at 10.5 passes here but is detached later in the same Update.
                            if (hitRay.collider.gameObject.name.Contains("cube") && Vector3.Distance(hitRay.transform.position, transform.position) <= effectRadius + 0.7f) {
                                // Only when the target changes: the old cube gets its material
                                // back, the new one's material is saved, and the line is redrawn.
                                if (obj != hitRay.collider.gameObject) {
                                    if (obj != null) {
                                        objRenderer.material = oldMtl;
                                    }
                                    obj = hitRay.collider.gameObject;
                                    objRenderer = obj.GetComponent<Renderer>();
                                    oldMtl = objRenderer.material;
                                    objRenderer.material = selectedMat;
                                    DrawLineToCube(hitRay.collider.gameObject);
                                }
                                if (Input.GetButtonDown("ToolJoystick")) {
                                    // Cubes without a Forcefield child can be highlighted but not
                                    // attached.
                                    if (hitRay.transform.Find("Forcefield")) {
                                        AttachedObject(hitRay.collider.gameObject);
                                    }
                                }
                            }
                            else if (obj != null) {
                                objRenderer.material = oldMtl;
                                obj = null;
                            }
                            else {
                                lr.enabled = false;
                            }
                        }
                        break;
                    case GameManager.InputState.Mouse:
                        ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                        Debug.DrawRay(ray.origin, ray.direction * 10, Color.yellow);
                        if (Physics.Raycast(ray, out hitRay)) {
                            if (hitRay.collider.gameObject.name.Contains("cube") && Vector3.Distance(hitRay.transform.position, transform.position) <= effectRadius + 0.7f) {
                                if (obj != hitRay.collider.gameObject) {
                                    if (obj != null) {
                                        objRenderer.material = oldMtl;
                                    }
                                    obj = hitRay.collider.gameObject;
                                    objRenderer = obj.GetComponent<Renderer>();
                                    oldMtl = objRenderer.material;
                                    objRenderer.material = selectedMat;
                                    DrawLineToCube(hitRay.collider.gameObject);
                                }
                                if (Input.GetMouseButtonDown(0)) {
                                    if (hitRay.transform.Find("Forcefield")) {
                                        AttachedObject(hitRay.collider.gameObject);
                                    }
                                }

                            }
                            else if (obj != null) {
                                objRenderer.material = oldMtl;
                                obj = null;
                            }
                            else {
                                lr.enabled = false;
                            }
                        }
                        break;
                }
            }
            else {
                DeselectTool();
            }
        }
    }

    /// <summary>
    /// Toggles membership: an object already attached is detached. A newly attached object shows
    /// its child 2 and gets a WarpedObject pointing back here, and from the second object on, the
    /// hub's joints are rebuilt.
    /// </summary>
    void AttachedObject(GameObject obj) {
        if (attachedObj.Contains(obj) == false) {
            if (attachedObj.Count < numberOfPossibleAttachment) {
                attachedObj.Add(obj);
                obj.transform.GetChild(2).gameObject.SetActive(true);
                obj.AddComponent<WarpedObject>().parentWarpZone = this;
                if (attachedObj.Count > 1) {
                    InitializeJoints();
                }
            }
            else {
                FeedbackManager.instance.SpawnWarning("You can only attach " + numberOfPossibleAttachment + " objects");
            }
        }
        else {
            DetachObject(obj);
        }
    }

    /// <summary>
    /// Removes every FixedJoint on the hub and adds one for each other entry; for example, [A,B,C]
    /// gives A two joints, one to B and one to C.
    /// </summary>
    void InitializeJoints() {
        foreach (FixedJoint joint in attachedObj[0].GetComponents<FixedJoint>()) {
            Destroy(joint);
        }
        for (int i = 1; i < attachedObj.Count; i++) {
            (attachedObj[0].AddComponent(typeof(FixedJoint)) as FixedJoint).connectedBody = attachedObj[i].GetComponent<Rigidbody>();
        }
    }

    /// <summary>
    /// Strips joints and markers but leaves attachedObj filled. RestoreTool clears it afterwards.
    /// </summary>
    void DetachEverything() {
        
        if (attachedObj.Count > 0) {
            foreach (FixedJoint joint in attachedObj[0].GetComponents<FixedJoint>()) {
                Destroy(joint);
            }
            foreach (GameObject obj in attachedObj) {
                obj.transform.GetChild(2).gameObject.SetActive(false);
                Destroy(obj.GetComponent<WarpedObject>());
            }
        }
    }

    /// <summary>
    /// Expects attachedObj to be non-empty. If the hub leaves, the next entry becomes the hub:
    /// removing A from [A,B,C] leaves B with a joint to C. Otherwise only the hub joint connected
    /// to obj's rigidbody is removed.
    /// </summary>
    public void DetachObject(GameObject obj) {
        if (obj == attachedObj[0]) {
            foreach (FixedJoint joint in attachedObj[0].GetComponents<FixedJoint>()) {
                Destroy(joint);
            }
            obj.transform.GetChild(2).gameObject.SetActive(false);
            Destroy(obj.GetComponent<WarpedObject>());
            attachedObj.Remove(obj);

            if (attachedObj.Count > 0) {
                InitializeJoints();
            }
        }
        else {
            foreach (FixedJoint joint in attachedObj[0].GetComponents<FixedJoint>()) {
                if (joint.connectedBody == obj.GetComponent<Rigidbody>()) {
                    Destroy(joint);
                }
            }
            obj.transform.GetChild(2).gameObject.SetActive(false);
            Destroy(obj.GetComponent<WarpedObject>());
            attachedObj.Remove(obj);
        }
    }


    void ChangeShaderOfAllCubeWithinRadius() {
        // Every cube collider inside the radius has its material recorded before it is set to
        // preSelectedMat.
        Collider[] colliders = Physics.OverlapSphere(transform.position, effectRadius);
        foreach (Collider col in colliders) {
            if (col.gameObject.name.Contains("cube")) {
                cubesInside.Add(new CubesInside(col.gameObject, col.GetComponent<MeshRenderer>().material));
                col.GetComponent<MeshRenderer>().material = preSelectedMat;
            }
        }
    }

    void ResetShaderOfAllCubesWithinRadius() {

        foreach (CubesInside cube in cubesInside) {
            cube.cube.GetComponent<MeshRenderer>().material = cube.mat;
        }
        // Clearing the list makes a second call do nothing.
        cubesInside.Clear();
    }

    /// <summary>
    /// Point 0 is the zone and point 1 is the cube.
    /// </summary>
    void DrawLineToCube(GameObject cube) {
        lr.enabled = true;
        lr.SetPosition(0, transform.position);
        lr.SetPosition(1, cube.transform.position);
    }
}
