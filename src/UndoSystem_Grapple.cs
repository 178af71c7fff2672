/*
 * Records and restores a grapple made of this base object and its hook, which is child 1. It saves
 * their poses, the spring joint's minimum distance and the body that each fixed joint holds.
 * SaveUndo captures this state. Undo writes the poses back, and WaitPhysics rebuilds the joints
 * after the next physics step. StoreDeletedObject marks this script as UndoManager's scriptToUndo
 * and disables GrappleBase; a later Undo turns the tool back on for the marked script and destroys
 * an unmarked grapple whose GrappleBase is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UndoSystem_Grapple : UndoSystem
{
    private Transform hook;
    private Vector3 basePos;
    private Vector3 hookPos;
    private Quaternion baseRot;
    private Quaternion hookRot;
    private float minDistance;
    private GameObject connectedBody;
    private GameObject hookConnectedRB;
    private bool done;

    private void Awake()
    {
        // Every hook read and write below goes through this cached second child.
        hook = transform.GetChild(1);

    }

    public override void SaveUndo()
    {
        base.SaveUndo();
        basePos = transform.position;
        hookPos = hook.position;
        baseRot = transform.rotation;
        hookRot = hook.rotation;
        done = GetComponent<GrappleBase>().done;
        // The spring distance is saved only when a SpringJoint exists; otherwise minDistance keeps
        // whatever it last held.
        if (GetComponent<SpringJoint>())
        {
            minDistance = GetComponent<SpringJoint>().minDistance;
        }

        // A partner is recorded only when the joint has a connected body; connectedBody is not
        // cleared here, so with no partner it keeps the object from an earlier save.
        if (GetComponent<FixedJoint>() && GetComponent<FixedJoint>().connectedBody)
        {
            connectedBody = GetComponent<FixedJoint>().connectedBody.gameObject;
        }

        if (hook.GetComponent<FixedJoint>() && hook.GetComponent<FixedJoint>().connectedBody)
        {
            hookConnectedRB = hook.GetComponent<FixedJoint>().connectedBody.gameObject;
        }
    }

    public override void Undo()
    {
        // done is restored in every branch, including the one that destroys the object.
        GetComponent<GrappleBase>().done = done;

        // Only the script marked by StoreDeletedObject takes the else branch, which restores the
        // pose and then turns the tool back on.
        if (UndoManager.instance.scriptToUndo != this)
        {
            if (GetComponent<GrappleBase>().enabled)
            {
                base.Undo();
                transform.position = basePos;
                hook.position = hookPos;
                transform.rotation = baseRot;
                hook.rotation = hookRot;
                if (GetComponent<SpringJoint>()) GetComponent<SpringJoint>().minDistance = minDistance;
                StartCoroutine(WaitPhysics());
            }
            else
            {
                // An unmarked grapple with its GrappleBase disabled has its whole object removed.
                Destroy(gameObject);
            }

        }
        else
        {
            base.Undo();
            transform.position = basePos;
            hook.position = hookPos;
            transform.rotation = baseRot;
            hook.rotation = hookRot;
            if (GetComponent<SpringJoint>()) GetComponent<SpringJoint>().minDistance = minDistance;
            StartCoroutine(WaitPhysics());

            GetComponent<GrappleBase>().enabled = true;
            GetComponent<GrappleBase>().RestoreTool();
        }

    }

    /// <summary>
    /// Joints are added only after the next physics step, once the positions are restored, in
    /// place of the ones there. A partner never saved (an end fixed to a body-less surface, or a
    /// half-placed grapple's hook) gives a joint to the world, as placing it did.
    /// </summary>
    IEnumerator WaitPhysics()
    {
        yield return new WaitForFixedUpdate();
        foreach (FixedJoint joint in GetComponents<FixedJoint>())
        {
            Destroy(joint);
        }
        FixedJoint joint1 = gameObject.AddComponent<FixedJoint>();
        joint1.connectedBody = connectedBody ? connectedBody.GetComponent<Rigidbody>() : null;
        GetComponent<Rigidbody>().isKinematic = false;
        GetComponent<BoxCollider>().enabled = true;

        foreach (FixedJoint joint in hook.GetComponents<FixedJoint>())
        {
            Destroy(joint);
        }
        joint1 = hook.gameObject.AddComponent<FixedJoint>();
        joint1.connectedBody = hookConnectedRB ? hookConnectedRB.GetComponent<Rigidbody>() : null;
        hook.GetComponent<Rigidbody>().isKinematic = false;
    }

    public void StoreDeletedObject()
    {
        UndoManager.instance.scriptToUndo = this;
        GetComponent<GrappleBase>().enabled = false;
    }
}
