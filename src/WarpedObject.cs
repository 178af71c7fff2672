/*
 * Gives a cube attached to a WarpZone a link back through parentWarpZone. When the component is
 * removed while not collected, it switches the collider off and on and wakes the rigidbody.
 */
using UnityEngine;

public class WarpedObject : MonoBehaviour {

    public WarpZone parentWarpZone;

    Rigidbody rb;
    Collider col;

    [HideInInspector]
    public bool collected;


    void OnEnable() {
        col = GetComponent<BoxCollider>();
        rb = GetComponent<Rigidbody>();
    }
    
    void OnDestroy() {
        if (collected == false) {
            col.enabled = false;
            if (GetComponent<Rigidbody>()) {
                rb.AddForce(new Vector3(0, 0, 0));
                rb.WakeUp();
            }
            col.enabled = true;
        }
    }
}
