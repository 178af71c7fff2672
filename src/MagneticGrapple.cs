/*
 * Places a base and a hook in two Spawn calls, like the spring grapple but with no line-of-sight
 * check, rope or joint between them, and pulls the two together with forces during play.
 * GameManager.firstPlacement selects the step: the first spawns and registers the base, fixed to
 * the clicked body; the second moves the hook onto the next clicked body. Update decides whether
 * to pull, and FixedUpdate applies the force.
 */
using System.Collections.Generic;
using UnityEngine;

public class MagneticGrapple : ToolBase
{
    public GameObject grappleHook;

    private bool grappling;
    /// <summary>
    /// Scales the pulling force in FixedUpdate and is shown as power in the settings panel.
    /// </summary>
    public float grapplingSpeed = 4000f;
    float distance;

    public override void Spawn(GameObject prefab, GameObject hit, Vector3 mousePos, Quaternion mouseRot)
    {
        if (GameManager.instance.firstPlacement)
        {
            //First part of the setup of a grapple of placing the base
            base.Spawn(prefab, hit, mousePos, mouseRot);
            placedPrefab.GetComponent<FixedJoint>().connectedBody = hit.GetComponent<Rigidbody>();

            GameManager.instance.firstPlacement = false;
            GameManager.instance.currentClickedObj = placedPrefab;
            GameManager.instance.grapples.Add(placedPrefab);
            ClickOnToolFirst();//Set the clicked object
        }
        else
        {
            grappleHook.transform.position = mousePos;
            grappleHook.transform.rotation = mouseRot;
            grappleHook.SetActive(true);
            grappleHook.GetComponent<FixedJoint>().connectedBody = hit.GetComponent<Rigidbody>();

            GameManager.instance.firstPlacement = true;
            DeselectTool();
        }
    }

    public override void Start()
    {
        base.Start();
        gameObject.layer = 9;
        gameObject.transform.GetChild(0).gameObject.layer = 9;
    }

    public override void DeselectTool()
    {
        base.DeselectTool();
        gameObject.transform.GetChild(0).gameObject.layer = 0;
    }

    void ClickOnToolFirst()
    {
        GameManager.instance.clicked = true;
        GameManager.instance.placing = false;
        GameManager.instance.currentClickedObj = placedPrefab;
        GameManager.instance.OpenToolsSetting();
        GameManager.instance.currentClickedObj.gameObject.layer = 9;
        GameManager.instance.currentClickedObj.transform.GetChild(0).gameObject.layer = 9;
    }

    public override void ClickOnTool()
    {
        base.ClickOnTool();
        gameObject.transform.GetChild(0).gameObject.layer = 9;
    }

    public override void OnMouseOver()
    {
        base.OnMouseOver();
        gameObject.transform.GetChild(0).gameObject.layer = 9;
    }

    public override void OnMouseExit()
    {
        // Unlike OnMouseOver, this does not call the base handler, and it changes layers only when
        // nothing is clicked.
        if (!GameManager.instance.clicked)
        {
            gameObject.layer = 0;
            gameObject.transform.GetChild(0).gameObject.layer = 0;
            GameManager.instance.placing = true;
        }
    }

    public override void SetUISetting(ToolsSetting ts)
    {
        base.SetUISetting(ts);
        ts.powertext.text = "Power: " + grapplingSpeed;
    }

    public override void Delete()
    {
        base.Delete();
        GameManager.instance.grapples.Remove(gameObject);
        // This tool is destroyed outright, with no undo storage.
        Destroy(gameObject);
    }

    private void Update()
    {
        distance = Vector3.Distance(grappleHook.transform.position, transform.position);

        if (play)
        {
            // Pulling runs only during play and while the parts are more than 0.5 apart; at 0.5 or
            // less it stops.
            if (distance > 0.5f)
            {
                grappling = true;
            }
            else
            {
                grappling = false;
            }
        }
    }

    private void FixedUpdate()
    {
        if (grappling)
        {
            // Equal and opposite forces pull hook and base together, growing as they close: with
            // grapplingSpeed 4000, distance 2 and a 0.02 smooth delta, each force is 4000 / 2 *
            // 0.02 = 40.
            grappleHook.GetComponent<Rigidbody>().AddForce((transform.position - grappleHook.transform.position).normalized * (grapplingSpeed / distance) * Time.smoothDeltaTime);
            GetComponent<Rigidbody>().AddForce((grappleHook.transform.position - transform.position).normalized * (grapplingSpeed / distance) * Time.smoothDeltaTime);
        }
    }

}
