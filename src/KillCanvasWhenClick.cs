/*
 * Fires the Animator's "clicked" trigger on left click; KillMe destroys this object's whole root
 * hierarchy.
 */
using UnityEngine;

public class KillCanvasWhenClick : MonoBehaviour {

    [SerializeField]
    void Update() {

        if (Input.GetMouseButtonDown(0)){
            GetComponent<Animator>().SetTrigger("clicked");
        }
    }

    public void KillMe() {
        Destroy(transform.root.gameObject);
    }

}
