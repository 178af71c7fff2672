/*
 * Moves a platform part, mainPlatform, through its Rigidbody, either from a console the player
 * uses or on its own. Sideways travel follows a list of waypoint transforms in the horizontal
 * plane and keeps the current height. Lifting runs along the part's forward axis between its start
 * height and maxHeightToLift above it. Update handles entering and leaving the console and locks
 * the player and camera through GameManager; FixedUpdate applies the movement.
 * ModularPlatformUnderCollision children report contact below, which blocks lowering.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModularPlatform : MonoBehaviour{
    [SerializeField]
    private float liftSpeed = 2f;
    [SerializeField]
    private float moveSpeed = 2f;

    [SerializeField]
    private Transform mainPlatform;
    [SerializeField]
    private List<Transform> target;
    [SerializeField]
    private float maxHeightToLift = 4f;
    [SerializeField]
    private AudioClip osSFX;
    [SerializeField]
    private AudioClip loopSFX;

    [SerializeField]
    private bool autoPilot;

    bool moveUp, moveDown, moveRight, moveLeft, somethingUnder;
    [HideInInspector]
    public bool isBeingUsed;
    bool insideTrigger;
    bool right = true;

    Rigidbody rb;
    float initialHeight;
    [HideInInspector]
    public int currentTarget;

    AudioSource source;

    CanvasGroup uxCanvas;
    GameObject uxArrows;

    bool once;

    private void Awake() {
        uxArrows = mainPlatform.Find("UX Arrows").gameObject;
        uxArrows.SetActive(false);

        // The canvas is taken from child index 1, so the order of the children matters.
        uxCanvas = transform.GetChild(1).GetComponent<CanvasGroup>();

        if (autoPilot)
        {
            // On autopilot the console and box colliders are switched off, so the player trigger
            // never fires and only AutoPilot moves the platform.
            GetComponent<Animator>().enabled = false;
            transform.Find("console").gameObject.SetActive(false);

            foreach (Collider c in GetComponents<BoxCollider>()) {
                c.enabled = false;
            }
        }

        source = mainPlatform.GetComponent<AudioSource>();
    }

    // Start is called before the first frame update
    void Start(){
        if (!autoPilot) {
            uxCanvas.alpha = 0.4f;
        } else {
            uxCanvas.alpha = 0f;
        }

        // GetComponentInChildren<Transform> returns the root's own transform, and enumerating it
        // visits the root's direct children. So only direct children named "Target" are appended
        // to whatever the serialized list already holds.
        foreach (Transform t in transform.root.GetComponentInChildren<Transform>())
        {
            if (t.name == "Target") {
                target.Add(t);
            }
        }

        if (target.Count > 0) {
            // Waypoint 0 is moved onto the platform's start position, making it the home point
            // that backward travel ends on.
            target[0].position = mainPlatform.position;
        } else {
            AddTarget();
            target[0].position = mainPlatform.position;
        }


        rb = mainPlatform.GetComponent<Rigidbody>();
        // Lifting is bounded on local z: a start z of 1 with maxHeightToLift 4 allows z from 1 to
        // 5. Each step is checked before it is taken, so a step can end slightly past either
        // bound.
        initialHeight = mainPlatform.transform.localPosition.z;
    }

    // Update is called once per frame
    void Update(){

        // somethingUnder ends true if any child is touching, and false when none are.
        foreach (ModularPlatformUnderCollision child in mainPlatform.GetComponentsInChildren<ModularPlatformUnderCollision>()) {
            somethingUnder = child.touching;

            if (somethingUnder) {
                break;
            }
        }

        if (insideTrigger && Input.GetButtonDown("Action")) {
            if (!isBeingUsed) {
                print("Using terminal");

                GameManager.instance.baro.Interract("console", transform.GetChild(0).position, transform.GetChild(0).rotation);

                LockPlayer();
                isBeingUsed = true;
            } else {
                GameManager.instance.baro.GetComponent<Animator>().SetTrigger("idle");
                print("Leaving terminal");
                isBeingUsed = false;
                UnlockPlayer();
            }
        }

        if (isBeingUsed)
        {
            FeedbackManager.instance.ShowFeedback();
            FeedbackManager.instance.message = "Press <sprite=7> to leave the console";
            uxCanvas.alpha = 0f;

            // Each pair reads the same button, so the four flags only tell whether any vertical or
            // horizontal input is held; with none held, the sound stops.
            moveUp = Input.GetButton("Vertical");
            moveDown = Input.GetButton("Vertical");
            moveLeft = Input.GetButton("Horizontal");
            moveRight = Input.GetButton("Horizontal");

            if (!moveUp && !moveDown && !moveLeft && !moveRight)
            {
                StopSFX();
            }
        }
    }

    private void FixedUpdate()
    {
        if (autoPilot) {
            AutoPilot();
        }

        // MovePlatform also checks isBeingUsed, so it moves only while the player stands in the
        // trigger and has taken the console; in FixedUpdate, Time.deltaTime is the fixed step.
        if (insideTrigger)
        {
            MovePlatform();
        }
    }

    private void OnTriggerEnter(Collider other) {
        if (other.tag == "Player") {
            insideTrigger = true;
            uxCanvas.alpha = 1f;
            GetComponent<Animator>().SetTrigger("open");
        }
    }

    private void OnTriggerExit(Collider other) {
        if (other.tag == "Player") {
            insideTrigger = false;
            isBeingUsed = false;
            UnlockPlayer();
            uxCanvas.alpha = 0.4f;
            GetComponent<Animator>().SetTrigger("close");
        }
    }

    void LockPlayer() {
        print("FREEZE BARO");
        GetComponent<AudioSource>().Play();
        
        uxArrows.SetActive(true);
        GameManager.instance.FreezeBaro();
        GameManager.instance.interracting = true;
        GameManager.instance.ChangeCameraTarget(mainPlatform);
    }

    void UnlockPlayer() {
        GetComponent<AudioSource>().Stop();


        // The player is unfrozen only while frozen and before a win, so leaving after a win keeps
        // the player frozen and the arrows shown.
        if (GameManager.instance.baro.frozen && !PointSystem.instance.won) {
            uxArrows.SetActive(false);
            GameManager.instance.interracting = false;
            GameManager.instance.UnFreezeBaro();
        }
    }

    void MovePlatform() {
        if (isBeingUsed) {
            if (Input.GetAxisRaw("Vertical") > 0) {
                if (mainPlatform.localPosition.z < initialHeight + maxHeightToLift) {
                    rb.MovePosition(mainPlatform.position + mainPlatform.forward * Time.deltaTime * liftSpeed);
                }

                PlaySFX();

            } else if (Input.GetAxisRaw("Vertical") < 0 && !somethingUnder) {
                // Lowering needs both no contact below and a local z above the start height.
                if (mainPlatform.localPosition.z > initialHeight) {
                    rb.MovePosition(mainPlatform.position + -mainPlatform.forward * Time.deltaTime * liftSpeed);
                }

                PlaySFX();
            }

            if (Input.GetAxisRaw("Horizontal") < 0)
            {
                // currentTarget is the waypoint to head for; on arrival it advances, stopping at
                // the last. With 3 waypoints, starting at waypoint 0 with index 0, the first press
                // sets index 1, reaching waypoint 1 sets 2, and reaching waypoint 2 leaves it at
                // 2.
                if (mainPlatform.position != new Vector3(target[currentTarget].position.x, mainPlatform.position.y, target[currentTarget].position.z))
                {
                    Vector3 newPos = Vector3.MoveTowards(mainPlatform.position, new Vector3(target[currentTarget].position.x, mainPlatform.position.y, target[currentTarget].position.z), Time.deltaTime*moveSpeed);
                    rb.MovePosition(newPos);
                } else {
                    if (currentTarget != target.Count - 1) {
                        currentTarget++;
                    }
                }

                PlaySFX();
            }
            else if (Input.GetAxisRaw("Horizontal") > 0)
            {

                // Backward travel heads for currentTarget - 1 and steps the index down on arrival.
                // From index 2 at waypoint 2, it reaches waypoint 1 and sets index 1, then stops
                // on waypoint 0 with the index still 1.
                if (mainPlatform.position != new Vector3(target[0].position.x, mainPlatform.position.y, target[0].position.z))
                {
                    if (mainPlatform.position != new Vector3(target[currentTarget - 1].position.x, mainPlatform.position.y, target[currentTarget - 1].position.z))
                    {
                        Vector3 newPos = Vector3.MoveTowards(mainPlatform.position, new Vector3(target[currentTarget - 1].position.x, mainPlatform.position.y, target[currentTarget - 1].position.z), Time.deltaTime*moveSpeed);
                        rb.MovePosition(newPos);
                    }
                    else
                    {
                        if (currentTarget != 0) {
                            currentTarget--;
                        }

                    }

                    PlaySFX();
                }
            }
        }
    }

    void AutoPilot() {

        // The direction flips backward only at the last index within 0.1 units of the last
        // waypoint, and forward only at index 1 within 0.1 of waypoint 0; height is ignored in
        // both distances.
        if (currentTarget == target.Count - 1) {
            if (Vector3.Distance(mainPlatform.position, new Vector3(target[target.Count - 1].position.x, mainPlatform.position.y, target[target.Count - 1].position.z)) < 0.1f) {
                right = false;
            }
        }

        if (currentTarget == 1) {
            if (Vector3.Distance(mainPlatform.position, new Vector3(target[0].position.x, mainPlatform.position.y, target[0].position.z)) < 0.1f) {
                right = true;
            }
        }

        // Both legs follow the same index rules as the two horizontal directions in MovePlatform.
        if (right) {
            if (mainPlatform.position != new Vector3(target[currentTarget].position.x, mainPlatform.position.y, target[currentTarget].position.z))
            {
                Vector3 newPos = Vector3.MoveTowards(mainPlatform.position, new Vector3(target[currentTarget].position.x, mainPlatform.position.y, target[currentTarget].position.z), Time.deltaTime * moveSpeed);
                rb.MovePosition(newPos);
            }
            else
            {
                if (currentTarget != target.Count - 1)
                {
                    currentTarget++;
                }
            }

            PlaySFX();
        }

        if (!right) {
            if (mainPlatform.position != new Vector3(target[0].position.x, mainPlatform.position.y, target[0].position.z))
            {
                if (mainPlatform.position != new Vector3(target[currentTarget - 1].position.x, mainPlatform.position.y, target[currentTarget - 1].position.z))
                {
                    Vector3 newPos = Vector3.MoveTowards(mainPlatform.position, new Vector3(target[currentTarget - 1].position.x, mainPlatform.position.y, target[currentTarget - 1].position.z), Time.deltaTime * moveSpeed);
                    rb.MovePosition(newPos);
                }
                else
                {
                    if (currentTarget != 0)
                    {
                        currentTarget--;
                    }

                }

                PlaySFX();
            }
        }
        print(currentTarget);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.black;

        // Lines join waypoints in list order; the icon is looked up by name in the project's
        // Gizmos folder.
        for (int i = 0; i < target.Count-1; i++) {
            Gizmos.DrawLine(target[i].position, target[i + 1].position);
        }

        for (int i = 0; i < target.Count; i++) {
            Gizmos.DrawIcon(target[i].position, "target.png");
        }
    }

    public void AddTarget() {
        Debug.Log("ADD TARGET");
        GameObject t = new GameObject("Target");
        // Parenting to the root makes it a direct child named "Target", which Start's scan picks
        // up again.
        t.transform.SetParent(transform.root);
        target.Add(t.transform);
    }

    public void ClearList() {
        Debug.Log("CLEAR LIST");
        foreach (Transform child in target) {
            // The objects are removed at once, then the list is emptied.
            DestroyImmediate(child.gameObject);
        }

        target.Clear();
    }
    
    void StopSFX()
    {
        source.Stop();
    }

    void PlaySFX() {
        // Starts only when the source is silent, so calls on every physics step do not restart it;
        // osSFX plays once over the source's own clip.
        if (!source.isPlaying)
        {
            source.PlayOneShot(osSFX);
            source.Play();
        }
    }
}

/// <summary>
/// Found under mainPlatform, it keeps one flag set by the latest enter or exit, ignoring colliders
/// tagged Manager or Water Volume.
/// </summary>
public class ModularPlatformUnderCollision : MonoBehaviour
{
    public bool touching;

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag != "Manager" && other.tag != "Water Volume")
        {
            touching = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag != "Manager" && other.tag != "Water Volume")
        {
            touching = false;
        }
    }
}
