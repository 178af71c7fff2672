/*
 * Saves and restores a breakable object: its mass, renderer state, fracture flag, the bodies its
 * joints hold with their break limits, and the pose of every fragment. Update removes any joint
 * whose partner is gone. When the saved state was whole, Undo puts back a Rigidbody if one was
 * removed, and if the object has since fractured it hides the fragments and re-enables the
 * collider. WaitPhysics then rebuilds fully locked ConfigurableJoints and moves the fragments back
 * after the next physics step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UndoSystem_Quai : UndoSystem
{
    public List<GameObject> connectedObjects = new List<GameObject>();
    List<Transform> children = new List<Transform>();
    List<Vector3> childrenPos = new List<Vector3>();
    List<Quaternion> childrenRot = new List<Quaternion>();
    private bool isFractured;
    private int jointAmount;
    private float breakForce;
    private float breakTorque;
    private float mass;

    /// <summary>
    /// Fragments are every transform under child 0, including child 0 itself, inactive as they are
    /// until the fracture. Save and restore index this list in the same order.
    /// </summary>
    private void Start()
    {

        foreach(Transform child in transform.GetChild(0).GetComponentsInChildren<Transform>(true))
        {
            children.Add(child);
        }
    }

    void Update()
    {
        foreach (Joint joint in GetComponents<Joint>())
        {
            if (joint.connectedBody == null)
            {
                Destroy(joint);
            }
        }
    }

    public override void SaveUndo()
    {
        base.SaveUndo();//Transform...etc
        // Mass is kept only while a Rigidbody exists, so Undo can give a re-added body its earlier
        // mass.
        if(GetComponent<Rigidbody>()){
            mass = GetComponent<Rigidbody>().mass;
        }       
        connectedObjects.Clear();
        childrenPos.Clear();
        childrenRot.Clear();
        jointAmount = 0;
        isEnabled = GetComponent<MeshRenderer>().enabled;


        isFractured = GetComponent<FractureObject>().fractured;

        // Break force and torque are kept once, so the last joint's values go to every rebuilt
        // joint.
        foreach (Joint joint in GetComponents<Joint>())
        {
            // jointAmount and connectedObjects grow together, so WaitPhysics can index the list up
            // to that count.
            jointAmount++;
            connectedObjects.Add(joint.connectedBody.gameObject);
            breakForce = joint.breakForce;
            breakTorque = joint.breakTorque;
        }

        foreach(Transform child in children)
        {
            childrenPos.Add(child.transform.position);
            childrenRot.Add(child.transform.rotation);
        }
    }

    public override void Undo()
    {

        if (!GetComponent<Rigidbody>())
        {
            Rigidbody rb = gameObject.AddComponent<Rigidbody>();
            rb.mass = mass;
        }
        GetComponent<Rigidbody>().isKinematic = true;
        base.Undo();
        GetComponent<MeshRenderer>().enabled = isEnabled;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        // A state saved after fracturing leaves the joints and fragments as they are; only the
        // body, renderer and base state are reset.
        if (!isFractured)
        {
            // Old joints are destroyed now and replaced after the fixed step, so the rebuilt set
            // matches the saved count.
            foreach (ConfigurableJoint joint in GetComponents<ConfigurableJoint>())
            {
                Destroy(joint);
            }

            if (GetComponent<FractureObject>().fractured)
            {
                transform.GetChild(0).gameObject.SetActive(false);
                GetComponent<FractureObject>().fractured = false;
                GetComponent<Collider>().enabled = true;
            }
            StartCoroutine(WaitPhysics());

        }

    }

    IEnumerator WaitPhysics()
    {
        yield return new WaitForFixedUpdate();
        for (int i = 0; i < jointAmount; i++)
        {
            ConfigurableJoint joint = gameObject.AddComponent<ConfigurableJoint>();
            joint.connectedBody = connectedObjects[i].GetComponent<Rigidbody>();
            joint.breakForce = breakForce;
            joint.breakTorque = breakTorque;
            joint.xMotion = ConfigurableJointMotion.Locked;
            joint.yMotion = ConfigurableJointMotion.Locked;
            joint.zMotion = ConfigurableJointMotion.Locked;
            joint.angularXMotion = ConfigurableJointMotion.Locked;
            joint.angularYMotion = ConfigurableJointMotion.Locked;
            joint.angularZMotion = ConfigurableJointMotion.Locked;


        }
        for (int i = 0; i < children.Count; i++)
        {
            children[i].position = childrenPos[i];
            children[i].rotation = childrenRot[i];
        }

        GetComponent<Rigidbody>().isKinematic = false;
    }

}
