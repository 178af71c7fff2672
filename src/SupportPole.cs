/*
 * Builds a pole from two clicks. The first click places the prefab, joints it to the clicked
 * rigidbody and opens its settings. The second click runs a raycast, and if the path is clear it
 * places the second support and stretches the pole between the two supports.
 * GameManager.firstPlacement tells the two clicks apart and is set back to true once the pole is
 * done. Fixed joints with break force and torque of 3000 bind each support to the pole. Hover and
 * selection move the three children to layer 9 and back to Default, and deleting hides and freezes
 * the parts so RestoreTool can bring them back.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class SupportPole : ToolBase {
    [HideInInspector]
    public bool placed;
    /// <summary>
    /// support1 and support2 are the two ends, and pole is stretched between them by SetPole.
    /// </summary>
    public GameObject support1;
    public Transform support2;
    public Transform pole;

    /// <summary>
    /// KillTool hides it only if it is assigned.
    /// </summary>
    public GameObject polePreview;

    [SerializeField]
    LayerMask mask;
    public override void Spawn(GameObject prefab, GameObject hit, Vector3 mousePos, Quaternion mouseRot) {
        // First click: the prefab is created and the second end is still to come.
        if (GameManager.instance.firstPlacement == true) {
            base.Spawn(prefab, hit, mousePos, mouseRot);
            // Child 0's fixed joint holds the new instance to the surface that was clicked.
            placedPrefab.transform.GetChild(0).GetComponent<FixedJoint>().connectedBody = hit.GetComponent<Rigidbody>();
            GameManager.instance.firstPlacement = false;
            GameManager.instance.currentClickedObj = placedPrefab;
            GameManager.instance.supportPoles.Add(placedPrefab);
            placedPrefab.transform.GetChild(1).gameObject.SetActive(true);
            ClickOnToolFirst();
        }
        else {
            RaycastHit hitRay;
            // Casts from this object toward mousePos but stops 0.1 short, so the surface at
            // mousePos is not counted; for example, a target 5 units away is cast only 4.9.
            // Triggers are ignored.
            if (Physics.Raycast(transform.position, mousePos - transform.position, out hitRay, Vector3.Distance(transform.position, mousePos) - 0.1f, mask, QueryTriggerInteraction.Ignore) == false) {
                support2.transform.position = mousePos;
                support2.transform.rotation = mouseRot;
                support2.gameObject.SetActive(true);
                support2.GetComponent<FixedJoint>().connectedBody = hit.GetComponent<Rigidbody>();
                // Setting this back to true makes the next click start a new tool.
                GameManager.instance.firstPlacement = true;
                placed = true;
                DeselectTool();
                SetPole();
            }
            else if (hitRay.collider.gameObject == this.gameObject) {
                    support2.transform.position = mousePos;
                    support2.transform.rotation = mouseRot;
                    support2.gameObject.SetActive(true);
                    support2.GetComponent<FixedJoint>().connectedBody = hit.GetComponent<Rigidbody>();
                    GameManager.instance.firstPlacement = true;
                    placed = true;
                    DeselectTool();
                    SetPole();
                }
                else {
		    FeedbackManager.instance.SpawnWarning("Something in the way!");
		}
        }
    }

    /// <summary>
    /// Acts like ClickOnTool, but it selects the new instance directly and skips the firstPlacement
    /// check, because Spawn has just cleared that flag.
    /// </summary>
    void ClickOnToolFirst() {
        GameManager.instance.clicked = true;
        GameManager.instance.placing = false;
        GameManager.instance.currentClickedObj = placedPrefab;
        GameManager.instance.OpenToolsSetting();
        GameManager.instance.currentClickedObj.transform.GetChild(0).gameObject.layer = 9;
        GameManager.instance.currentClickedObj.transform.GetChild(1).gameObject.layer = 9;
        GameManager.instance.currentClickedObj.transform.GetChild(2).gameObject.layer = 9;
    }



    /// <summary>
    /// For example, with support1 at (0,0,0) and support2 at (0,0,4): the distance is 4, the scale
    /// is (0.08,0.08,4), the position is the midpoint (0,0,2), and LookAt aims the stretched local
    /// z axis at support2.
    /// </summary>
    void SetPole() {
        Vector3 vectorPole = support2.position - support1.transform.position;
        float distance = vectorPole.magnitude;
        pole.localScale = new Vector3(0.08f, 0.08f, distance);
        pole.position = support1.transform.position + vectorPole/2;
        pole.LookAt(support2);
        // The pole gets physics and a collider only once both ends exist.
        pole.GetComponent<Rigidbody>().isKinematic = false;
        pole.GetComponent<BoxCollider>().enabled = true;
        SetJoint();
    }

    /// <summary>
    /// Each call adds new joints rather than reusing old ones. It runs after the second click and
    /// from RestoreTool, after KillTool has removed the earlier joints.
    /// </summary>
    void SetJoint() {
        FixedJoint joint = support1.AddComponent<FixedJoint>();
        joint.connectedBody = pole.GetComponent<Rigidbody>();
        joint.breakForce = 3000;
        joint.breakTorque = 3000;

        joint = support2.gameObject.AddComponent(typeof(FixedJoint)) as FixedJoint;
        joint.connectedBody = pole.GetComponent<Rigidbody>();
        joint.breakForce = 3000;
        joint.breakTorque = 3000;
    }

    public override void Start() {
        base.Start();
        transform.GetChild(0).gameObject.layer = 9;
        transform.GetChild(1).gameObject.layer = 9;
        transform.GetChild(2).gameObject.layer = 9;
    }

    /// <summary>
    /// The children get the same layer handling that ToolBase gives the root object.
    /// </summary>
    public override void DeselectTool() {
        base.DeselectTool();
        transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("Default");
        transform.GetChild(1).gameObject.layer = LayerMask.NameToLayer("Default");
        transform.GetChild(2).gameObject.layer = LayerMask.NameToLayer("Default");
    }

    public override void ClickOnTool() {
        base.ClickOnTool();
        transform.GetChild(0).gameObject.layer = 9;
        transform.GetChild(1).gameObject.layer = 9;
        transform.GetChild(2).gameObject.layer = 9;
    }
    public override void OnMouseOver() {
        base.OnMouseOver();
        transform.GetChild(0).gameObject.layer = 9;
        transform.GetChild(1).gameObject.layer = 9;
        transform.GetChild(2).gameObject.layer = 9;
    }
    public override void OnMouseExit() {
        // While a tool is selected, leaving the pole changes nothing, so it stays on layer 9.
        if (GameManager.instance.clicked == false) {
            base.OnMouseExit();
            transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("Default");
            transform.GetChild(1).gameObject.layer = LayerMask.NameToLayer("Default");
            transform.GetChild(2).gameObject.layer = LayerMask.NameToLayer("Default");
            GameManager.instance.placing = true;
        }
    }
    public override void SetUISetting(ToolsSetting ts) {
		base.SetUISetting(ts);
      
        // Replaces the text set by the base class.
        ts.powertext.text = "Power: N/A ";
    }

    public override void Delete() {
        base.Delete();
        // base.Delete refunds the tool and deselects it, but it does not destroy subclasses, so
        // the pole is hidden here instead.
        GameManager.instance.supportPoles.Remove(gameObject);
        KillTool();
    }

    /// <summary>
    /// Hides and freezes the parts instead of destroying them, so UndoSystem_Support can bring the
    /// pole back. The spending canvas shows the +1 refund.
    /// </summary>
    public void KillTool() {
        GameObject spendingCanvas = Instantiate(Resources.Load("Canvas_Spending") as GameObject, transform.position, Quaternion.identity);
        spendingCanvas.GetComponent<SpendingUI>().itemAmount = 1;
        if (polePreview) {
            polePreview.SetActive(false);
        }
        // Destroys every FixedJoint on each support, whatever body it connects to.
        if (support1.GetComponent<FixedJoint>()) {
            FixedJoint[] joints = support1.GetComponents<FixedJoint>();
            foreach (FixedJoint j in joints) {
                Destroy(j);
            }
        }
        if (support2.GetComponent<FixedJoint>()) {
            FixedJoint[] joints = support2.GetComponents<FixedJoint>();
            foreach (FixedJoint j in joints) {
                Destroy(j);
            }
        }
        support1.GetComponent<MeshRenderer>().enabled = false;
        support1.GetComponent<BoxCollider>().enabled = false;
        // Kinematic bodies keep the hidden parts from falling or being pushed while they wait for
        // an undo.
        support1.GetComponent<Rigidbody>().isKinematic = true;
        support2.GetComponent<MeshRenderer>().enabled = false;
        support2.GetComponent<BoxCollider>().enabled = false;
        support2.GetComponent<Rigidbody>().isKinematic = true;
        pole.GetComponent<MeshRenderer>().enabled = false;
        pole.GetComponent<BoxCollider>().enabled = false;
        pole.GetComponent<Rigidbody>().isKinematic = true;
        GetComponent<UndoSystem_Support>().StoreDeletedObject();
    }

    /// <summary>
    /// Reverses KillTool. SetJoint rebuilds the two pole joints, and base.Start charges one tool
    /// again and shows a -1 canvas.
    /// </summary>
    public void RestoreTool() {            
        support1.GetComponent<MeshRenderer>().enabled = true;
        support1.GetComponent<BoxCollider>().enabled = true;
        support1.GetComponent<Rigidbody>().isKinematic = false;
        support2.GetComponent<MeshRenderer>().enabled = true;
        support2.GetComponent<BoxCollider>().enabled = true;
        support2.GetComponent<Rigidbody>().isKinematic = false;
        pole.GetComponent<MeshRenderer>().enabled = true;
        pole.GetComponent<BoxCollider>().enabled = true;
        pole.GetComponent<Rigidbody>().isKinematic = false;
        SetJoint();
        GameManager.instance.supportPoles.Add(gameObject);
        base.Start();
    }


}
