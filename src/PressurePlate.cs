/*
 * Toggles a set of forcefield walls while enough weight rests on the plate. Trigger callbacks keep
 * the list of qualifying objects, and Update schedules each state change with a delay, 0.2 s to
 * switch on and 0.5 s to switch off; an opposite trigger event cancels the pending change. Jam
 * forces the plate off and freezes it until UnJam.
 */
using System.Collections.Generic;
using UnityEngine;

public class PressurePlate : MonoBehaviour
{
    private List<GameObject> objectsOnPressurePlate = new List<GameObject>();

    private bool isActivated = false;

    private float delayForOn = .2f;
    private float delayForOff = .5f;
    [System.Serializable]
    public class ForcefieldWall
    {
        public GameObject forcefield;
        public bool isActiveOnStart;
    }

    public List<ForcefieldWall> forcefields = new List<ForcefieldWall>();

    [HideInInspector]
    public bool jammed;

    GameObject jammedUX;
    void Start()
    {
        foreach (var forcefield in forcefields)
        {
            forcefield.forcefield.SetActive(forcefield.isActiveOnStart);

        }
    }

    void OnTriggerEnter(Collider other)
    {
        // An object qualifies with a Rigidbody of mass at least 1, or a Player-tagged collider
        // with any Rigidbody; an object with several colliders is added once per collider.
        if (other.GetComponent<Rigidbody>())
            if (other.GetComponent<Rigidbody>().mass >= 1 || other.tag == "Player")
            {
                objectsOnPressurePlate.Add(other.gameObject);
                CancelInvoke("PressurePlateDeactivated");
            }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.GetComponent<Rigidbody>() && objectsOnPressurePlate.Contains(other.gameObject))
        {
            objectsOnPressurePlate.Remove(other.gameObject);
            // A pending switch-on is cancelled only when the plate empties.
            if (objectsOnPressurePlate.Count == 0)
                CancelInvoke("PressurePlateActivated");
        }

    }
    void Update()
    {
        CheckIfPressureState();
    }

    void PressurePlateActivated()
    {
        if (jammed)
        {
            return;
        }

        gameObject.GetComponent<MeshRenderer>().material.color = new Color32(251, 151, 20, 255);
        isActivated = true;

        foreach (var forcefield in forcefields)
        {
            // Activated means every wall shows the opposite of its start state.
            forcefield.forcefield.SetActive(!forcefield.isActiveOnStart);

        }
    }

    void PressurePlateDeactivated()
    {
        if (jammed)
        {
            return;
        }

        gameObject.GetComponent<MeshRenderer>().material.color = new Color32(79, 79, 79, 255);
        isActivated = false;

        foreach (var forcefield in forcefields)
        {
            forcefield.forcefield.SetActive(forcefield.isActiveOnStart);

        }
    }

    void CheckIfPressureState()
    {
        // Invoke is queued again every frame while the state differs from occupancy, so the first
        // change lands about one delay after the mismatch began.
        if (isActivated && objectsOnPressurePlate.Count == 0)
        {
            Invoke("PressurePlateDeactivated", delayForOff);

        }
        else if (!isActivated && objectsOnPressurePlate.Count > 0)
        {
            Invoke("PressurePlateActivated", delayForOn);

        }
    }

    public void Jam()
    {
        // Deactivates before setting jammed, because the deactivate method returns early once
        // jammed is set.
        PressurePlateDeactivated();

        jammed = true;

        if (!jammedUX)
        {
            jammedUX = Instantiate(Resources.Load("JammedCanvas") as GameObject, transform, false);
        }
    }

    public void UnJam()
    {
        // Nothing is restored here; the next Update reschedules from the current occupancy.
        jammed = false;

        if (jammedUX)
        {
            Destroy(jammedUX);
        }
    }
}
