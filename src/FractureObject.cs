using UnityEngine;

/// <summary>
/// A structure that a blast breaks: its whole body gives way to its pieces (child 0, tagged
/// "Fracture"). UndoSystem_Quai makes it whole again.
/// </summary>
public class FractureObject : MonoBehaviour
{
    [HideInInspector]
    public bool fractured;

    void Fracture()
    {
        if (fractured)
        {
            return;
        }
        fractured = true;
        GetComponent<MeshRenderer>().enabled = false;
        GetComponent<Collider>().enabled = false;
        foreach (Joint joint in GetComponents<Joint>())
        {
            Destroy(joint);
        }
        Destroy(GetComponent<Rigidbody>());
        transform.GetChild(0).gameObject.SetActive(true);
    }
}
