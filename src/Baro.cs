/*
 * Drives the player character: camera-relative physics movement, a jetpack that spends energy in
 * the air and regains it on the ground, landing detection, footstep sounds picked from the ground
 * underfoot, ragdoll death and revive, and which held prop is visible. Update does the ground
 * check, landing, fuel clamp and surface detection. FixedUpdate reads input and calls Move and
 * JetPack, and LateUpdate turns Baro toward a nearby cube while collecting. Start must find the
 * PointSystem under the fixed hierarchy path, because Update and FixedUpdate read ps without a
 * null check. Death is recorded only as ps.baroDied, which halts movement and fuel logic.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Baro : MonoBehaviour
{
	PointSystem ps;

	/// <summary>
	/// Relative collision speed above which a hit from anything not named "Ground" turns Baro into
	/// a ragdoll.
	/// </summary>
	public float relativeForceNeeded = 10f;
	public GameObject[] bones;
	public GameObject remote, collectorGun, crowbar, flag;
	enum Surface {Wood, Metal, Stone, Grass, Dirt, None};
	
	[Header("Flying Properties")]
	public float walkingSpeed = 3f;
	public float flyingSpeed = 6f;
    public float jetPackForce = 1100f;
    public float energyCost = 5f;
    public float jumpForce = 10f;
    public float landingFactor = 40f;
    /// <summary>
    /// Captured in Start and restored by Land, because Land decrements landingFactor and JetPack
    /// raises walkingSpeed to flyingSpeed.
    /// </summary>
    float ogLandingFactor, ogWalkingSpeed;
    
    Animator animator;
    [SerializeField]
    GameObject[] particles;
    [HideInInspector]
    public bool frozen;
    [HideInInspector]
	public Transform blueCubeNear;
	public Transform gunSocket;
    bool grounded = true;

    [Header("Jet Pack properties")]
	public float energy;
	[SerializeField]
	CanvasGroup fuelCanvas;
	[SerializeField]
	Image bar;
	[SerializeField]
	Text fuelAmountText;
	public float energyRegen = 20f;
    [HideInInspector]
	public bool collecting;
	Rigidbody rb;
	bool falling;
	[SerializeField]
	Transform handForHolding;
	Vector3 remoteInitPos;
	Quaternion remoteInitRot;

	[SerializeField]
	AudioClip remoteSound;
	[SerializeField]
	AudioClip[] footstepsSound_Grass, footstepsSound_Wood, footstepsSound_Stone, footstepsSound_Dirt, footstepsSound_Metal;
	[SerializeField]
	AudioSource sourceFootsteps, sourceRemote, sourceBaro;
	[SerializeField]
	AudioClip jetpackLiftSound, jetpackLandSound;
	[SerializeField]
	OverideBone headScript, armScript;
	[SerializeField]
	GameObject dustStepFX, dustJumpFx;
	[SerializeField]
	AudioClip plantingFlagSFX;

	/// <summary>
	/// Grounded moving time since the last dust puff. A puff spawns each time it passes 0.2
	/// seconds, and then it resets.
	/// </summary>
	float buffer = 0f;
	Vector3 previous;
	Surface surface;
	
	void Start()
	{
		// The remote's local pose is stored so BaroRevive can put it back in the hand after the
		// ragdoll unparents it.
		remoteInitPos = remote.transform.localPosition;
		remoteInitRot = remote.transform.localRotation;
		ShowRemote();

		ogLandingFactor = landingFactor;
		ogWalkingSpeed = walkingSpeed;
		if(GameObject.Find("NEEDED IN EACH LEVEL/PlayManager/Point Zone") != null)
		{
			ps = GameObject.Find("NEEDED IN EACH LEVEL/PlayManager/Point Zone").GetComponent<PointSystem>(); 
		}
		rb = GetComponent<Rigidbody>();
		GameManager.instance.baro = this;
		animator = GetComponent<Animator>();
		// Each idle method reschedules itself, so these two calls start loops that run for the
		// object's lifetime.
		Invoke("IdleScratchAnim", Random.Range(25,60));
		Invoke("IdleLookAroundAnim", Random.Range(10,20));
		Land();
		// Fuel starts empty and refills on the ground unless SetStartingFuel is called.
		energy=0;
	}
	
	void Update()
	{
		if(!ps.baroDied)
		{
			RaycastHit hit;
			// The empty block is kept for the side effect: hit is filled for DetectingSurface. A
			// miss leaves a null collider, and the surface then stays unchanged.
			if(Physics.Raycast(transform.position, -Vector3.up, out hit, 0.2f))
			{
			}
			// A capsule from the collider centre to 0.1 below its bottom, with radius 0.18. Any
			// overlap counts as grounded.
			if (Physics.CheckCapsule(GetComponent<Collider>().bounds.center, new Vector3(GetComponent<Collider>().bounds.center.x, GetComponent<Collider>().bounds.min.y - 0.1f, GetComponent<Collider>().bounds.center.z), 0.18f/*radius*/)) 
			{
				grounded = true;
				//Apply Fuel Rules only when Baro is grounded
				if (energy <= 100) {
					RegenFuel();
					// HideFuelUI waits three seconds. ShowFuelUI's StopAllCoroutines cancels any
					// pending hide once Lift is used.
					if (!Input.GetButtonDown ("Lift")) {
						StartCoroutine(HideFuelUI());
					}
				}
			}
			else
			{
				grounded = false;
			}
			if(!grounded)
			{
				// falling only changes while airborne. Land resets it to false.
				if(rb.velocity.y < 0)
				{
					falling = true;
				}
				else
				{
					falling = false;
				}
			}
			if(falling)
			{
				// This ray is longer than the 0.2 probe, so Land fires slightly before contact.
				if(Physics.Raycast(transform.position, -Vector3.up, out hit, 0.5f))
				{
					Land();
				}
			}
			energy = Mathf.Clamp(energy, 0, 100);

			DetectingSurface(hit);
		}
		UpdateFuelUI();

		// The win trigger fires only while the animator is outside "flag" and "flag_idle", so the
		// flag animation starts once rather than every frame.
		if(PointSystem.instance.won)
		{
			if(!animator.GetCurrentAnimatorStateInfo(0).IsName("flag"))
			{
				if(!animator.GetCurrentAnimatorStateInfo(0).IsName("flag_idle"))
				{
					animator.SetTrigger("win");
					ShowFlag();
				}
			}
		}

    }

	private void FixedUpdate()
	{
		// Get input values
		float h = Input.GetAxis("Horizontal");
		float v = Input.GetAxis("Vertical");
        // Frozen zeroes input but still calls Move, so the walk animation drops to speed 0. The
        // same flag also blocks lift.
        if (frozen)
        {
            h = 0;
            v = 0;
        }

		if(!ps.baroDied)
		{
			Move(h, v);

			if (Input.GetButton("Lift") && !frozen && energy > 0)
			{
				JetPack();
				if(!sourceBaro.isPlaying && energy > 0)
				{
					sourceBaro.clip = jetpackLiftSound;
					sourceBaro.Play();
				}
			}
			else
			{
				sourceBaro.Stop();
				foreach(GameObject particle in particles)
				{
					particle.SetActive(false);
				}
			}
		}
	}
	
	void Move(float h, float v)
	{
		// Update player's direction based on user input
		// using a movement vector and the camera direction 
		Vector3 m = new Vector3 (h, 0.0f, v);
		// m.normalized has magnitude 1 for any input and 0 for none. For example, h=0.3 and v=0
		// give speed 1 in the animator, so the animator sees on/off rather than stick strength.
		m = m.normalized * walkingSpeed * Time.deltaTime;

		Vector3 m_CamForward = Camera.main.transform.TransformDirection (m);
		// Movement and rotation vectors may need to be zeroed vertically depending on slope and height
		m_CamForward.y = 0f;
		
		// A 0.05 dead zone keeps stick drift from turning Baro. Turning is capped at 650 degrees
		// per second.
		if (h > 0.05f || h < -0.05f || v > 0.05f || v < -0.05f) 
		{
			transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(m_CamForward), Time.deltaTime * 650);
		}
		
		// A 0.5-unit forward ray from 0.2 above the feet skips the move this step if something is
		// ahead, so Baro doesn't push into walls. Rotation still applies.
		if(!Physics.Raycast(new Vector3(transform.position.x,transform.position.y + 0.2f, transform.position.z), transform.forward, 0.5f))
		{
			// Inside FixedUpdate, deltaTime is the fixed step. With walkingSpeed 3 and a 0.02 s
			// step, each step moves 0.06 units.
			rb.MovePosition(transform.position + m_CamForward.normalized * walkingSpeed * Time.deltaTime);
		}
		Debug.DrawRay(new Vector3(transform.position.x,transform.position.y + 0.2f, transform.position.z), transform.forward, Color.black);


		if(grounded)
		{
			animator.SetFloat ("speed", m.normalized.magnitude);
			animator.SetBool("jump", false);
		}
		else
		{
			// The jump flag is set once per airborne stretch and hides the remote. Land shows the
			// remote again.
			if(!animator.GetBool("jump"))
			{
				animator.SetBool ("jump", true);
				remote.SetActive(false);
			}
		}


		// A new random footstep clip starts only after the previous one has finished.
		if(grounded)
		{
			if(m.normalized.magnitude > 0)
			{
				if(!sourceFootsteps.isPlaying)
				{
					PlayFootsteps();
				}
				buffer += Time.deltaTime;
				if(buffer>0.2f)
				{
					SpawnDustStepFX();
					buffer = 0;
				}
			}
		}

	}

	public void SetStartingFuel() {
		energy = 100;
	}

	void Land ()
	{
		animator.SetTrigger ("land");
		ShowRemote();

		// When Land is called airborne and rising slower than 3, a small upward cushion is
		// applied. With factor 40 and a 0.02 s step that is 0.8, then 0.78 on the next call, and
		// so on. Otherwise the factor resets.
		if(rb.velocity.y < 3 && !grounded)
		{
			rb.AddForce (Vector3.up * (landingFactor * Time.fixedDeltaTime));
			landingFactor -= 1;
		}
		else
		{
			landingFactor = ogLandingFactor;
		}

		falling = false;
		// Undoes the flyingSpeed that JetPack set while hovering.
		walkingSpeed = ogWalkingSpeed;
	}

	void JetPack ()
	{
		ShowFuelUI();
		if (energy > 0) {
			// On the ground, a single jumpForce push plus dust. In the air, continuous
			// acceleration drains energyCost per second. At the default 5 a full tank hovers for
			// 20 s, and a regen of 20 refills it from empty in 5 s.
			if (grounded) {
				//jumping
				rb.AddForce (Vector3.up * jumpForce);
				Instantiate(dustJumpFx, transform.position, Quaternion.identity);
			}
			else {
				//hover
				rb.AddForce (Vector3.up * jetPackForce * Time.fixedDeltaTime, ForceMode.Acceleration);
				energy -= energyCost * Time.deltaTime;
				walkingSpeed = flyingSpeed;
			}
			foreach(GameObject particle in particles)
			{
				particle.SetActive(true);
			}
		} 
		else
		{
			foreach(GameObject particle in particles)
			{
				particle.SetActive(false);
			}
		}
	}

    public void Interract(string anim, Vector3 targetPos, Quaternion targetRot) {
        // The pose is set at once, and then the named animation trigger fires.
        iTween.MoveTo(gameObject, targetPos, 0.5f);
        transform.position = targetPos;
        transform.rotation = targetRot;
        animator.SetTrigger(anim);
    }

    void RegenFuel ()
	{
		energy += energyRegen * Time.deltaTime;
	}

	public void ExplosionAnim()
	{
		animator.SetTrigger ("detonate");
		sourceRemote.PlayOneShot(remoteSound);
	}

    void IdleScratchAnim()
    {
		// Random.Range with ints excludes the upper bound, so the next scratch comes after 25 to
		// 59 whole seconds.
		float time = Random.Range(25, 60);
        animator.SetTrigger("scratching");
        Invoke("IdleScratchAnim",time);
    }

    void IdleLookAroundAnim()
    {
		// The next look-around comes after 10 to 19 whole seconds.
		float time = Random.Range(10, 20);
		animator.SetTrigger("lookaround");
		Invoke("IdleLookAroundAnim", time);
    }
	
	void OnCollisionEnter(Collision other)
	{
		// Only an object named exactly "Ground" is exempt from the impact check.
		if(other.transform.name != "Ground")
		{
			if(other.relativeVelocity.magnitude > relativeForceNeeded)
			{
				// Ragdoll switch: the animator and main body stop driving the character, the bones
				// become dynamic with colliders, and the remote is detached to fall on its own.
				gameObject.GetComponent<Animator>().enabled = false;
				gameObject.GetComponent<Rigidbody>().isKinematic = true;
				gameObject.GetComponent<CapsuleCollider>().enabled = false;
				foreach(GameObject bone in bones)
				{
					bone.GetComponent<Rigidbody>().isKinematic = false;
					bone.GetComponent<Collider>().enabled = true;
				}
				remote.GetComponent<Rigidbody>().isKinematic = false;
				remote.GetComponent<BoxCollider>().enabled = true;
				remote.transform.parent = null;
				BaroDead();
			}
		}
	}

	/// <summary>
	/// Same ragdoll switch as a hard collision, but with no speed check.
	/// </summary>
	public void HitByExplosion()
	{
		remote.GetComponent<Rigidbody>().isKinematic = false;
		remote.GetComponent<BoxCollider>().enabled = true;
		remote.transform.parent = null;

		gameObject.GetComponent<Animator>().enabled = false;
		gameObject.GetComponent<Rigidbody>().isKinematic = true;
		gameObject.GetComponent<CapsuleCollider>().enabled = false;
		foreach(GameObject bone in bones)
		{
			bone.GetComponent<Rigidbody>().isKinematic = false;
			bone.GetComponent<Collider>().enabled = true;
		}
		BaroDead();
	}

	/// <summary>
	/// Reverses the ragdoll switch and re-seats the remote. It leaves ps.baroDied as it is.
	/// </summary>
	public void BaroRevive()
	{
		remote.GetComponent<Rigidbody>().isKinematic = true;
		remote.GetComponent<BoxCollider>().enabled = false;
		remote.transform.SetParent(handForHolding);
		remote.transform.localPosition = remoteInitPos;
		remote.transform.localRotation = remoteInitRot;

		gameObject.GetComponent<Animator>().enabled = true;
		gameObject.GetComponent<Rigidbody>().isKinematic = false;
		gameObject.GetComponent<CapsuleCollider>().enabled = true;
		foreach(GameObject bone in bones)
		{
			bone.GetComponent<Rigidbody>().isKinematic = true;
			bone.GetComponent<Collider>().enabled = false;
		}

	}

	void BaroDead ()
	{
		// Once set, Update skips ground and fuel logic and FixedUpdate skips movement.
		ps.baroDied = true;
	}

	void UpdateFuelUI ()
	{
		// Energy is divided by 200, so a full 100 fills half the bar. For example, 50 gives a fill
		// of 0.25 and the text "50%".
		bar.fillAmount = energy / 200;
		fuelAmountText.text = energy.ToString("0") + "%";
		if(energy >= 100)
		{
			StartCoroutine(HideFuelUI());
		}
	}
	
	void ShowFuelUI ()
	{
		// This cancels every coroutine on this component, including pending hides. Each call makes
		// one lerp step, so alpha rises only while lift is held.
		StopAllCoroutines();
		fuelCanvas.alpha = Mathf.Lerp(fuelCanvas.alpha, 1, Time.deltaTime * 5);
	}
	
	IEnumerator HideFuelUI ()
	{
		yield return new WaitForSeconds(3);
		// Each coroutine makes one lerp step toward 0, so fading out depends on new hides being
		// started frame after frame.
		fuelCanvas.alpha = Mathf.Lerp(fuelCanvas.alpha, 0, Time.deltaTime * 5);
	}

    void PlayFootsteps ()
    {
		// Surface.None has no case, so no footstep plays. An int Random.Range below Length always
		// gives a valid index for a non-empty array.
		switch(surface)
		{
			case Surface.Dirt:
				int indexDirt = Random.Range(0, footstepsSound_Dirt.Length);
				sourceFootsteps.clip = footstepsSound_Dirt[indexDirt];
				sourceFootsteps.Play();
				break;
			case Surface.Grass:
				int indexGrass = Random.Range(0, footstepsSound_Grass.Length);
				sourceFootsteps.clip = footstepsSound_Grass[indexGrass];
				sourceFootsteps.Play();
				break;
			case Surface.Metal:
				int indexMetal = Random.Range(0, footstepsSound_Metal.Length);
				sourceFootsteps.clip = footstepsSound_Metal[indexMetal];
				sourceFootsteps.Play();
				break;
			case Surface.Stone:
				int indexStone = Random.Range(0, footstepsSound_Stone.Length);
				sourceFootsteps.clip = footstepsSound_Stone[indexStone];
				sourceFootsteps.Play();
				break;
			case Surface.Wood:
				int indexWood = Random.Range(0, footstepsSound_Wood.Length);
				sourceFootsteps.clip = footstepsSound_Wood[indexWood];
				sourceFootsteps.Play();
				break;
		}
    }

    void SpawnDustStepFX ()
    {
        Instantiate(dustStepFX, transform.position, Quaternion.identity);
    }

	void DetectingSurface(RaycastHit hit)
	{
		if(hit.collider != null)
		{
			if(hit.collider.name == "Terrain")
			{
				// The checks run in order without else, so a texture name matching several
				// keywords ends on the last one: "white" over "dirt" over "grass". No match keeps
				// the previous surface.
				int terrainTexture = TerrainSurface.GetMainTexture(hit.point);
				if(hit.collider.GetComponent<Terrain>().terrainData.splatPrototypes[terrainTexture].texture.name.Contains("grass"))
				{
					surface = Surface.Grass;
				}
				if(hit.collider.GetComponent<Terrain>().terrainData.splatPrototypes[terrainTexture].texture.name.Contains("dirt"))
				{
					surface = Surface.Dirt;
				}
				if(hit.collider.GetComponent<Terrain>().terrainData.splatPrototypes[terrainTexture].texture.name.Contains("white"))
				{
					surface = Surface.Stone;
				}
			}
			else
			{
				// The name checks run in order before the material check. A surface that matches
				// none of them is set to None.
				if(hit.collider.name.Contains("modular_platform"))
				{
					surface = Surface.Metal;
				}
				else if(hit.collider.name.Contains("cube") || hit.collider.name.Contains("rock"))
				{
					surface = Surface.Stone;
				}
				else if(hit.collider.GetComponent<MeshRenderer>().material.name.Contains("wood"))
				{
					surface = Surface.Wood;
				}
				else
				{
					surface = Surface.None;
				}
			}
		}
	}

	void LateUpdate()
	{
		if(collecting)
		{
			// Arm and head overrides and the collector gun turn on only while a cube is near.
			// Collecting with no cube changes nothing.
			if(blueCubeNear)
			{
				// The target is flattened to Baro's height, so Baro only turns around the vertical
				// axis.
				Quaternion lookOnLook = Quaternion.LookRotation(new Vector3(blueCubeNear.position.x, transform.position.y, blueCubeNear.position.z) - transform.position);
				transform.rotation = Quaternion.Slerp(transform.rotation, lookOnLook, Time.deltaTime * 20);
				armScript.enabled = true;
				armScript.target = blueCubeNear;
				// show Gun
				ShowCollector();
				headScript.enabled = true;
				animator.SetBool("collecting", collecting);
			}
		}
		else
		{
			armScript.enabled = false;
			headScript.enabled = false;
			animator.SetBool("collecting", collecting);
		}
	}

	/// <summary>
	/// Each Show method leaves exactly one of remote, crowbar and collector visible. Only ShowFlag
	/// touches the flag, and none of them hide it.
	/// </summary>
	public void ShowCrowbar ()
	{
		remote.SetActive(false);
		crowbar.SetActive(true);
		collectorGun.SetActive(false);
	}

	public void ShowRemote ()
	{
		remote.SetActive(true);
		crowbar.SetActive(false);
		collectorGun.SetActive(false);
	}

	public void ShowCollector ()
	{
		remote.SetActive(false);
		crowbar.SetActive(false);
		collectorGun.SetActive(true);
	}

	public void ShowFlag ()
	{
		flag.SetActive(true);
		remote.SetActive(false);
		crowbar.SetActive(false);
		collectorGun.SetActive(false);
	}
}
