using UnityEngine;

/// <summary>
/// On a data cube. When Baro comes within reach he turns to it with the collector, and after
/// collectTime the cube is collected: hidden, without collider or body. UndoSystem_Cubes brings it
/// back.
/// </summary>
public class CollectCubes : MonoBehaviour
{
    [HideInInspector]
    public bool collected;
    public float reach = 1.5f;
    public float collectTime = 1f;

    void Update()
    {
        Baro baro = GameManager.instance.baro;
        if (!collected && baro && !IsInvoking("Collect")
            && Vector3.Distance(baro.transform.position, transform.position) <= reach)
        {
            baro.blueCubeNear = transform;
            baro.collecting = true;
            Invoke("Collect", collectTime);
        }
    }

    void Collect()
    {
        collected = true;
        if (GameManager.instance.baro)
        {
            GameManager.instance.baro.collecting = false;
        }
        GetComponent<MeshRenderer>().enabled = false;
        GetComponent<BoxCollider>().enabled = false;
        transform.GetChild(0).gameObject.SetActive(false);
        transform.GetChild(3).gameObject.SetActive(false);
        Destroy(GetComponent<Rigidbody>());
        enabled = false;
    }
}
