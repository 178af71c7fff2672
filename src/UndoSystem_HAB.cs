/*
 * Saves and restores a hot-air balloon (child 0) and its hook (child 1): their poses, the
 * balloon's done flag and height, and the body held by the hook's fixed joint. StoreDeletedObject
 * marks this script as UndoManager's scriptToUndo and disables HotAirBalloon. On Undo, the marked
 * script only turns the tool back on, and an unmarked one whose tool is disabled destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UndoSystem_HAB : UndoSystem
{
    private bool done;
    private float height;
    private Rigidbody connectedObject;

    private Transform balloon;
    private Transform hook;

    private Vector3 balloonPos;
    private Vector3 hookPos;

    private Quaternion balloonRot;
    private Quaternion hookRot;

    private void Awake()
    {
        balloon = transform.GetChild(0);
        hook = transform.GetChild(1);

    }

    public override void SaveUndo()
    {
        base.SaveUndo();
        balloonPos = balloon.position; hookPos = hook.position;
        balloonRot = balloon.rotation; hookRot = hook.rotation;
        done = balloon.GetComponent<HotAirBalloon>().done;
        height = balloon.GetComponent<HotAirBalloon>().height;
        // The hook's FixedJoint is read directly, so SaveUndo expects the hook to hold one.
        connectedObject = hook.GetComponent<FixedJoint>().connectedBody;
    }

    public override void Undo()
    {
        if (UndoManager.instance.scriptToUndo != this)
        {
            if (balloon.GetComponent<HotAirBalloon>().enabled)
            {
                // Both bodies are made kinematic and stilled before the joint is removed and the
                // poses are set, so physics cannot move them while they are being placed.
                balloon.GetComponent<Rigidbody>().isKinematic = true;
                hook.GetComponent<Rigidbody>().isKinematic = true;
                hook.GetComponent<Rigidbody>().velocity = Vector3.zero;
                balloon.GetComponent<Rigidbody>().velocity = Vector3.zero;
                balloon.GetComponent<HotAirBalloon>().done = done;
                balloon.GetComponent<HotAirBalloon>().height = height;
                // The old joint is removed now, and WaitPhysics adds a new one to the saved body
                // after the next fixed step before letting both bodies move again.
                Destroy(hook.GetComponent<FixedJoint>());
                balloon.position = balloonPos; hook.position = hookPos;
                balloon.rotation = balloonRot; hook.rotation = hookRot;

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
            // The marked balloon is not moved back; only its tool is turned on again.
            balloon.GetComponent<HotAirBalloon>().enabled = true;
            balloon.GetComponent<HotAirBalloon>().RestoreTool();
        }
    }

    IEnumerator WaitPhysics()
    {
        yield return new WaitForFixedUpdate();
        FixedJoint joint = hook.gameObject.AddComponent<FixedJoint>();
        joint.connectedBody = connectedObject;

        balloon.GetComponent<Rigidbody>().isKinematic = false;
        hook.GetComponent<Rigidbody>().isKinematic = false;
    }

    public void StoreDeletedObject()
    {
        UndoManager.instance.scriptToUndo = this;
        balloon.GetComponent<HotAirBalloon>().enabled = false;
    }
}
