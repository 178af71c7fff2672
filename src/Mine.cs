/*
 * A trigger-armed mine. One second after it starts, a contact lights it, plays an alert and
 * schedules Explode after explosionDelay. Explode pushes nearby rigidbodies, sends Fracture to
 * colliders in range, detonates other "Mine"-tagged objects in range and then hides itself;
 * RestoreTool undoes the hiding.
 */
using UnityEngine;

public class Mine : MonoBehaviour{
    public GameObject explosionPrefab;
    public float explosionPower = 1500, radius = 4, upward = 5, explosionDelay = 0.5f;
    [HideInInspector]
    public bool exploded;
    [SerializeField]
    AudioClip[] mineAlerts;
    [SerializeField]
    AudioClip[] explosions;
    AudioSource audioSource;
    Animator animator;
    /// <summary>
    /// Seconds since Start, added up in Update; OnTriggerEnter ignores every contact until this
    /// reaches 1.
    /// </summary>
    float time;

    
    private void Start() {
        audioSource = GetComponent<AudioSource>();
        animator = GetComponentInChildren<Animator>();
    }

    private void OnTriggerEnter(Collider other) {

        if (time >= 1 && other.gameObject.GetComponent<Rigidbody>() != null && !exploded)
        {
            // Any rigidbody moving at 0.5 units per second or faster sets the mine off; a slower
            // one does so only when tagged Player.
            if (other.gameObject.GetComponent<Rigidbody>().velocity.magnitude >= 0.5f)
            {
                // The flag is set before the delayed call, so further contacts during the
                // countdown cannot schedule a second Explode.
                exploded = true;
                Invoke("Explode", explosionDelay);
                animator.SetTrigger("light_on");
                // play sound
                PlayAlertSound();
            }
            else if (other.tag == "Player")
            {
                exploded = true;
                Invoke("Explode", explosionDelay);
                animator.SetTrigger("light_on");
                PlayAlertSound();
            }
        }
    }

    private void Update() {
        time += Time.deltaTime;
    }

    public void Explode() {
        // A mine set off by another one's chain while it waits on its own delay goes off once.
        CancelInvoke("Explode");

        // set the new tag for the mine
        gameObject.tag = "Exploded";

        Vector3 explosionPos = transform.position;
        Collider[] colliders = Physics.OverlapSphere(explosionPos, radius);
        // The search runs after the tag change, so it leaves out this mine and any mine already
        // exploded in the chain. Two mines inside each other's radius therefore cannot keep
        // calling Explode on each other.
        GameObject[] otherMines = GameObject.FindGameObjectsWithTag("Mine");

        foreach (Collider hit in colliders)
        {

            // Every collider in range gets this message, with or without a rigidbody;
            // DontRequireReceiver keeps objects without a Fracture method from raising an error.
            hit.SendMessage("Fracture", SendMessageOptions.DontRequireReceiver);

            Rigidbody rb = hit.GetComponent<Rigidbody>();

                if (rb != null && hit.tag != "Support")
                {
                    // The force origin sits a hundredth of a unit along the mine's forward axis,
                    // e.g. 0.01 ahead for a forward of (0,0,1).
                    rb.AddExplosionForce(explosionPower, explosionPos + transform.forward/100, radius, upward);

                if (hit.tag == "Player" && hit.GetComponent<Baro>())
                {
                    hit.GetComponent<Baro>().SendMessage("HitByExplosion");
                    ExplodeRagdoll();
                }
            }
        }

        foreach (GameObject _mine in otherMines)
        {
            if (Vector3.Distance(explosionPos, _mine.transform.position) < radius)
            {
                _mine.GetComponent<Mine>().Explode();
            }
        }

        PlayExplosionSound();
        Instantiate(explosionPrefab, explosionPos, Quaternion.LookRotation(explosionPos));
        KillTool();
    }

    void KillTool()
    {
        // Hides the mine instead of destroying it, so RestoreTool can bring back the same object.
        GetComponent<MeshRenderer>().enabled = false;
        GetComponent<SphereCollider>().enabled = false;
        GetComponentInChildren<Animator>().enabled = false;
        transform.GetChild(0).gameObject.SetActive(false);
    }

    public void RestoreTool()
    {
        GetComponent<MeshRenderer>().enabled = true;
        GetComponent<SphereCollider>().enabled = true;
        transform.GetChild(0).gameObject.SetActive(true);
        GetComponentInChildren<Animator>().enabled = true;
    }

    // add an explosion force over the ragdoll when the explosion is initiated
    void ExplodeRagdoll()
    {
        Vector3 explosionPos = transform.position;
        Collider[] colliders = Physics.OverlapSphere(explosionPos, radius);
        foreach (Collider hit in colliders)
        {
            Rigidbody rb = hit.GetComponent<Rigidbody>();

            if (rb != null && hit.tag == "Player")
            {
                // A second push with no upward modifier, applied to every Player-tagged body
                // within the radius.
                rb.AddExplosionForce(explosionPower, explosionPos + transform.forward / 100, radius, 0);
            }
        }
    }

    void PlayAlertSound()
    {
        // Random.Range with int bounds excludes the upper one, so any clip can be picked; the
        // array needs at least one clip.
        int index = Random.Range(0, mineAlerts.Length);
        audioSource.PlayOneShot(mineAlerts[index]);
    }

    void PlayExplosionSound()
    {
        int index = Random.Range(0, explosions.Length);
        audioSource.PlayOneShot(explosions[index]);
    }
}
