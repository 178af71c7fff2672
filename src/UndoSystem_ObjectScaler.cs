/*
 * Keeps no state of its own. SaveUndo defers to the base, and Undo either restores through the
 * base, destroys the object when its ObjectScaler is disabled or, for the script marked by
 * StoreDeletedObject, re-enables the scaler and calls RestoreTool.
 */
using UnityEngine;

public class UndoSystem_ObjectScaler : UndoSystem
{
    public override void SaveUndo()
    {
        base.SaveUndo();

    }

    public override void Undo()
    {
        if(UndoManager.instance.scriptToUndo != this)
        {
            if (GetComponent<ObjectScaler>().enabled)
            {
                base.Undo();
            }
            else
            {
                Destroy(gameObject);
            }
        }
        else
        {
            GetComponent<ObjectScaler>().enabled = true;
            GetComponent<ObjectScaler>().RestoreTool();
        }

    }

    public void StoreDeletedObject()
    {
        UndoManager.instance.scriptToUndo = this;
        GetComponent<ObjectScaler>().enabled = false;
    }
}
