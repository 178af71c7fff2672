/*
 * Pages through matching titles and descriptions arrays in a box. currentTuto is the page index.
 * NextButton and BackButton move it, and InitTutorial shows the texts. Paging past the end
 * minimizes the box, clears the unread state and steps back to the last page. Every frame, Update
 * ties visibility to GameManager.isAllUIVisible and the background and animator to the unread
 * state.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class TutorialBox : MonoBehaviour
{

    [SerializeField] TextMeshProUGUI titleUi;
    [SerializeField] TextMeshProUGUI descriptionUi;
    [SerializeField] GameObject tutorialBox;
    [SerializeField] Image bkg;
    [SerializeField] Animator animator;

    [SerializeField] string[] titles;
    [SerializeField] string[] descriptions;

    int length;
    int currentTuto;

    bool unreadMessage = true;

    void Start()
    {
        currentTuto = 0;
        // The page count comes from titles, so a non-empty descriptions array must be at least as
        // long.
        length = titles.Length;
        InitTutorial();

        // When tutorials are off the box starts hidden, but unreadMessage stays true.
        if (!Options.isTutorialsOn)
        {
            MinimizeTutorial();
        }
    }


    void Update()
    {
        if (!GameManager.instance.isAllUIVisible)
        {
            GetComponent<CanvasGroup>().alpha = 0;
        }
        else
        {
            GetComponent<CanvasGroup>().alpha = 1;
        }


        if (unreadMessage)
        {
            // Unread uses a fully opaque background; read uses alpha 120 of 255.
            bkg.color = new Color32(255, 110, 0, 255);
            animator.SetBool("unread", true);
        }
        else
        {
            bkg.color = new Color32(255, 110, 0, 120);
            animator.SetBool("unread", false);
        }
    }

    void InitTutorial()
    {
        // With 3 titles, Next from page 2 gives 3, which is more than 2, so the box closes and the
        // index returns to 2.
        if (currentTuto > length - 1)
        {
            MinimizeTutorial();
            unreadMessage = false;
            currentTuto--;
        }
        else
        {
            // Empty arrays leave the current text unchanged instead of indexing into them.
            if (titles.Length != 0)
            {
                titleUi.text = titles[currentTuto];
            }
            if (descriptions.Length != 0)
            {
                descriptionUi.text = descriptions[currentTuto];
            }
        }

    }
    public void NextButton()
    {
        if (currentTuto < length)
        {
            currentTuto++;
            InitTutorial();
        }
        else
        {
            InitTutorial();
        }
    }

    public void DontShowAgain(bool hide)
    {
        if (!hide)
        {
            // Saves 1 when tutorials stay on and 0 when the player hides them.
            SaveLoad.SaveInt("tutorialsToggle", 1);
            Options.isTutorialsOn = true;
        }
        else
        {
            SaveLoad.SaveInt("tutorialsToggle", 0);
            Options.isTutorialsOn = false;

        }

    }

    public void BackButton()
    {
        // Page 0 is the lower bound; Back does nothing there.
        if (currentTuto > 0)
        {
            currentTuto--;
            InitTutorial();
        }
    }

    public void MinimizeTutorial()
    {
        tutorialBox.SetActive(false);

    }

    public void ShowTutorial()
    {
        tutorialBox.SetActive(true);
        unreadMessage = false;
    }



}
