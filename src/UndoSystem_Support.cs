/*
 * Saves and restores a support pole built from three children: end supports at child 0 and child
 * 2, and the pole at child 1. SaveUndo records the three poses and, when an end has a FixedJoint,
 * the body it holds. Undo writes the poses back, and WaitPhysics, after the next physics step,
 * replaces each end's joints with two FixedJoints, one to the saved body and one to the pole. The
 * script marked by StoreDeletedObject also resets the poses and joints before its tool is
 * re-enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UndoSystem_Support : UndoSystem
{
    public Vector3 support1Pos;
    public Vector3 support2Pos;
    public Vector3 polePos;

    public Quaternion support1Rot;
    public Quaternion support2Rot;
    public Quaternion poleRot;

    public Rigidbody connectedSupport1;
    public Rigidbody connectedSupport2;

    public override void SaveUndo()
    {
        base.SaveUndo();

        // Child order matters: index 2 is the second support and index 1 is the pole.
        support1Pos = transform.GetChild(0).transform.position;
        support1Rot = transform.GetChild(0).transform.rotation;

        support2Pos = transform.GetChild(2).transform.position;
        support2Rot = transform.GetChild(2).transform.rotation;

        polePos = transform.GetChild(1).transform.position;
        poleRot = transform.GetChild(1).transform.rotation;

        // An end without a FixedJoint leaves its saved body as it was after the previous save.
        if (transform.GetChild(0).GetComponent<FixedJoint>())
        {
            connectedSupport1 = transform.GetChild(0).GetComponent<FixedJoint>().connectedBody;
        }
        if (transform.GetChild(2).GetComponent<FixedJoint>())
        {
            connectedSupport2 = transform.GetChild(2).GetComponent<FixedJoint>().connectedBody;

        }



    }

    public override void Undo()
    {
        // An unmarked support is reset when SupportPole is enabled and destroyed when it is
        // disabled.
        if (UndoManager.instance.scriptToUndo != this)
        {
            if (GetComponent<SupportPole>().enabled)
            {
                base.Undo();
                transform.GetChild(0).transform.position = support1Pos;
                transform.GetChild(0).transform.rotation = support1Rot;

                transform.GetChild(2).transform.position = support2Pos;
                transform.GetChild(2).transform.rotation = support2Rot;

                transform.GetChild(1).transform.position = polePos;
                transform.GetChild(1).transform.rotation = poleRot;

                StartCoroutine(WaitPhysics());

            }
            else
            {
                Destroy(gameObject);
            }
        }
        else
        {
            base.Undo();
            transform.GetChild(0).transform.position = support1Pos;
            transform.GetChild(0).transform.rotation = support1Rot;

            transform.GetChild(2).transform.position = support2Pos;
            transform.GetChild(2).transform.rotation = support2Rot;

            transform.GetChild(1).transform.position = polePos;
            transform.GetChild(1).transform.rotation = poleRot;
            StartCoroutine(WaitPhysics());
            GetComponent<SupportPole>().enabled = true;
            GetComponent<SupportPole>().RestoreTool();

            
        }

    }

    IEnumerator WaitPhysics()
    {

        yield return new WaitForFixedUpdate();
        // Every Joint type on the end is removed, not just FixedJoints, before the two new joints
        // are added.
        foreach (Joint joint in transform.GetChild(0).GetComponents<Joint>())
        {
            Destroy(joint);
        }

        FixedJoint joint1 = transform.GetChild(0).gameObject.AddComponent<FixedJoint>();
        joint1.connectedBody = connectedSupport1;
        // Each rebuilt joint gets a fixed break force and torque of 3000 rather than a saved
        // value.
        joint1.breakForce = 3000;
        joint1.breakTorque = 3000;


        // The variable is reused, and this second joint ties the end to the pole's Rigidbody.
        joint1 = transform.GetChild(0).gameObject.AddComponent<FixedJoint>();
        joint1.connectedBody = transform.GetChild(1).GetComponent<Rigidbody>();
        joint1.breakForce = 3000;
        joint1.breakTorque = 3000;

        foreach (Joint joint in transform.GetChild(2).GetComponents<Joint>())
        {
            Destroy(joint);
        }


        FixedJoint joint2 = transform.GetChild(2).gameObject.AddComponent<FixedJoint>();
        joint2.connectedBody = connectedSupport2;
        joint2.breakForce = 3000;
        joint2.breakTorque = 3000;

        joint2 = transform.GetChild(2).gameObject.AddComponent<FixedJoint>();
        joint2.connectedBody = transform.GetChild(1).GetComponent<Rigidbody>();
        joint2.breakForce = 3000;
        joint2.breakTorque = 3000;
    }

    public void StoreDeletedObject()
    {
        UndoManager.instance.scriptToUndo = this;
        GetComponent<SupportPole>().enabled = false;
    }
}
