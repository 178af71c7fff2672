/*
 * Tracks whether the player is using mouse and keyboard or a joystick, and copies that choice into
 * GameManager.instance.inputState. The check runs in OnGUI, where Event.current is available. In
 * each state it looks only for input from the other device, so a switch is logged and sent to
 * GameManager only when the device actually changes.
 */
using UnityEngine;


public class InputControl : MonoBehaviour
{

    public enum eInputState
    {
        MouseKeyboard,
        Controler
    }

    /// <summary>
    /// Starts as MouseKeyboard, the enum's default value, which matches the Mouse state that Start
    /// writes to GameManager.
    /// </summary>
    eInputState m_State;

    // Start is called before the first frame update
    void Start()
    {
        GameManager.instance.inputState = GameManager.InputState.Mouse;
    }

    /// <summary>
    /// OnGUI can run several times per frame; because each state tests only the other device,
    /// staying on the same device changes nothing.
    /// </summary>
    void OnGUI()
    {
        switch (m_State)
        {
            case eInputState.MouseKeyboard:
                if (isControlerInput())
                {
                    m_State = eInputState.Controler;
                    GameManager.instance.inputState = GameManager.InputState.Controller;
                    Debug.Log("TALVINIA - JoyStick being used");
                }
                break;
            case eInputState.Controler:
                if (isMouseKeyboard())
                {
                    m_State = eInputState.MouseKeyboard;
                    GameManager.instance.inputState = GameManager.InputState.Mouse;
                    Debug.Log("TALVINIA - Mouse & Keyboard being used");
                }
                break;
        }
    }

    public eInputState GetInputState()
    {
        return m_State;
    }

    bool isMouseKeyboard()
    {
        // Any key or mouse event in the current GUI event counts, as does any movement reported on
        // the Mouse X or Mouse Y axes.
        if (Event.current.isKey || Event.current.isMouse)
        {
            return true;
        }

        if (Input.GetAxis("Mouse X") != 0.0f || Input.GetAxis("Mouse Y") != 0.0f)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True when any of buttons 0 to 19 on joystick 1 is held, or when either right-stick axis is
    /// away from zero; the left stick and other joysticks are not checked here.
    /// </summary>
    bool isControlerInput()
    {
        // Button
        if (Input.GetKey(KeyCode.Joystick1Button0) ||
            Input.GetKey(KeyCode.Joystick1Button1) ||
            Input.GetKey(KeyCode.Joystick1Button2) ||
            Input.GetKey(KeyCode.Joystick1Button3) ||
            Input.GetKey(KeyCode.Joystick1Button4) ||
            Input.GetKey(KeyCode.Joystick1Button5) ||
            Input.GetKey(KeyCode.Joystick1Button6) ||
            Input.GetKey(KeyCode.Joystick1Button7) ||
            Input.GetKey(KeyCode.Joystick1Button8) ||
            Input.GetKey(KeyCode.Joystick1Button9) ||
            Input.GetKey(KeyCode.Joystick1Button10) ||
            Input.GetKey(KeyCode.Joystick1Button11) ||
            Input.GetKey(KeyCode.Joystick1Button12) ||
            Input.GetKey(KeyCode.Joystick1Button13) ||
            Input.GetKey(KeyCode.Joystick1Button14) ||
            Input.GetKey(KeyCode.Joystick1Button15) ||
            Input.GetKey(KeyCode.Joystick1Button16) ||
            Input.GetKey(KeyCode.Joystick1Button17) ||
            Input.GetKey(KeyCode.Joystick1Button18) ||
            Input.GetKey(KeyCode.Joystick1Button19))
        {
            return true;
        }

        if (Input.GetAxis("HorizontalRightJoystick") != 0.0f ||
            Input.GetAxis("VerticalRightJoystick") != 0.0f)
        {
            return true;
        }

        return false;
    }
}
