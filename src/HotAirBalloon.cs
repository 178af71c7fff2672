/*
 * Lifts a placed balloon by driving its vertical velocity toward a target height. Spawn fixes
 * child 1's joint on the placed prefab to the clicked body and registers the prefab in
 * GameManager.hotAirBallons. Removal, undo storage, restore and TrashAll all go through this
 * object's parent. Holding H, or the ActivateTools button while this tool type is selected, raises
 * the target in FixedUpdate and warms the emission color. Update also deletes the balloon 0.5 s
 * after its hook loses its body.
 */
using System.Collections.Generic;
using UnityEngine;

public class HotAirBalloon : ToolBase
{
    private Rigidbody rb;
    private bool oneTime;
    public GameObject hook;
    [SerializeField]
    AudioClip oneShotHab;
    private bool goingUp;
    [HideInInspector]
    public float height;

    private AudioSource audioSource;

    Color color = Color.black;

    public override void Start()
    {
        base.Start();
        rb = gameObject.GetComponent<Rigidbody>();
        // The target starts at the placed height, so the balloon holds its position until lifted.
        height = transform.position.y;
        audioSource = GetComponent<AudioSource>();
    }

    public override void Spawn(GameObject prefab, GameObject hit, Vector3 mousePos, Quaternion mouseRot)
    {
        base.Spawn(prefab, hit, mousePos, mouseRot);
        placedPrefab.transform.GetChild(1).GetComponent<FixedJoint>().connectedBody = hit.GetComponent<Rigidbody>();
        GameManager.instance.hotAirBallons.Add(placedPrefab);
    }

    void DeleteFromBeingEmpty()
    {
        GameManager.instance.hotAirBallons.Remove(transform.parent.gameObject);
        KillTool();
    }
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.H) || (Input.GetButton("ActivateTools") && GameManager.instance.selectedTool.type == tooltype.type))
        {
            goingUp = true;
            if (!audioSource.isPlaying)
            {
                // The one-shot clip plays alongside the looping source each time the loop
                // restarts.
                audioSource.PlayOneShot(oneShotHab);
                audioSource.Play();
            }
        }
        else
        {
            goingUp = false;
            audioSource.Stop();
        }

        if (hook.GetComponent<FixedJoint>())
        {
            // Same empty-hook rule as the grapple: a missing connected body schedules
            // DeleteFromBeingEmpty after 0.5 s, and reconnecting within that time cancels it.
            if (!hook.GetComponent<FixedJoint>().connectedBody)
            {
                if (!IsInvoking())
                {
                    Invoke("DeleteFromBeingEmpty", 0.5f);
                    print("I kill the tool because it was empty hooked");
                }
            }
            else
            {
                if (IsInvoking())
                {
                    CancelInvoke("DeleteFromBeingEmpty");
                }
            }
        }
    }

    private void FixedUpdate()
    {
        if (goingUp)
        {

            GoUp();
        }
        else
        {
            Idle();
        }
        // The body stands at height: it rises with it while H is held and holds it after.
        rb.velocity = new Vector3(rb.velocity.x, (height - transform.position.y) / Time.deltaTime, rb.velocity.z);
    }

    private void GoUp()
    {
        // The target rises one unit per second of held input, and Done is called every step while
        // rising.
        height += Time.deltaTime;
        Done();
        // A lerp factor of Time.deltaTime * 2 moves the color a small fraction toward its target
        // each step, so the glow fades in and out gradually.
        color = Color.Lerp(color, new Color(6, 2.15f, 0), Time.deltaTime * 2);
        GetComponentInChildren<MeshRenderer>().material.SetColor("_EmissionColor", color);
    }

    private void Idle()
    {
        color = Color.Lerp(color, Color.black, Time.deltaTime * 2);
        GetComponentInChildren<MeshRenderer>().material.SetColor("_EmissionColor", color);
    }

    public override void Done()
    {
        base.Done();
    }

    public override void Delete()
    {
        GameManager.instance.hotAirBallons.Remove(transform.parent.gameObject);
        base.Delete();
        KillTool();
    }

    public void KillTool()
    {
        // An unused balloon spawns the Canvas_Spending resource with itemAmount 1.
        if (!done)
        {
            GameObject canvas = Instantiate(Resources.Load("Canvas_Spending") as GameObject, transform.position, Quaternion.identity);
            canvas.GetComponent<SpendingUI>().itemAmount = 1;
        }

        GetComponent<MeshRenderer>().enabled = false;
        GetComponent<SphereCollider>().enabled = false;
        rb.isKinematic = true;
        hook.GetComponent<Rigidbody>().isKinematic = true;
        hook.GetComponent<MeshRenderer>().enabled = false;
        hook.SetActive(false);
        transform.GetChild(1).gameObject.SetActive(false);
        // After hiding and freezing the balloon and deactivating its hook and child 1, the
        // parent's undo component stores it so RestoreTool can revive it.
        transform.parent.GetComponent<UndoSystem_HAB>().StoreDeletedObject();
    }

    public void RestoreTool()
    {
        GetComponent<MeshRenderer>().enabled = true;
        GetComponent<SphereCollider>().enabled = true;
        rb.isKinematic = false;
        hook.SetActive(true);
        hook.GetComponent<Rigidbody>().isKinematic = false;
        hook.GetComponent<MeshRenderer>().enabled = true;
        transform.GetChild(1).gameObject.SetActive(true);

        GameManager.instance.hotAirBallons.Add(transform.parent.gameObject);
        if (!done)
        {
            base.Start();
        }
    }

    public override void TrashAll()
    {
        if (!done)
        {
            //Add extra power if you didn't use it
            PointSystem.instance.ChangeToolAmount(tooltype, 1);
        }

        DeselectTool();

        // Destroying the parent removes the whole placed prefab, not just this object.
        Destroy(transform.parent.gameObject);
    }
}
