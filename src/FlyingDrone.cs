/*
 * A battery-powered drone the player pilots while it is GameManager's current clicked object.
 * During piloting Baro is frozen, the motor sound plays, input moves the drone relative to the
 * camera and drains the battery, and Action grabs or drops a rigidbody just below it through a
 * FixedJoint. Once the battery runs out or the drone is jammed, it drops any load, loses its
 * constraints and falls each frame from then on. FixedUpdate keeps pushing the body back upright
 * in every state. Delete, KillTool and RestoreTool hide the same object and bring it back for the
 * undo system.
 */
using UnityEngine;
using UnityEngine.UI;


public class FlyingDrone : ToolBase
{
    public float speed = 1f;
    public float liftPower = 30;
    public bool affectedByWeight = true;
    /// <summary>
    /// Battery lost per second while any movement axis is non-zero; at 10, a full battery of 100
    /// lasts 10 seconds of input.
    /// </summary>
    public float drainingMultiplier = 10f;
    public float stability = 0.3f;
    public float stabilizationSpeed = 2f;

    public Image bar;
    private AudioSource droneSource;

    private bool piloting;
    /// <summary>
    /// Taken from battery in Awake and used as the full mark of the bar.
    /// </summary>
    private float initialBattery;

    private Camera cam;
    [HideInInspector] public float battery = 100;
    private Vector3 velocity;
    private Rigidbody rb;

    [HideInInspector] public bool attached;
    /// <summary>
    /// Set only when affectedByWeight is false, so LetGoObject can turn that body's gravity back
    /// on.
    /// </summary>
    [HideInInspector] public Rigidbody rbAttached;

    public override void Spawn(GameObject prefab, GameObject hit, Vector3 mousePos, Quaternion mouseRot)
    {
        base.Spawn(prefab, hit, mousePos, mouseRot);
        GameManager.instance.drones.Add(placedPrefab);
    }

    public override void Delete()
    {
        GameManager.instance.drones.Remove(gameObject);
        base.Delete();
        // The load is released before KillTool makes the body kinematic and hides the drone.
        if (attached)
        {
            LetGoObject();
        }
        KillTool();
    }

    public void KillTool()
    {
        GetComponentInChildren<Canvas>().enabled = false;
        rb.isKinematic = true;
        GetComponent<BoxCollider>().enabled = false;
        GetComponent<MeshRenderer>().enabled = false;
        GetComponent<UndoSystem_Drone>().StoreDeletedObject();
    }

    public void RestoreTool()
    {
        GetComponentInChildren<Canvas>().enabled = true;
        rb.isKinematic = false;
        GetComponent<BoxCollider>().enabled = true;
        GetComponent<MeshRenderer>().enabled = true;
        GameManager.instance.drones.Add(gameObject);
        base.Start();
    }

    public override void DeselectTool()
    {
        if (piloting)
        {
            GameManager.instance.UnFreezeBaro();
        }
        base.DeselectTool();
    }

    public override void ClickOnTool()
    {
        if (!jammed)
        {
            base.ClickOnTool();
        }
        else
        {
            FeedbackManager.instance.SpawnWarning("This tool is jammed");
        }
    }

    private void Awake()
    {
        cam = Camera.main;
        rb = GetComponent<Rigidbody>();
        initialBattery = battery;
    }

    public override void Start()
    {
        base.Start();
        droneSource = GetComponent<AudioSource>();
    }

    private void Update()
    {
        if(attached)
        {
            // Overwrites the inspector value each frame, so a loaded drone rights itself much
            // harder in FixedUpdate.
            stabilizationSpeed = 8;
        }
        else
        {
            stabilizationSpeed = 2;
        }

        // Runs every frame: the piloted drone freezes Baro, and DeselectTool unfreezes him when its
        // piloting ends.
        if (GameManager.instance.currentClickedObj == gameObject) //  Handle voice and control by the player
        {
            piloting = true;
            GameManager.instance.FreezeBaro();

            if(!droneSource.isPlaying)
            {
                droneSource.Play();
            }
        }
        else
        {
            piloting = false;

            if (droneSource.isPlaying)
            {
                droneSource.Stop();
            }
        }

        // Once battery is zero or less, or the drone is jammed, this branch runs every frame, so
        // the drone stays down.
        if (battery > 0 && !jammed)
        {
            UpdateUI();
            DroneMovements();
            Debug.DrawRay(new Vector3(transform.position.x,transform.position.y + 0.1f,transform.position.z), new Vector3(0,-0.25f,0),Color.black);
            if (piloting && Input.GetButtonDown("Action"))
            {
                if (!attached)
                    GrabObject();
                else
                    LetGoObject();
            }
        }
        else
        {
            DroneRagdoll(); //  No battery or jammed so no more heavy control
            if (droneSource.isPlaying)
            {
                droneSource.Stop();
            }
            Done();
        }
    }

