using UnityEngine;

/// <summary>
/// The controller cursor, in viewport coordinates (0..1), moved by the right stick.
/// </summary>
public class CursorManager : MonoBehaviour
{
    public Vector3 cursorPos = new Vector3(0.5f, 0.5f, 0);
    public float speed = 0.5f;

    void Update()
    {
        cursorPos.x = Mathf.Clamp(cursorPos.x + Input.GetAxis("HorizontalRightJoystick") * speed * Time.unscaledDeltaTime, 0, 1);
        cursorPos.y = Mathf.Clamp(cursorPos.y + Input.GetAxis("VerticalRightJoystick") * speed * Time.unscaledDeltaTime, 0, 1);
    }
}
