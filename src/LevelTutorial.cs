/*
 * Runs a three-phase tutorial: move, then rotate, then zoom. In the move phase this trigger object
 * jumps to each target in turn, and a Player entering it shows the next one. After the last
 * target, FinishMoveSequence opens the rotate phase. Holding the right mouse button for over 1.5 s
 * ends rotation, and zoom starts 1 s later. Zoom input for over 0.1 s schedules
 * FinishZoomSequence, which leads to Win one second after. The rotate and zoom phases share the
 * time field, which is reset to 0 when each one ends.
 */
using UnityEngine;

public class LevelTutorial : MonoBehaviour
{
    public GameObject[] moveTargets;

    public AudioClip touchedSFX;
    public AudioClip successSFX;

    public GameObject movePanel;
    public GameObject rotatePanel;
    public GameObject zoomPanel;

    int currentTarget;

    bool moveTutoInitiated;
    bool rotateTutoInitiated;
    bool zoomTutoInitiated;

    float time = 0;

    void Awake()
    {
        // All targets start hidden so that only the one chosen by InitSequence or ChangeTarget is
        // visible.
        foreach (var item in moveTargets)
        {
            item.SetActive(false);
        }
    }

    void Start()
    {
        InitSequence();
    }


    void InitSequence()
    {
        moveTutoInitiated = true;

        currentTarget = 0;
        // moveTargets needs at least one element, since index 0 is used directly.
        moveTargets[currentTarget].gameObject.SetActive(true);
        // Takes the target's x and z but keeps this object's own height.
        transform.position = new Vector3(moveTargets[currentTarget].transform.position.x, transform.position.y, moveTargets[currentTarget].transform.position.z);
    }

    void OnTriggerEnter(Collider other)
    {
        // Once moveTutoInitiated is false, further Player touches do nothing.
        if (other.tag == "Player" && moveTutoInitiated)
        {
            ChangeTarget();
            AudioManager.instance.PlaySound(touchedSFX);
            print("Touched, next one!");
        }
    }

    void ChangeTarget()
    {
        moveTargets[currentTarget].gameObject.SetActive(false);

        currentTarget++;

        // With 3 targets, the third touch makes currentTarget 3, which fails 3 < 3 and ends the
        // move phase.
        if (currentTarget < moveTargets.Length)
        {
            moveTargets[currentTarget].gameObject.SetActive(true);
            transform.position = new Vector3(moveTargets[currentTarget].transform.position.x, transform.position.y, moveTargets[currentTarget].transform.position.z);
        }
        else
        {
            movePanel.SetActive(false);
            // The rotate phase starts 1 s after the last target is touched; touches until then
            // are ignored.
            moveTutoInitiated = false;
            Invoke("FinishMoveSequence", 1);
        }
    }

    void FinishMoveSequence()
    {
        AudioManager.instance.PlaySound(successSFX);
        moveTutoInitiated = false;
        RotateSequence();
    }
    void FinishRotateSequence()
    {
        AudioManager.instance.PlaySound(successSFX);
        rotateTutoInitiated = false;
        rotatePanel.SetActive(false);
        Invoke("ZoomSequence", 1);
    }
    void RotateSequence()
    {
        rotateTutoInitiated = true;
        rotatePanel.SetActive(true);       
    }
    void ZoomSequence()
    {
        zoomTutoInitiated = true;
        zoomPanel.SetActive(true);
        // The rotate flag and panel are cleared again here, though FinishRotateSequence already
        // did so.
        rotateTutoInitiated = false;
        rotatePanel.SetActive(false);
        
    }

    void Update()
    {
        if(rotateTutoInitiated && Input.GetMouseButton(1))
        {
            // Time is added only on frames where the button is held; releasing pauses the count
            // but doesn't reset it.
            time += Time.deltaTime;
            if (time > 1.5f) { FinishRotateSequence(); time = 0; }
        }

        if (zoomTutoInitiated)
        {
            // Any nonzero Zoom axis value counts, in either direction.
            if (Input.GetAxis("Zoom") > 0 || Input.GetAxis("Zoom") < 0)
            {
                time += Time.deltaTime;
                // Clearing zoomTutoInitiated stops further frames from scheduling
                // FinishZoomSequence a second time.
                if (time > 0.1f) { Invoke("FinishZoomSequence", 1); time = 0; zoomTutoInitiated = false; }
            }
        }
    }

    void FinishZoomSequence()
    {
        AudioManager.instance.PlaySound(successSFX);
        zoomPanel.SetActive(false);
        Invoke("Win", 1);
    }

    void Win()
    {
        // Stores the "PlayedTutorial" key so the tutorial is recorded as played.
        SaveLoad.SaveString("PlayedTutorial", "played");
        GameManager.instance.hideNeededCanvas = false;
        PointSystem.instance.unlocking = false;
        PointSystem.instance.Win();
    }
}
