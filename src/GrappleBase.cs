/*
 * Places a two-part grapple and reels it in during play. The shared GameManager.firstPlacement
 * flag splits Spawn into two calls. The first call spawns the base prefab, fixes it to the clicked
 * body and registers it. The second call, on that placed instance, checks line of sight from
 * baseSocket, attaches grappleHook to the second body, shows the rope, saves and builds a
 * SpringJoint between base and hook. Holding G shrinks the spring's minDistance in FixedUpdate.
 * KillTool hides both parts for the undo system, and RestoreTool reverses it and rebuilds the
 * spring.
 */
using System.Collections.Generic;
using UnityEngine;

public class GrappleBase : ToolBase
{
    public GameObject grappleHook;
    public GameObject rope;

    private bool grappling;
    [HideInInspector]
    public bool placed;
    /// <summary>
    /// True while the hook is under 1 unit from the base, e.g. at 0.8, and reeling stops then.
    /// </summary>
    private bool isTooClose;

    [SerializeField]
    private Transform baseSocket;
    [SerializeField]
    private LayerMask mask;

    public float grapplingForce = 2000f;
    public float grapplingSpeed = 2f;

    private SpringJoint spring;
    /// <summary>
    /// Hook's Rigidbody, cached by SetJoint so FixedUpdate can wake it before shortening the
    /// spring.
    /// </summary>
    private Rigidbody connectedRB;
    private float distance;

    private Animator animator;

    private AudioSource audioSource;
    public override void Spawn(GameObject prefab, GameObject hit, Vector3 mousePos, Quaternion mouseRot)
    {
        if (GameManager.instance.firstPlacement)
        {
            base.Spawn(prefab, hit, mousePos, mouseRot);
            placedPrefab.GetComponent<FixedJoint>().connectedBody = hit.GetComponent<Rigidbody>();

            GameManager.instance.firstPlacement = false;
            GameManager.instance.currentClickedObj = placedPrefab;
            GameManager.instance.grapples.Add(placedPrefab);
            ClickOnToolFirst();//Set the clicked object

        }
        else
        {
            RaycastHit hitRay;
            // The ray stops 0.1 short of the click point so the clicked surface itself does not
            // count as a blocker; a socket 3 units away casts 2.9. Triggers are ignored, and a hit
            // on this grapple's own object is allowed.
            if (Physics.Raycast(baseSocket.position, mousePos - baseSocket.position, out hitRay, Vector3.Distance(baseSocket.position, mousePos) - 0.1f, mask, QueryTriggerInteraction.Ignore))
            {
                if (hitRay.collider.gameObject != gameObject)
                {
                    FeedbackManager.instance.SpawnWarning("Something in the way!");
                    return;
                }
            }

            //Second part of the set-up for the grapple
            grappleHook.transform.position = mousePos;
            grappleHook.transform.rotation = mouseRot;
            grappleHook.SetActive(true);
            grappleHook.GetComponent<FixedJoint>().connectedBody = hit.GetComponent<Rigidbody>();

            rope.SetActive(true);

            GameManager.instance.firstPlacement = true;
            placed = true;
            GameManager.instance.Save();
            DeselectTool();
            // SetJoint runs last, after the hook has been moved to the click point, so the spring
            // measures the final separation.
            SetJoint();
        }
    }

    public override void Start()
    {
        base.Start();
        animator = GetComponent<Animator>();
        audioSource = GetComponent<AudioSource>();
        // The root and its first three children go on layer 9; every layer change in this class
        // needs at least three children.
        gameObject.layer = 9;
        gameObject.transform.GetChild(0).gameObject.layer = 9;
        gameObject.transform.GetChild(1).gameObject.layer = 9;
        gameObject.transform.GetChild(2).gameObject.layer = 9;
    }

