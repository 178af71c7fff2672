/*
 * Attaches the plank's joint once, to the first trigger hit tagged Good, Untagged or Bad, using
 * breakForce as break torque, then disables its own collider.
 */
using UnityEngine;

public class PlankInteract : MonoBehaviour
{
    public PlankBase pb;
    public FixedJoint joint;

    private void OnTriggerEnter(Collider hit)
    {
        Debug.Log(hit.name);
        if (!pb.done)
        {
            if (hit.tag == "Good" || hit.tag == "Untagged" || hit.tag == "Bad")
            {
                joint.connectedBody = hit.GetComponent<Rigidbody>();
                joint.breakTorque = pb.breakForce;
                transform.GetComponent<BoxCollider>().enabled = false;
            }
        }
    }
}
