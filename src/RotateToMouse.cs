using UnityEngine;

/// <summary>
/// On the main camera: orbits the target while the right mouse button is held and zooms on the
/// "Zoom" axis. Options sets the speeds.
/// </summary>
public class RotateToMouse : MonoBehaviour
{
    public static float xSpeed = 3f;
    public static float ySpeed = 4f;
    public static float zoomSpeed = 3f;

    public Transform target;
    public float minDistance = 2f;
    public float maxDistance = 30f;
    public float minAngle = -20f;
    public float maxAngle = 80f;

    float distance;
    float x;
    float y;

    void Start()
    {
        x = transform.eulerAngles.y;
        y = transform.eulerAngles.x;
        if (y > 180)
        {
            y -= 360;
        }
        if (target)
        {
            distance = Vector3.Distance(transform.position, target.position);
        }
    }

    void LateUpdate()
    {
        if (!target)
        {
            return;
        }
        if (Input.GetMouseButton(1))
        {
            x += Input.GetAxis("Mouse X") * xSpeed;
            y = Mathf.Clamp(y - Input.GetAxis("Mouse Y") * ySpeed, minAngle, maxAngle);
        }
        distance = Mathf.Clamp(distance - Input.GetAxis("Zoom") * zoomSpeed, minDistance, maxDistance);

        transform.rotation = Quaternion.Euler(y, x, 0);
        transform.position = target.position - transform.rotation * Vector3.forward * distance;
    }
}
