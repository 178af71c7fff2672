/*
 * Adds the bomb's done flag to the base snapshot. Undo takes one of three paths. If UndoManager's
 * scriptToUndo is this, it re-enables BombBase and calls RestoreTool. Otherwise an enabled bomb
 * gets its base state and done and play back, and shows its mesh and collider again if it had not
 * exploded. A disabled bomb is destroyed.
 */
using UnityEngine;

public class UndoSystem_Bombs : UndoSystem
{
    bool exploded;

    public override void SaveUndo()
    {
        base.SaveUndo();
        exploded = GetComponent<BombBase>().done;
    }

    public override void Undo()
    {
        if (UndoManager.instance.scriptToUndo != this)
        {
            if (GetComponent<BombBase>().enabled)
            {
                base.Undo();
                GetComponent<BombBase>().done = exploded;
                GetComponent<BombBase>().play = exploded;

                if (!exploded)
                {
                    gameObject.GetComponent<MeshRenderer>().enabled = true;
                    gameObject.GetComponent<BoxCollider>().enabled = true;
                }
            }
            else
            {
                Destroy(gameObject);
            }

        }
        else
        {
            GetComponent<BombBase>().enabled = true;
            GetComponent<BombBase>().RestoreTool();
        }

    }

    public void StoreDeletedObject()
    {
        UndoManager.instance.scriptToUndo = this;
        GetComponent<BombBase>().enabled = false;
    }

}
