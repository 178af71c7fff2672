using UnityEngine;

/// <summary>
/// Placed like the other tools. Deleting hides it and keeps it for undo.
/// </summary>
public class ObjectScaler : ToolBase
{
    public override void Delete()
    {
        base.Delete();
        KillTool();
    }

    public void KillTool()
    {
        GameObject spendingCanvas = Instantiate(Resources.Load("Canvas_Spending") as GameObject, transform.position, Quaternion.identity);
        spendingCanvas.GetComponent<SpendingUI>().itemAmount = 1;
        GetComponent<Collider>().enabled = false;
        GetComponent<MeshRenderer>().enabled = false;
        GetComponent<UndoSystem_ObjectScaler>().StoreDeletedObject();
    }

    /// <summary>
    /// base.Start charges the tool again.
    /// </summary>
    public void RestoreTool()
    {
        GetComponent<Collider>().enabled = true;
        GetComponent<MeshRenderer>().enabled = true;
        base.Start();
    }
}
