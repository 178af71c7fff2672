/*
 * Single UndoManager that holds the script whose action can be undone. A GameManager save clears
 * it. UndoAction works only while the beacon is active: it raises the static Undoing event for its
 * subscribers and then clears the script.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UndoManager : MonoBehaviour
{
    public delegate void Undo();
    public static event Undo Undoing;

    public static UndoManager instance = null;

    [HideInInspector]
    public MonoBehaviour scriptToUndo;

    /// <summary>
    /// The handler is subscribed only while the component is enabled, so a disabled manager does
    /// not react to saves.
    /// </summary>
    private void OnEnable()
    {
        GameManager.Saving += SaveUndo;
    }

    private void OnDisable()
    {
        GameManager.Saving -= SaveUndo;
    }

    public virtual void SaveUndo()
    {
        scriptToUndo = null;
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(this);
        }
    }

    public void UndoAction()
    {
        if (GameManager.instance.isBeaconActive)
        {
            Undoing();
            scriptToUndo = null;
        }
    }
}
