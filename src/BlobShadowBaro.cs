/*
 * Keeps a blob shadow on the ground beneath its parent by raycasting straight down each frame and
 * placing itself just above the hit point.
 */
using UnityEngine;

public class BlobShadowBaro : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        RaycastHit hit;
        if (Physics.Raycast(transform.parent.position, Vector3.down, out hit))
        {
            // The 0.02 lift keeps the shadow off the surface; with no hit, the last height stays.
            transform.position = new Vector3(transform.position.x, hit.point.y + 0.02f, transform.position.z);
        }

        Debug.DrawRay(transform.parent.position, Vector3.down, Color.blue);
    }
}
