/*
 * Counts Bad-tagged objects inside its trigger and retags them as consumed, and each frame tells
 * the PointSystem on its parent whether any are present.
 */
using UnityEngine;

public class RemovePointsZone : MonoBehaviour
{
    void Awake()
    {
        gameObject.GetComponent<MeshRenderer>().enabled = false;
    }

    PointSystem ps;
    int redOnGround;
    void Start()
    {
        // The parent object must carry a PointSystem.
        ps = gameObject.transform.parent.GetComponent<PointSystem>();
    }

    void Update()
    {
        if(redOnGround > 0)
        {
            ps.RemovePoints(true);
        }
        else
        {
            ps.RemovePoints(false);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Bad")
        {
            redOnGround++;
            other.tag = "Bad Consumed";
        }
    }

    void OnTriggerExit(Collider other)
    {
        if(other.tag == "Bad Consumed")
        {
            redOnGround--;
            other.tag = "Bad";
        }
    }
}
