/*
 * Saves a rocket's done, canFire and hasPower flags and the body its FixedJoint holds, and puts
 * them back on undo. For an unmarked, enabled rocket, Undo drops the joint, adjusts its body and
 * visuals by comparing the current and saved done flags, and WaitPhysics then adds a Rigidbody and
 * a FixedJoint to the saved body after the next physics step. The script marked by
 * StoreDeletedObject only re-enables Rocket and calls RestoreTool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UndoSystem_Rocket : UndoSystem
{
    private bool done;
    private bool canFire;
    private Rigidbody connectedBody;
    private bool hasPower = true;

    public override void SaveUndo()
    {
        base.SaveUndo();
        done = GetComponent<Rocket>().done;
        canFire = GetComponent<Rocket>().canFire;
        hasPower = GetComponent<Rocket>().hasPower;
        // The FixedJoint is read directly, so SaveUndo expects the rocket to hold one.
        connectedBody = GetComponent<FixedJoint>().connectedBody;

    }

    public override void Undo()
    {
        if (UndoManager.instance.scriptToUndo != this)
        {
            if (GetComponent<Rocket>().enabled)
            {
                base.Undo();

                Destroy(GetComponent<FixedJoint>());

                // If done is set now but was clear at save, the renderer and collider come back on
                // and both timers are zeroed; if it was set at both times, neither changes.
                if (GetComponent<Rocket>().done)
                {
                    if (!done)
                    {
                        gameObject.GetComponent<MeshRenderer>().enabled = true;
                        gameObject.GetComponent<BoxCollider>().enabled = true;

                        GetComponent<Rocket>().time = 0.0f;
                        GetComponent<Rocket>().time_r = 0.0f;
                    }
                }
                else
                {
                    // Otherwise the Rigidbody is removed and children 0 and 1 are hidden.
                    // WaitPhysics adds a new body. A burning rocket gets its timers reset too.
                    Destroy(GetComponent<Rigidbody>());
                    GetComponent<Rocket>().time = 0.0f;
                    GetComponent<Rocket>().time_r = 0.0f;

                    transform.GetChild(0).gameObject.SetActive(false);
                    transform.GetChild(1).gameObject.SetActive(false);
                }                

                GetComponent<Rocket>().hasPower = hasPower;
                GetComponent<Rocket>().canFire = canFire;
                // play is taken from the saved done flag, so the two match after undo.
                GetComponent<Rocket>().play = done;
                GetComponent<Rocket>().done = done;
                StartCoroutine(WaitPhysics());

            }
            else
            {
                Destroy(gameObject);
            }
        }
        else
        {
            GetComponent<Rocket>().enabled = true;
            GetComponent<Rocket>().RestoreTool();
        }

    }

    IEnumerator WaitPhysics()
    {
        yield return new WaitForFixedUpdate();
        // The new body is assigned to Rocket.rb so Rocket refers to the current Rigidbody.
        GetComponent<Rocket>().rb = gameObject.AddComponent<Rigidbody>();
        FixedJoint joint = gameObject.AddComponent<FixedJoint>();
        joint.connectedBody = connectedBody;
    }

    public void StoreDeletedObject()
    {
        UndoManager.instance.scriptToUndo = this;
        GetComponent<Rocket>().enabled = false;
    }
}
