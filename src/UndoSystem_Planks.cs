/*
 * Saves a plank's two end links, each held as a joint by the PlankInteract on child 0 or child 1,
 * and rebuilds them on undo. SaveUndo records the connected bodies and a break torque. Undo clears
 * the plank's FixedJoints, and WaitPhysics adds two new ones after the next physics step and hands
 * each back to its PlankInteract. The script marked by StoreDeletedObject skips the base restore
 * and only rebuilds the joints and re-enables PlankBase.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UndoSystem_Planks : UndoSystem
{
    private Rigidbody connectedBody1;
    private Rigidbody connectedBody2;
    private float breakTorque;

    public override void SaveUndo()
    {
        base.SaveUndo();

        if (transform.GetChild(0).GetComponent<PlankInteract>().joint)
        {
            StartCoroutine(FindConnectedBody1());
            breakTorque = transform.GetChild(0).GetComponent<PlankInteract>().joint.breakTorque;
        }
        if (transform.GetChild(1).GetComponent<PlankInteract>().joint)
        {
            StartCoroutine(FindConnectedBody2());
            // When both joints exist, the second joint's torque is the one kept, and WaitPhysics
            // applies it to both new joints.
            breakTorque = transform.GetChild(1).GetComponent<PlankInteract>().joint.breakTorque;
        }


    }

    IEnumerator FindConnectedBody1()
    {
        // Polls once per frame until a body is found, so the field can still be empty just after
        // SaveUndo returns; a body left by an earlier save ends the loop at once.
        while (connectedBody1 == null)
        {
            connectedBody1 = transform.GetChild(0).GetComponent<PlankInteract>().joint.connectedBody;
            yield return null;
        }

    }
    IEnumerator FindConnectedBody2()
    {
        while (connectedBody2 == null)
        {
            connectedBody2 = transform.GetChild(1).GetComponent<PlankInteract>().joint.connectedBody;
            yield return null;
        }

    }

    public override void Undo()
    {
        if (UndoManager.instance.scriptToUndo != this)
        {
            if (GetComponent<PlankBase>().enabled)
            {
                // The plank is made kinematic and its collider turned off until WaitPhysics has
                // joined it again.
                GetComponent<Rigidbody>().isKinematic = true;
                GetComponent<BoxCollider>().enabled = false;
                foreach (FixedJoint joints in GetComponents<FixedJoint>())
                {
                    Destroy(joints);
                }

                base.Undo();
                StartCoroutine(WaitPhysics());
            }
            else
            {
                Destroy(gameObject);
            }

        }
        else
        {
            StartCoroutine(WaitPhysics());
            GetComponent<PlankBase>().enabled = true;
            GetComponent<PlankBase>().RestoreTool();
        }
    }

    IEnumerator WaitPhysics()
    {
        yield return new WaitForFixedUpdate();
        FixedJoint joint1 = gameObject.AddComponent<FixedJoint>();
        joint1.connectedBody = connectedBody1;
        // Handing the new joint back to PlankInteract keeps its reference current once the old
        // joint is destroyed.
        transform.GetChild(0).GetComponent<PlankInteract>().joint = joint1;


        FixedJoint joint2 = gameObject.AddComponent<FixedJoint>();
        joint2.connectedBody = connectedBody2;
        transform.GetChild(1).GetComponent<PlankInteract>().joint = joint2;

        joint1.breakTorque = breakTorque;
        joint2.breakTorque = breakTorque;


        GetComponent<Rigidbody>().isKinematic = false;
        GetComponent<BoxCollider>().enabled = true;
    }

    public void StoreDeletedObject()
    {
        UndoManager.instance.scriptToUndo = this;
        GetComponent<PlankBase>().enabled = false;
    }


}
