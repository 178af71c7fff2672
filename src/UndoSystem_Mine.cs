using UnityEngine;

public class UndoSystem_Mine : UndoSystem
{
    private bool exploded;

    public override void SaveUndo()
    {
        base.SaveUndo();
        exploded = GetComponent<Mine>().exploded;
    }

    public override void Undo()
    {
        base.Undo();
        // RestoreTool runs only when the mine exploded after the snapshot.
        if (GetComponent<Mine>().exploded && !exploded)
        {
            GetComponent<Mine>().RestoreTool();
            exploded = false;
        }
        GetComponent<Mine>().exploded = exploded;
    }
}
