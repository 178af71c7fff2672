/*
 * Records the bodies held by the warp zone's FixedJoints and copies WarpZone's attachedObj list,
 * clearing both first so each save replaces the last. Undo calls the base restore when WarpZone is
 * enabled, destroys the object when it is disabled, or re-enables the tool for the script marked
 * by StoreDeletedObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class UndoSystem_WarpZone : UndoSystem
{
    [HideInInspector]
    public List<Rigidbody> attachedRb = new List<Rigidbody>();
    public List<GameObject> attachedObj = new List<GameObject>();

    public override void SaveUndo()
    {
        attachedRb.Clear();
        attachedObj.Clear();
        base.SaveUndo();

        foreach(FixedJoint joint in GetComponents<FixedJoint>())
        {
            attachedRb.Add(joint.connectedBody);
        }

        // The copy holds the same object references in a separate list, so later changes to
        // WarpZone's list do not alter it.
        foreach (GameObject obj in GetComponent<WarpZone>().attachedObj)
        {
            attachedObj.Add(obj);
        }
    }


    public override void Undo()
    {
        if (UndoManager.instance.scriptToUndo != this)
        {
            if (GetComponent<WarpZone>().enabled)
            {
                base.Undo();
            }
            else
            {
                Destroy(gameObject);
            }

        }
        else
        {
            GetComponent<WarpZone>().enabled = true;
            GetComponent<WarpZone>().RestoreTool();
        }
    }

    public void StoreDeletedObject()
    {
        UndoManager.instance.scriptToUndo = this;
        GetComponent<WarpZone>().enabled = false;
    }

}
