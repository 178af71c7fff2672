/*
 * Steps through a bomb tutorial as a state machine read each frame. Update uses currentStep to
 * pick a check: tool selected, front structure hit, undo done, right structure hit. A met check
 * schedules ChangeStep one second later, and the IsInvoking guard keeps only one call pending.
 * ChangeStep advances the step and shows its text while stepTutorial has more entries; otherwise
 * it schedules Completed, which reports the win to PointSystem. Undo is subscribed to
 * UndoManager.Undoing only while enabled. The canvas group appears once a crate is opened and
 * hides after the win.
 */
using UnityEngine;
using TMPro;

public class SmallbombTutorialLevel : MonoBehaviour
{
    [TextArea(3, 10)]
    public string[] stepTutorial;

    public AudioClip successSFX;

    public TextMeshProUGUI textToChange;

    public GameObject radiusToBlow;
    public GameObject radiustoBlow2;

    public TriggerDetectionLevel1 triggerScript1;
    public TriggerDetectionLevel1 triggerScript2;

    public GameObject undoArrow;

    int currentStep;

    bool undid;

    GameObject nextLevelButton;

    bool finished;

    void Start()
    {
        GetComponent<CanvasGroup>().alpha = 0;

        // The button is the first child of the found manager; Update hides it every frame so this
        // tutorial decides when the level ends.
        nextLevelButton = GameObject.Find("NewTool Level Manager").transform.GetChild(0).gameObject;

        currentStep = 0;
    }


    void Update()
    {
        nextLevelButton.SetActive(false);

        // Alpha is left unchanged while no crate is open and the level is not won.
        if (PointSystem.instance.crateOpened && !PointSystem.instance.won)
        {
            GetComponent<CanvasGroup>().alpha = 1;
        }
        else if (PointSystem.instance.won)
        {
            GetComponent<CanvasGroup>().alpha = 0;
        }

        switch (currentStep)
        {
            case 0:
                SelectTool();
                break;
            case 1:
                DestroyStructureFront();
                break;
            case 2:
                Undoing();
                break;
            case 3:
                DestroyStructureRight();
                break;
            default:
                break;
        }

    }

    void SelectTool()
    {
        if (GameManager.instance.placing && !IsInvoking("ChangeStep"))
        {
            Invoke("ChangeStep", 1);
        }
    }
    void DestroyStructureFront()
    {
        if (!radiusToBlow.activeInHierarchy)
        {
            radiusToBlow.SetActive(true);
        }

        if (triggerScript1.good && !IsInvoking("ChangeStep"))
        {
            Invoke("ChangeStep", 1);
        }
    }
    void Undoing()
    {
        if (!undoArrow.activeInHierarchy)
        {
            undoArrow.SetActive(true);
        }
        // The front blast radius is switched off on every frame of step 2.
        radiusToBlow.SetActive(false);
        //undo
        if (undid)
        {
            undoArrow.SetActive(false);
            if (!IsInvoking("ChangeStep")) { Invoke("ChangeStep", 1); }
        }
    }
    void DestroyStructureRight()
    {
        if (!radiustoBlow2.activeInHierarchy)
        {
            radiustoBlow2.SetActive(true);
        }

        if (triggerScript2.good && !IsInvoking("ChangeStep"))
        {
            Invoke("ChangeStep", 1);
        }
    }

    void ChangeStep()
    {
        // With 4 texts, steps 1 to 3 each show their text; at step 3 the test 4 > 4 fails and
        // Completed is scheduled instead.
        if (stepTutorial.Length > currentStep + 1)
        {
            currentStep++;
            textToChange.text = stepTutorial[currentStep];
            AudioManager.instance.PlaySound(successSFX);

        }
        else if (!IsInvoking("Completed"))
        {
            Invoke("Completed", 1);
        }

    }

    void Completed()
    {
        if (!finished)
        {
            // Moving past step 3 sends Update's switch to default, so no more checks run.
            currentStep++;
            radiustoBlow2.SetActive(false);
            GameManager.instance.hideNeededCanvas = false;
            PointSystem.instance.unlocking = false;
            PointSystem.instance.Win();
            finished = true;
        }
        // The finished flag only guards the setup above; this Win call runs on each Completed
        // call.
        PointSystem.instance.Win();
        print("FINISHED WIN");
    }

    void OnEnable()
    {
        UndoManager.Undoing += Undo;
    }

    void OnDisable()
    {
        UndoManager.Undoing -= Undo;
    }

    public virtual void Undo()
    {
        // Undos made in any step other than 2 are ignored.
        if (currentStep == 2) { undid = true; }
    }

}