    private void FixedUpdate()
    {
        // Angular velocity, turned from radians into degrees, predicts where the up axis is
        // heading, scaled by stability over stabilizationSpeed; crossing that with world up gives
        // a torque back toward upright. At 1 rad/s with stability 0.3 and speed 2 the look-ahead
        // is about 8.6 degrees and the torque is multiplied by 4, or by 64 while loaded.
        Vector3 rotationDelta = Quaternion.AngleAxis(rb.angularVelocity.magnitude * 180f / Mathf.PI * stability / stabilizationSpeed, rb.angularVelocity) * transform.up;
        Vector3 torqueDelta = Vector3.Cross(rotationDelta, Vector3.up);
        rb.AddTorque(torqueDelta * stabilizationSpeed * stabilizationSpeed);
    }

    void DroneMovements()
    {
        if(piloting && !jammed)
        { 
            Vector3 direction = new Vector3
            (Input.GetAxis("Horizontal") * speed, 0, Input.GetAxis("Vertical") * speed);

            // Input is turned into camera space and flattened, so forward follows the camera's
            // view on the ground plane and height comes only from the Drone Lift axis.
            Vector3 adjustedDirection = cam.transform.TransformDirection(direction);
            adjustedDirection.y = 0;

            rb.AddForce(adjustedDirection.x , Input.GetAxis("Drone Lift") * liftPower, adjustedDirection.z);
            if(Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0 || Input.GetAxis("Drone Lift") != 0)
            {
                battery -= drainingMultiplier * Time.deltaTime;
            }

            // A 0.05 dead zone ignores small stick noise; above it the drone turns toward its move
            // direction at up to 250 degrees per second.
            if (Input.GetAxis("Horizontal") > 0.05f || Input.GetAxis("Horizontal") < -0.05f || Input.GetAxis("Vertical") > 0.05f || Input.GetAxis("Vertical") < -0.05f)
            {
                transform.rotation = Quaternion.RotateTowards(transform.rotation,
                Quaternion.LookRotation(adjustedDirection),
                Time.deltaTime * 250);
                rb.angularDrag = 1f;
            }
        }
    }

    //  Grab object if standing on it
    void GrabObject()
    {
        RaycastHit hit;
        // The ray starts 0.1 above the pivot and runs 0.25 down, so it finds bodies up to 0.15
        // below the pivot; Update draws the same ray.
        if (Physics.Raycast(new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z), Vector3.down, out hit, 0.25f))
        {
            if(hit.rigidbody != null)
            {
                gameObject.AddComponent<FixedJoint>().connectedBody = hit.rigidbody;
                attached = true;

                // A weightless load has its gravity switched off and is remembered so it can be
                // restored on release.
                if(!affectedByWeight)
                {
                    hit.rigidbody.useGravity = false;
                    rbAttached = hit.rigidbody;
                }
            }
        }
    }

    //  Release object on action
    void LetGoObject()
    {
        Destroy(GetComponent<FixedJoint>());
        attached = false;

        if (!affectedByWeight)
        {
            rbAttached.useGravity = true;
            // WakeUp makes a resting load start falling under its restored gravity at once.
            rbAttached.WakeUp();
        }
    }

    void DroneRagdoll()
    {
        // Deselecting first unfreezes Baro; then any load is dropped, constraints are cleared and
        // gravity is turned on so the drone falls freely.
        if(piloting)
        {
            DeselectTool();
        }
        if(attached)
        {
            LetGoObject();
        }
        piloting = false;
        rb.drag = 0.1f;
        rb.useGravity = true;
        rb.constraints = RigidbodyConstraints.None;
        GetComponentInChildren<Canvas>().enabled = false;
    }

    void UpdateUI()
    {
        // The bar shows the fraction left, so 25 of 100 fills a quarter, and its parent turns to
        // face the camera.
        bar.fillAmount = battery / initialBattery;
        bar.transform.parent.transform.LookAt(cam.transform);
    }
}
