using UnityEngine;

public class UndoSystem_Mine : UndoSystem
{
    private bool exploded;
    private string mineTag = "Mine";

    public override void SaveUndo()
    {
        base.SaveUndo();
        exploded = GetComponent<Mine>().exploded;
        mineTag = tag;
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
        // Explode retags the mine "Exploded"; its saved tag lets other mines' blasts find it again.
        tag = mineTag;
    }
}
