/*
 * Keeps a two-point line stretched between hab and hook, moving both ends every frame so it
 * follows them.
 */
using UnityEngine;

public class DrawingLineHAB : MonoBehaviour
{
    private LineRenderer lr;
    public Transform hab;
    public Transform hook;

    void Awake()
    {
        lr = GetComponent<LineRenderer>();
        lr.positionCount = 2;
    }

    void Update()
    {
        lr.SetPosition(0, hab.position);
        lr.SetPosition(1, hook.position);
    }
}
