/*
 * Sets good once any untagged collider whose name contains "cube" enters; it never resets.
 */
using UnityEngine;

public class TriggerDetectionLevel1 : MonoBehaviour
{
    public bool good;

    void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Untagged" && other.name.Contains("cube"))
        {
            good = true;
        }
    }
}
