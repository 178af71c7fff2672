/*
 * Tracks placed planks in GameManager.planks and shows their break threshold. Delete hides the
 * plank, freezes it, stores it for undo and destroys every joint on it. RestoreTool re-enables and
 * re-registers it, then reruns Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlankBase : ToolBase
{
    public float breakForce = 300;

    public override void Spawn(GameObject prefab, GameObject hit, Vector3 mousePos, Quaternion mouseRot)
    {
        base.Spawn(prefab, hit, mousePos, mouseRot);
        GameManager.instance.planks.Add(placedPrefab);
    }

    public override void SetUISetting(ToolsSetting ts)
    {
        base.SetUISetting(ts);
        // Shown with one decimal, so 300 reads 300.0.
        ts.breakForceText.text = "Break threshold: " + breakForce.ToString("0.0");
    }

    public override void Delete()
    {
        GameManager.instance.planks.Remove(gameObject);
        base.Delete();
        KillTool();
    }



    public void KillTool()
    {
        GetComponent<MeshRenderer>().enabled = false;
        GetComponent<BoxCollider>().enabled = false;
        GetComponent<Rigidbody>().isKinematic = true;
        GetComponent<UndoSystem_Planks>().StoreDeletedObject();
        foreach (Joint s in GetComponents<Joint>())
        {
            Destroy(s);
        } 
    }

    public void RestoreTool()
    {
        GetComponent<MeshRenderer>().enabled = true;
        GetComponent<BoxCollider>().enabled = true;
        GetComponent<Rigidbody>().isKinematic = false;

        GameManager.instance.planks.Add(gameObject);
        Start();
    }
}
