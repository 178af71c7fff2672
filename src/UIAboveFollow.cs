/*
 * Each frame places this object one unit above its parent plus offset and turns it to point away
 * from the main camera.
 */
using UnityEngine;

public class UIAboveFollow : MonoBehaviour
{
    GameObject target;
    public Vector3 offset;

    void Awake()
    {
        target = transform.parent.gameObject;
    }

    void Update()
    {
        transform.position = target.transform.position + Vector3.up + offset;
        transform.rotation = Quaternion.LookRotation(transform.position - Camera.main.transform.position);
    }
}
