using UnityEngine;

/// <summary>
/// Base of the undo scripts. While enabled it snapshots its object on GameManager.Saving and
/// rolls it back on UndoManager.Undoing: the transform and, when there is one, the Rigidbody's
/// velocities.
/// </summary>
public class UndoSystem : MonoBehaviour
{
    protected bool isEnabled;

    bool saved;
    Vector3 position;
    Quaternion rotation;
    Vector3 velocity;
    Vector3 angularVelocity;

    void OnEnable()
    {
        GameManager.Saving += SaveUndo;
        UndoManager.Undoing += Undo;
    }

    void OnDisable()
    {
        GameManager.Saving -= SaveUndo;
        UndoManager.Undoing -= Undo;
    }

    public virtual void SaveUndo()
    {
        saved = true;
        position = transform.position;
        rotation = transform.rotation;
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb)
        {
            velocity = rb.velocity;
            angularVelocity = rb.angularVelocity;
        }
    }

    /// <summary>
    /// Nothing is restored before the first snapshot.
    /// </summary>
    public virtual void Undo()
    {
        if (!saved)
        {
            return;
        }
        transform.position = position;
        transform.rotation = rotation;
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb)
        {
            rb.velocity = velocity;
            rb.angularVelocity = angularVelocity;
        }
    }
}
