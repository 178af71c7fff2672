/*
 * Shows this object's mesh only while a Player-tagged collider is inside its trigger volume.
 */
using UnityEngine;

public class BombRadius : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            GetComponent<MeshRenderer>().enabled = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            GetComponent<MeshRenderer>().enabled = false;
        }
    }
}