    private void SetJoint()
    {
        if (spring)
        {
            //Incase any spring joints are there, remove them
            Destroy(spring);
        }
        // Anchors are set by hand rather than auto-configured, so the spring acts between a point
        // 0.35 along the base's local z and 0.14 along the hook's.
        spring = gameObject.AddComponent<SpringJoint>();
        spring.connectedBody = grappleHook.GetComponent<Rigidbody>();
        spring.autoConfigureConnectedAnchor = false;
        spring.anchor = new Vector3(0, 0, 0.35f);
        spring.connectedAnchor = new Vector3(0, 0, 0.14f);
        spring.spring = grapplingForce;
        spring.damper = 10;
        spring.enableCollision = true;

        // minDistance starts at the transform-to-transform separation at set-up time; FixedUpdate
        // then lowers it while reeling.
        distance = Vector3.Distance(transform.position, grappleHook.transform.position);
        spring.minDistance = distance;

        connectedRB = spring.connectedBody;
    }

    public override void DeselectTool()
    {
        base.DeselectTool();
        gameObject.transform.GetChild(0).gameObject.layer = 0;
        gameObject.transform.GetChild(1).gameObject.layer = 0;
        gameObject.transform.GetChild(2).gameObject.layer = 0;
    }

    /// <summary>
    /// Runs on the spawner after the first step and acts on placedPrefab, the new instance, marking
    /// it clicked and opening its settings panel.
    /// </summary>
    void ClickOnToolFirst()
    {
        print("Placing grapple");
        GameManager.instance.clicked = true;
        GameManager.instance.placing = false;
        GameManager.instance.currentClickedObj = placedPrefab;
        GameManager.instance.OpenToolsSetting();
        GameManager.instance.currentClickedObj.transform.GetChild(0).gameObject.layer = 9;
        GameManager.instance.currentClickedObj.transform.GetChild(1).gameObject.layer = 9;
        GameManager.instance.currentClickedObj.transform.GetChild(2).gameObject.layer = 9;
    }

    public override void ClickOnTool()
    {
        base.ClickOnTool();
        gameObject.transform.GetChild(0).gameObject.layer = 9;
        gameObject.transform.GetChild(1).gameObject.layer = 9;
        gameObject.transform.GetChild(2).gameObject.layer = 9;
    }

    public override void OnMouseOver()
    {
        base.OnMouseOver();
        gameObject.transform.GetChild(0).gameObject.layer = 9;
        gameObject.transform.GetChild(1).gameObject.layer = 9;
        gameObject.transform.GetChild(2).gameObject.layer = 9;
    }

    public override void OnMouseExit()
    {
        // While a tool is clicked the highlight is kept; otherwise the root and children drop to
        // layer 0 and placing mode resumes.
        if (!GameManager.instance.clicked)
        {
            gameObject.layer = 0;
            gameObject.transform.GetChild(0).gameObject.layer = 0;
            gameObject.transform.GetChild(1).gameObject.layer = 0;
            gameObject.transform.GetChild(2).gameObject.layer = 0;
            GameManager.instance.placing = true;
            base.OnMouseExit();
        }
    }

    public override void SetUISetting(ToolsSetting ts)
    {
        base.SetUISetting(ts);
        ts.powertext.text = "Power: " + grapplingForce;
    }

    public override void Delete()
    {
        base.Delete();
        GameManager.instance.grapples.Remove(gameObject);
        KillTool();
    }


    /// <summary>
    /// Unlike Delete, this skips base.Delete and only unregisters and hides the grapple.
    /// </summary>
    void DeleteFromBeingEmpty()
    {
        GameManager.instance.grapples.Remove(gameObject);
        KillTool();
    }


