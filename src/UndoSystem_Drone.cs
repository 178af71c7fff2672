/*
 * Extends the base snapshot with the drone's attachment, battery, done flag, drag, gravity setting
 * and child canvas state. Undo follows the same three paths as the bombs. When this is
 * scriptToUndo, FlyingDrone is re-enabled and RestoreTool runs. A disabled drone is destroyed. An
 * enabled one has its values restored. The body stays kinematic while the old joint is removed,
 * base.Undo runs and any carried body is joined again; physics, drag and gravity come back last.
 */
using UnityEngine;

public class UndoSystem_Drone : UndoSystem
{
    Rigidbody attachedObject;
    bool attached;
    float batteryLeft;
    bool done;
    float rbDrag;
    bool useGravity;

    bool canvasOn = true;

    public override void SaveUndo()
    {
        base.SaveUndo();

        attached = GetComponent<FlyingDrone>().attached;
        if (attached)
        {

            // connectedBody is read only when attached, which needs a FixedJoint on this object.
            attachedObject = GetComponent<FixedJoint>().connectedBody;
        }
        batteryLeft = GetComponent<FlyingDrone>().battery;
        done = GetComponent<FlyingDrone>().done;
        rbDrag = GetComponent<Rigidbody>().drag;
        useGravity = GetComponent<Rigidbody>().useGravity;
        // Uses the first Canvas found on this object or its children.
        canvasOn = GetComponentInChildren<Canvas>().enabled;
    }

    public override void Undo()
    {

        if (UndoManager.instance.scriptToUndo != this)
        {
            if (GetComponent<FlyingDrone>().enabled)
            {
                GetComponent<FlyingDrone>().done = done;
                GetComponent<FlyingDrone>().battery = batteryLeft;
                // Kinematic is set here and cleared below, after the joint work.
                GetComponent<Rigidbody>().isKinematic = true;
                if (GetComponent<FixedJoint>())
                {
                    Destroy(GetComponent<FixedJoint>());
                }

                base.Undo();
                GetComponent<FlyingDrone>().attached = attached;
                if (attached)
                {
                    gameObject.AddComponent<FixedJoint>().connectedBody = attachedObject;
                    GetComponent<FlyingDrone>().rbAttached = attachedObject;
                    // As in GrabObject, the carried body loses gravity only if its weight is ignored.
                    attachedObject.useGravity = GetComponent<FlyingDrone>().affectedByWeight;
                }
                GetComponent<Rigidbody>().isKinematic = false;
                GetComponent<Rigidbody>().drag = rbDrag;
                GetComponent<Rigidbody>().useGravity = useGravity;
                GetComponentInChildren<Canvas>().enabled = canvasOn;
            }
            else
            {
                Destroy(gameObject);
            }
        }
        else
        {
            GetComponent<FlyingDrone>().enabled = true;
            GetComponent<FlyingDrone>().RestoreTool();
        }

    }
    public void StoreDeletedObject()
    {
        // Marks this drone for the restore path in Undo and disables its behaviour.
        UndoManager.instance.scriptToUndo = this;
        GetComponent<FlyingDrone>().enabled = false;
    }
}
