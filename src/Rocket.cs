/*
 * Fires a placed rocket for a fixed burst during play. Spawn fixes the placed prefab's child joint
 * to the clicked body and registers it in GameManager.rockets. Update counts time until delay has
 * passed, then counts burn time until burstDuration, setting canFire and later clearing hasPower.
 * FixedUpdate pushes the rocket while both allow, then calls Done, which strips its collider,
 * joint and Rigidbody. Delete hides the rocket for the undo system and refunds it only outside
 * play.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Rocket : ToolBase
{
    private MeshRenderer meshRenderer;

    [HideInInspector]
    public Rigidbody rb;

    private Animator animator;

    [HideInInspector]
    public float time;
    [HideInInspector]
    public float time_r;

    [HideInInspector]
    public bool canFire;
    [HideInInspector]
    public bool hasPower = true;

    public float delay;
    public float force = 25f;
    public float burstDuration = 5f;

    public GameObject smoke;
    public GameObject rotRing;

    public override void Spawn(GameObject prefab, GameObject hit, Vector3 mousePos, Quaternion mouseRot)
    {
        base.Spawn(prefab, hit, mousePos, mouseRot);
        placedPrefab.GetComponentInChildren<FixedJoint>().connectedBody = hit.GetComponent<Rigidbody>();
        GameManager.instance.rockets.Add(placedPrefab);
    }

    public override void Start()
    {
        base.Start();
        rb = gameObject.GetComponent<Rigidbody>();
        meshRenderer = gameObject.GetComponent<MeshRenderer>();
        animator = rotRing.GetComponent<Animator>();
    }

    void Update()
    {
        if (play)
        {
            // With delay 1 and burstDuration 5 the rocket fires from about 1 s to 6 s into play; a
            // delay of exactly 0 fires from the first frame.
            if (delay == 0)
            {
                canFire = true;
                smoke.SetActive(true);

                // time_r only grows while firing, so burstDuration measures burn time, not time
                // since play began.
                time_r += Time.deltaTime;

                if (time_r >= burstDuration)
                {
                    hasPower = false;
                    smoke.SetActive(false);
                }
            }
            else
            {
                time += Time.deltaTime;

                if (time >= delay)
                {
                    canFire = true;
                    smoke.SetActive(true);

                    time_r += Time.deltaTime;

                    if (time_r >= burstDuration)
                    {
                        hasPower = false;
                        smoke.SetActive(false);
                    }
                }
            }
        }
    }

    private void FixedUpdate()
    {
        // DoneRotating runs every thrust step, clearing the clicked state and hiding the rotation
        // ring.
        if (play && hasPower && canFire)
        {
            DoneRotating();
            // Assigning replaces any earlier constraints with a rotation freeze, so thrust along
            // local up keeps its direction.
            rb.constraints = RigidbodyConstraints.FreezeRotation;
            rb.AddRelativeForce(Vector3.up * force, ForceMode.Force);
        }
        else if (play && !hasPower && !done)
        {
            Done();
        }
    }

    public override void Done()
    {
        base.Done();
        gameObject.GetComponent<MeshRenderer>().enabled = false;
        gameObject.GetComponent<BoxCollider>().enabled = false;
        Destroy(GetComponent<FixedJoint>());
        Destroy(GetComponent<Rigidbody>());
    }

    public override void OnMouseDown()
    {
        base.OnMouseDown();

        // The rotation ring is shown only if the base click handling left a tool clicked;
        // otherwise it is hidden and the click cleared.
        if (GameManager.instance.clicked)
        {
            rotRing.SetActive(true);
        }
        else
        {
            DoneRotating();
        }
    }

    public void DoneRotating()
    {
        GameManager.instance.clicked = false;
        rotRing.SetActive(false);
    }

    public override void Delete()
    {
        GameManager.instance.rockets.Remove(gameObject);

        //Gives back the power to the player (only in the planning phase)
        if (!play)
        {
            PointSystem.instance.ChangeToolAmount(tooltype, 1);
        }

        DeselectTool();

        // Play delete sound
        AudioManager.instance.PlaySound(deleteSound);

        // base.Delete is not called; this method does its own refund, deselect and sound before
        // hiding.
        KillTool();
    }

    public void KillTool()
    {
        GetComponent<MeshRenderer>().enabled = false;
        GetComponent<BoxCollider>().enabled = false;
        GetComponent<Rigidbody>().isKinematic = true;

        // Hidden and frozen rather than destroyed, so RestoreTool can re-enable and re-register
        // it.
        GetComponent<UndoSystem_Rocket>().StoreDeletedObject();
    }

    public void RestoreTool()
    {
        GetComponent<MeshRenderer>().enabled = true;
        GetComponent<BoxCollider>().enabled = true;
        GetComponent<Rigidbody>().isKinematic = false;

        GameManager.instance.rockets.Add(gameObject);
        if (!done)
        {
            base.Start();
        }
    }

    public override void DeselectTool()
    {
        base.DeselectTool();
        DoneRotating();
    }

    public override void SetUISetting(ToolsSetting ts)
    {
        base.SetUISetting(ts);
        // Pushes current values into the sliders; UpdateUISetting reads them back from ts.force
        // and ts.delay. Values show one decimal, so 25 reads 25.0.
        ts.powerSlider.interactable = true;
        ts.delaySlider.interactable = true;
        ts.powertext.text = "Power: " + force.ToString("0.0");
        ts.delayText.text = "Delay: " + delay.ToString("0.0");
        ts.powerSlider.value = force;
        ts.delaySlider.value = delay;
    }

    public override void UpdateUISetting(ToolsSetting ts)
    {
        base.UpdateUISetting(ts);
        force = ts.force;
        delay = ts.delay;
        ts.powertext.text = "Power: " + force.ToString("0.0");
        ts.delayText.text = "Delay: " + delay.ToString("0.0");
    }
}