    public void KillTool()
    {
        // An unused grapple, with done still false, spawns the Canvas_Spending resource with
        // itemAmount 1 at its position.
        if (!done)
        {
            GameObject canvas = Instantiate(Resources.Load("Canvas_Spending") as GameObject, transform.position, Quaternion.identity);
            canvas.GetComponent<SpendingUI>().itemAmount = 1;
        }

        // Both fixed joints are removed so neither end stays attached; this also ends the
        // empty-hook check in Update, which needs both joints present.
        if (GetComponent<FixedJoint>())
        {
            Destroy(GetComponent<FixedJoint>());
        }
        if (grappleHook.GetComponent<FixedJoint>())
        {
            Destroy(grappleHook.GetComponent<FixedJoint>());
        }

        GetComponent<Rigidbody>().isKinematic = true;
        GetComponent<BoxCollider>().enabled = false;
        transform.GetChild(0).GetComponent<SkinnedMeshRenderer>().enabled = false;
        grappleHook.GetComponent<MeshRenderer>().enabled = false;
        grappleHook.GetComponent<Rigidbody>().isKinematic = true;
        rope.GetComponent<LineRenderer>().enabled = false;
        grappleHook.SetActive(false);

        // The object is hidden and frozen rather than destroyed, so RestoreTool can bring it back.
        GetComponent<UndoSystem_Grapple>().StoreDeletedObject();
    }

    public void RestoreTool()
    {
        GetComponent<Rigidbody>().isKinematic = false;
        GetComponent<BoxCollider>().enabled = true;
        transform.GetChild(0).GetComponent<SkinnedMeshRenderer>().enabled = true;
        grappleHook.GetComponent<MeshRenderer>().enabled = true;
        grappleHook.GetComponent<Rigidbody>().isKinematic = false;
        rope.GetComponent<LineRenderer>().enabled = true;
        grappleHook.SetActive(true);

        // Fixed joints are not recreated here; SetJoint rebuilds only the spring between base and
        // hook.
        GameManager.instance.grapples.Add(gameObject);
        if (!done)
        {
            base.Start();
        }

        SetJoint();
    }

    private void Update()
    {
        if (Input.GetKey(KeyCode.G))
        {
            grappling = true;
            if (!audioSource.isPlaying)
            {
                audioSource.Play();
            }
        }
        else
        {
            grappling = false;
            if (audioSource.isPlaying)
            {
                audioSource.Stop();
            }
        }

        if ((Input.GetKeyDown(KeyCode.G)) && jammed)
        {
            FeedbackManager.instance.SpawnWarning("This tool is jammed");
        }

        if (Input.GetKeyUp(KeyCode.G))
        {
            Done();
        }

        distance = Vector3.Distance(transform.position, grappleHook.transform.position);

        if (Vector3.Distance(grappleHook.transform.position, transform.position) < 1f)
        {
            isTooClose = true;
        }
        else
        {
            isTooClose = false;
        }

        if (placed)
        {
            if (grappleHook.GetComponent<FixedJoint>() && GetComponent<FixedJoint>())
            {
                // If either joint has lost its connected body, DeleteFromBeingEmpty is scheduled
                // 0.5 s later. IsInvoking() with no argument checks any pending Invoke on this
                // component, so only one is queued, and a body that reconnects within the delay
                // cancels it.
                if (!grappleHook.GetComponent<FixedJoint>().connectedBody || !GetComponent<FixedJoint>().connectedBody)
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

    }

    private void FixedUpdate()
    {
        if (grappling)
        {
            if (!jammed)
            {
                // There is no spring to reel until the hook is placed.
                if (!isTooClose && placed)
                {
                    Debug.Log(connectedRB.IsSleeping());
                    animator.SetBool("grappling", true);
                    // The hook body is woken so a sleeping Rigidbody reacts to the shorter spring.
                    // Inside FixedUpdate Time.deltaTime is the fixed step: with grapplingSpeed 2
                    // and a 0.02 step, minDistance drops 0.04 per step, 2 units per second.
                    connectedRB.WakeUp();
                    spring.minDistance -= Time.deltaTime * grapplingSpeed;
                }
            }
        }
        else
        {
            // The animation flag is cleared only when G is released; a jammed or too-close grapple
            // leaves it as it was.
            animator.SetBool("grappling", false);

        }
    }
}
