/*
 * A placeable bomb tool. Spawn attaches the placed copy to the surface it was put on and adds it
 * to GameManager's bomb list, and the settings panel edits its power and delay. Update waits for
 * the trigger input, needs an active beacon, starts the simulation and, unless the bomb is jammed,
 * schedules Explode once and marks the bomb done. Explode fractures and pushes everything within
 * radius of explosionSocket, gives Baro's ragdoll and fractured pieces extra pushes, then spawns
 * the effect, plays a random sound and hides the bomb. Delete, KillTool and RestoreTool hide the
 * same object and bring it back for the undo system instead of destroying it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class BombBase : ToolBase
{
    /// <summary>
    /// Force handed to every AddExplosionForce call; the settings panel can set it anywhere up to
    /// the value on this type's prefab.
    /// </summary>
    public float explosionPower;
    /// <summary>
    /// Used both as the OverlapSphere size and as the falloff distance of the explosion force.
    /// </summary>
    public float radius;
    /// <summary>
    /// Seconds to wait after triggering; zero selects the fixed half-second Invoke in Update.
    /// </summary>
    public float delay = 0f;

    [SerializeField] private MeshRenderer visualRadius;

    [SerializeField] private AudioClip[] explosionSounds;
    private AudioSource audio;

    public Transform explosionSocket;
    public GameObject explosionPrefab;
    private float time = 0;

    public override void Spawn(GameObject prefab, GameObject hit, Vector3 mousePos, Quaternion mouseRot)
    {
        base.Spawn(prefab, hit, mousePos, mouseRot);
        
        // Assigning parent keeps the world transform, so resetting scale first leaves the bomb at
        // unit world scale even on a scaled surface, and from then on it moves with that surface.
        placedPrefab.transform.localScale = Vector3.one;
        placedPrefab.transform.parent = hit.transform;
        GameManager.instance.bombs.Add(placedPrefab);
    }

    public override void ClickOnTool()
    {
        base.ClickOnTool();
        visualRadius.enabled = true;
    }

    public override void DeselectTool()
    {
        base.DeselectTool();
        gameObject.layer = 8;
        visualRadius.enabled = false;
    }

    public override void OnMouseExit()
    {
        // While an object is clicked, leaving the hover is ignored, so the hover state and layer
        // stay as they are.
        if (!GameManager.instance.clicked)
        {
            base.OnMouseExit();
            gameObject.layer = 8;
        }
    }

    public override void SetUISetting(ToolsSetting ts)
    {
        base.SetUISetting(ts);

        ts.delaySlider.interactable = true;

        // The maximum is the power of this bomb type's prefab, so a lowered power can be raised
        // back up to it.
        ts.powerSlider.maxValue = tooltype.prefab.GetComponentInChildren<BombBase>().explosionPower;
        ts.powerSlider.value = explosionPower;
        ts.delaySlider.value = delay;
    }

    public override void UpdateUISetting(ToolsSetting ts)
    {
        // One decimal place is shown, so a slider value of 2.34 reads "Power: 2.3".
        ts.powertext.text = "Power: " + ts.powerSlider.value.ToString("0.0");
        ts.delayText.text = "Delay: " + ts.delaySlider.value.ToString("0.0") + " Seconds";
        explosionPower = ts.force;
        delay = ts.delay;
    }

    public override void Delete()
    {
        GameManager.instance.bombs.Remove(gameObject);
        base.Delete();
        KillTool();
    }

    /// <summary>
    /// Switches off the child, collider and renderer and hands the bomb to the undo component, so
    /// RestoreTool can switch the same parts back on.
    /// </summary>
    public void KillTool()
    {
        GameObject spendUI = Instantiate(Resources.Load("Canvas_Spending") as GameObject, transform.position, Quaternion.identity);
        spendUI.GetComponent<SpendingUI>().itemAmount = 1;

        transform.GetChild(0).gameObject.SetActive(false);
        GetComponent<BoxCollider>().enabled = false;
        GetComponent<MeshRenderer>().enabled = false;
        GetComponent<UndoSystem_Bombs>().StoreDeletedObject();
    }

    public void RestoreTool()
    {
        transform.GetChild(0).gameObject.SetActive(true);
        GetComponent<BoxCollider>().enabled = true;
        GetComponent<MeshRenderer>().enabled = true;
        GameManager.instance.bombs.Add(gameObject);
        // Reruns the base Start on the restored object after it rejoins the bomb list.
        base.Start();
    }

    void Explode()
    { 
        // Deselecting first hides the radius preview and resets the layer before the bomb is
        // hidden.
        DeselectTool();

        Vector3 explosionPos = explosionSocket.position;
        Collider[] colliders = Physics.OverlapSphere(explosionPos, radius);
        foreach (Collider hit in colliders)
        {
            // DontRequireReceiver lets colliders without a Fracture method pass without an error.
            hit.SendMessage("Fracture", SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = hit.GetComponent<Rigidbody>();
            
            // Colliders tagged Support can still fracture but are never pushed.
            if (rb != null && hit.tag != "Support")
            {
                rb.WakeUp();
                rb.AddExplosionForce(explosionPower, explosionPos, radius, 0f);
                // The hit on Baro himself runs ExplodeRagdoll, which pushes every Player collider
                // (his ragdoll's bones) in range once more.
                if(hit.tag == "Player" && hit.GetComponent<Baro>())
                {
                    hit.GetComponent<Baro>().SendMessage("HitByExplosion");
                    ExplodeRagdoll();
                }
                // Runs once for each FractureObject hit; because ExplodeFracture untags each piece
                // it pushes, no piece is pushed twice.
                if (hit.GetComponent<FractureObject>())
                {
                    ExplodeFracture();
                }
            }   
        }
        Instantiate(explosionPrefab, explosionPos, Quaternion.Euler(-90, 0, 0));

        PlayExplosionSound();
        Done();
    }

    void ExplodeFracture()
    {
        // Centred on the bomb's transform rather than explosionSocket, and only bodies tagged
        // Fracture are pushed.
        Vector3 explosionPos = transform.position;
        Collider[] colliders = Physics.OverlapSphere(explosionPos, radius);
        foreach (Collider hit in colliders)
        {
            Rigidbody rb = hit.GetComponent<Rigidbody>();

            if (rb != null && hit.tag == "Fracture")
            {
                rb.AddExplosionForce(explosionPower, explosionPos, radius, 0f);
                hit.tag = "Untagged";
            }
        }
    }

    void ExplodeRagdoll()
    {
        Vector3 explosionPos = transform.position;
        Collider[] colliders = Physics.OverlapSphere(explosionPos, radius);
        foreach (Collider hit in colliders)
        {
            Rigidbody rb = hit.GetComponent<Rigidbody>();

            if (rb != null && hit.tag == "Player")
            {
                rb.AddExplosionForce(explosionPower, explosionPos, radius, 0f);
            }
        }
    }

    public override void Done()
    {
        base.Done();
        gameObject.GetComponent<MeshRenderer>().enabled = false;
        gameObject.GetComponent<BoxCollider>().enabled = false;
    }

    void Update()
    {
        if(!done && !PointSystem.instance.won) //  Press B to explode
        {
            // && binds tighter than ||, so B fires every bomb that is not done, while the
            // ActivateTools button fires only bombs whose type matches the selected tool.
            if(Input.GetKeyDown(KeyCode.B) || Input.GetButtonDown("ActivateTools") && GameManager.instance.selectedTool.type == tooltype.type)
            {
                if(GameManager.instance.isBeaconActive)
                {
                    // The simulation starts on any trigger with an active beacon, even when this
                    // bomb turns out to be jammed.
                    GameManager.instance.Simulate();
                    if (!jammed)
                    {
                        gameObject.GetComponent<MeshRenderer>().material.SetFloat("_OutlineWidth", 0);
                        // With delay 0 the blast comes 0.5 s after the press; with delay 2 it
                        // comes 2 s after, with no added half second.
                        if (delay == 0)
                        {
                            Invoke("Explode", 0.5f);
                        }
                        else
                        {
                            StartCoroutine(DelayOnExplosion());
                        }
                        // Set at once so presses during the wait cannot schedule a second
                        // explosion.
                        done = true;
                    }
                    else
                    {
                        FeedbackManager.instance.SpawnWarning("This tool is jammed");
                    }
                }
                else
                {
                    FeedbackManager.instance.SpawnWarning("Need a BEACON to explode the BOMB");
                }
            }
        }
    }

    IEnumerator DelayOnExplosion()
    {
        yield return new WaitForSeconds(delay);
        Explode();
    }

    private void PlayExplosionSound()
    {
        // Integer Random.Range excludes the upper bound, so the index stays inside the array;
        // pitch varies between 0.7 and 1.1.
        int randomSound = Random.Range(0, explosionSounds.Length);
        audio = GetComponent<AudioSource>();
        audio.clip = explosionSounds[randomSound];
        audio.pitch = Random.Range(0.7f, 1.1f);
        audio.PlayOneShot(explosionSounds[randomSound]);
    }
}
