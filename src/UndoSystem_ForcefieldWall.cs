/*
 * Undo re-enables the wall and calls RestoreTool when it is UndoManager's scriptToUndo. Otherwise
 * an enabled wall gets the base undo and a disabled one is destroyed. StoreDeletedObject marks
 * this wall and disables it.
 */
using UnityEngine;

public class UndoSystem_ForcefieldWall : UndoSystem {

    public override void Undo()
    {
        if (UndoManager.instance.scriptToUndo != this)
        {
            if (GetComponent<ForcefieldWall>().enabled)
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
            GetComponent<ForcefieldWall>().enabled = true;
            GetComponent<ForcefieldWall>().RestoreTool();
        }

    }

    public void StoreDeletedObject()
    {
        UndoManager.instance.scriptToUndo = this;
        GetComponent<ForcefieldWall>().enabled = false;
    }
}
