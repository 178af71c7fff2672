/*
 * A placeable wall tool whose visible, solid part is child 0. Spawn parents the placed copy to the
 * hit surface and adds it to GameManager's wall list. Each frame that child's renderer and
 * collider follow the jammed flag, hovering changes the child's layer, and Delete, KillTool and
 * RestoreTool hide the wall and bring it back for the undo system.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class ForcefieldWall : ToolBase
{
    private BoxCollider colliderWall;
    private MeshRenderer rendererWall;

    public override void Spawn(GameObject prefab, GameObject hit, Vector3 mousePos, Quaternion mouseRot)
    {
        base.Spawn(prefab, hit, mousePos, mouseRot);
        placedPrefab.transform.localScale = Vector3.one;
        placedPrefab.transform.parent = hit.transform;
        GameManager.instance.forcefieldWalls.Add(placedPrefab);
    }

    public override void Start()
    {
        base.Start();
        rendererWall = transform.GetChild(0).GetComponent<MeshRenderer>();
        colliderWall = transform.GetChild(0).GetComponent<BoxCollider>();
    }

    public override void OnMouseOver()
    {
        base.OnMouseOver();
        transform.GetChild(0).gameObject.layer = 9;
    }

    public override void OnMouseExit()
    {
        if (!GameManager.instance.clicked)
        {
            base.OnMouseExit();
            transform.GetChild(0).gameObject.layer = 0;
        }
    }

    private void Update()
    {
        // Checked every frame, so the wall comes back by itself as soon as it is no longer jammed.
        if(jammed)
        {
            rendererWall.enabled = false;
            colliderWall.enabled = false;
        }
        else
        {
            rendererWall.enabled = true;
            colliderWall.enabled = true;
        }
    }

    public override void Delete()
    {
        GameManager.instance.forcefieldWalls.Remove(gameObject);
        base.Delete();
        KillTool();
    }

    /// <summary>
    /// Hides the wall rather than destroying it, so RestoreTool can switch the same parts back on.
    /// </summary>
    public void KillTool()
    {
        GameObject spendUI = Instantiate(Resources.Load("Canvas_Spending") as GameObject, transform.position, Quaternion.identity);
        spendUI.GetComponent<SpendingUI>().itemAmount = 1;

        GetComponent<BoxCollider>().enabled = false;
        GetComponent<MeshRenderer>().enabled = false;
        GetComponent<UndoSystem_ForcefieldWall>().StoreDeletedObject();
        transform.GetChild(0).gameObject.SetActive(false);
    }

    public void RestoreTool()
    {
        GetComponent<BoxCollider>().enabled = true;
        GetComponent<MeshRenderer>().enabled = true;
        transform.GetChild(0).gameObject.SetActive(true);
        GameManager.instance.forcefieldWalls.Add(gameObject);
        base.Start();
    }
}
