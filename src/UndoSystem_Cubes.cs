/*
 * Records mesh visibility in the base isEnabled field, along with the light, collected flag and
 * tag. Undo restores them all. A cube that is collected now but was not when saved gets rebuilt:
 * mesh, collider and children 0 and 3 come back on, a Rigidbody is added and CollectCubes is
 * re-enabled. Any Rigidbody's velocity is then zeroed.
 */
using UnityEngine;

public class UndoSystem_Cubes : UndoSystem
{
    bool _collected;
    bool lightOn;
    /// <summary>
    /// Stays "Good" until the first SaveUndo copies the real tag.
    /// </summary>
    string objTag = "Good";

    public override void SaveUndo()
    {
        base.SaveUndo();
        isEnabled = GetComponent<MeshRenderer>().enabled;
        if (GetComponent<Light>()) { lightOn = GetComponent<Light>().enabled; }
        if (GetComponent<CollectCubes>()) { _collected = GetComponent<CollectCubes>().collected; }
        objTag = gameObject.tag;

    }

    public override void Undo()
    {
        base.Undo();
        GetComponent<MeshRenderer>().enabled = isEnabled;
        if (GetComponent<Light>()) { GetComponent<Light>().enabled = lightOn; }
        gameObject.tag = objTag;

        if (GetComponent<CollectCubes>() && GetComponent<CollectCubes>().collected)
        {
            if (!_collected)
            {
                GetComponent<CollectCubes>().collected = false;
                gameObject.GetComponent<MeshRenderer>().enabled = true;
                gameObject.GetComponent<BoxCollider>().enabled = true;
                transform.GetChild(0).gameObject.SetActive(true);
                // The object needs at least four children, since index 3 is used.
                transform.GetChild(3).gameObject.SetActive(true);
                gameObject.AddComponent<Rigidbody>();
                GetComponent<CollectCubes>().enabled = true;
            }
        }

        // Zeroing the velocity stops the restored cube from keeping the speed it had before the
        // undo.
        if (GetComponent<Rigidbody>())
        {
            GetComponent<Rigidbody>().velocity = Vector3.zero;
        }
    }


}
