/*
 * Settings panel for the tool last clicked. Start takes GameManager.currentClickedObj and its
 * ToolBase, shows the name, and lets the tool fill the UI through SetUISetting. Every frame the
 * panel is passed back through UpdateUISetting. Slider callbacks store force and delay in this
 * object's public fields. A left click released off any UI deselects the tool, but only after the
 * short Wait has set animationDone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class ToolsSetting : MonoBehaviour
{
    private GameObject tool;
    private string toolName;
    private ToolBase toolScript;

    public Slider powerSlider;
    public TextMeshProUGUI powertext;
    public Slider delaySlider;
    public TextMeshProUGUI delayText;
    public TextMeshProUGUI breakForceText;
    public TextMeshProUGUI textName;

    public float force;
    public float delay;

    bool animationDone;

    void Start()
    {
        tool = GameManager.instance.currentClickedObj;
        toolScript = tool.GetComponent<ToolBase>();
        toolName = toolScript.name;

        textName.text = toolName;

        toolScript.SetUISetting(this);

        // KillWhenClickedSomewhere stays inactive until this 0.1 s wait ends.
        StartCoroutine(Wait());
    }

    void Update()
    {
        toolScript.UpdateUISetting(this);
        KillWhenClickedSomewhere();
    }

    public void DeleteButton()
    {
        toolScript.Delete();
    }

    public void DoneButton()
    {
        GameManager.instance.CloseToolSetting();
        toolScript.DeselectTool();
    }

    public void PowerSlider(float _force)
    {
        force = _force;
    }

    public void DelaySlider(float _delay)
    {
        delay = _delay;
    }

    void KillWhenClickedSomewhere()
    {
        if (GameManager.instance.currentClickedObj && GameManager.instance.selectedTool)
        {
            // Passes unless the clicked object has a WarpZone and the selected tool is also
            // WarpZone.
            if (!GameManager.instance.currentClickedObj.GetComponent<WarpZone>() || GameManager.instance.selectedTool.type != Tool.ToolTypes.WarpZone )
            {
                // IsPointerOverGameObject is true over any UI element, so clicks on the panel
                // itself never deselect.
                if (Input.GetMouseButtonUp(0) && !EventSystem.current.IsPointerOverGameObject() 
                    && animationDone && GameManager.instance.firstPlacement)
                    {
                    toolScript.DeselectTool();
                    }
            }
        }
    }

    IEnumerator Wait()
    {
        yield return new WaitForSeconds(0.1f);
        animationDone = true;
    }

    public void Hover()
    {
        // Stopped by name, matching the string-based StartCoroutine in Exit.
        StopCoroutine("FadeAlpha");
        GetComponent<CanvasGroup>().alpha = 1;
    }

    public void Exit()
    {
        StartCoroutine("FadeAlpha");
    }

    IEnumerator FadeAlpha()
    {
        while (GetComponent<CanvasGroup>().alpha > 0.2)
        {
            // Each frame alpha covers a fraction deltaTime*2 of its gap to 0.2; at 60 fps, 1.0
            // becomes about 0.973.
            GetComponent<CanvasGroup>().alpha = Mathf.Lerp(GetComponent<CanvasGroup>().alpha, 0.2f, Time.deltaTime * 2);

            yield return null;

        }
        yield break;
    }


}
