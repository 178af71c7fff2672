/*
 * Developer toggle that hides or shows this object's UI through its CanvasGroup alpha. Left Shift
 * plus F3 flips the choice and mirrors it to GameManager.isAllUIVisible. Every frame the current
 * choice is reapplied, but only during normal play: not in the intro theme, not after won or
 * baroDied is set, and not while paused.
 */
using UnityEngine;

public class DevTools : MonoBehaviour
{
    public bool hideAllUI;

    private CanvasGroup cg;

    // Start is called before the first frame update
    void Start()
    {
        cg = GetComponent<CanvasGroup>();
    }

    // Update is called once per frame
    void Update()
    {
        // Shift must be held while F3 is pressed in this frame.
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.F3))
        {
            if (hideAllUI == false)
            {
                hideAllUI = true;

                GameManager.instance.isAllUIVisible = false;
            }            
            else if (hideAllUI == true)
            {
                hideAllUI = false;

                GameManager.instance.isAllUIVisible = true;
            }               
        }

        //Main Logic
        if(hideAllUI)
        {
            // Outside normal play, neither branch touches alpha, so the UI keeps its last alpha.
            if(GameManager.instance.currentTheme != GameManager.Theme.Intro_Theme
                && PointSystem.instance.won == false
                && PointSystem.instance.baroDied == false
                && GameManager.instance.isPaused == false)
            {
                HideUI();
            }
                
        }            
        else
        {
            if (GameManager.instance.currentTheme != GameManager.Theme.Intro_Theme
                && PointSystem.instance.won == false
                && PointSystem.instance.baroDied == false
                && GameManager.instance.isPaused == false)
            {
                ShowUI();
            }
                
        }            
    }

    //Functions
    public void HideUI()
    {
        // This changes alpha only, so the hidden UI still takes raycasts and stays interactable.
        cg.alpha = 0;
    }

    public void ShowUI()
    {
        cg.alpha = 1;
    }
}
