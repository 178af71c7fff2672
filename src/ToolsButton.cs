/*
 * Drives one toolbar button for a Tool asset. Start looks up the shared tooltip UI by object name
 * and caches the asset's texts. If the tool is the SmallBomb, it also becomes GameManager's
 * selected tool. Each frame Update reads the remaining count for the tool type from PointSystem
 * and prints it. It disables the button at zero and keeps the event system's selection on the
 * button whose tool is selected. The pointer handlers fill, place and show the shared tooltip
 * panel and put it back on exit.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class ToolsButton : MonoBehaviour
{

    [HideInInspector] public int amount;
    public Tool toolAsset;

    GameObject es;
    CanvasGroup canvas;
    GameObject panel;
    TextMeshProUGUI toolName;
    TextMeshProUGUI toolInfo;
    /// <summary>
    /// For Beacon buttons this is not reassigned in Start, so only the Inspector value is used, and
    /// a missing one skips the count display.
    /// </summary>
    public TextMeshProUGUI toolAmount;
    TextMeshProUGUI toolInput;
    Image toolElectrical;
    Vector2 panelPos;
    string myName;
    string myInfo;
    string myFunction;
    string myInput;
    bool myElectrical;
    bool holding = false;
    float timer = 0f;

    // Start is called before the first frame update
    void Start()
    {
        canvas = GameObject.Find("Canvas Tool Info").GetComponent<CanvasGroup>();
        panel = GameObject.Find("Panel_Tool_Info");
        toolName = GameObject.Find("_Tool Name").GetComponent<TextMeshProUGUI>();
        toolInfo = GameObject.Find("_Tool Info").GetComponent<TextMeshProUGUI>();
        toolInput = GameObject.Find("_Tool Inputs").GetComponent<TextMeshProUGUI>();
        toolElectrical = GameObject.Find("_Tool function").GetComponent<Image>();

        // Non-beacon buttons use the first TextMeshPro text found under their parent.
        if (toolAsset.type != Tool.ToolTypes.Beacon) { toolAmount = transform.parent.GetComponentInChildren<TextMeshProUGUI>(); }

        es = GameObject.Find("EventSystem");

        canvas.alpha = 0;

        myName = toolAsset.iconName;
        myInfo = toolAsset.description;
        myInput = toolAsset.tooltip;
        myElectrical = toolAsset.electrical;
        // The panel's starting position is kept for the y used on hover and for the reset on exit.
        panelPos = panel.GetComponent<RectTransform>().position;

        if (toolAsset.type == Tool.ToolTypes.SmallBomb) { GameManager.instance.selectedTool = toolAsset; }
    }



    // Update is called once per frame
    void Update()
    {
        switch (toolAsset.type)
        {
            // For None, amount keeps its default 0, so the button stays non-interactable.
            case Tool.ToolTypes.None:
                break;
            case Tool.ToolTypes.Beacon:
                amount = PointSystem.instance.beaconAmount;
                break;
            // All three bomb sizes share one bombsAmount count.
            case Tool.ToolTypes.SmallBomb:
                amount = PointSystem.instance.bombsAmount;
                break;
            case Tool.ToolTypes.MediumBomb:
                amount = PointSystem.instance.bombsAmount;
                break;
            case Tool.ToolTypes.LargeBomb:
                amount = PointSystem.instance.bombsAmount;
                break;
            case Tool.ToolTypes.HotAirBalloon:
                amount = PointSystem.instance.habAmount;
                break;
            case Tool.ToolTypes.Grapple:
                amount = PointSystem.instance.grappleAmount;
                break;
            case Tool.ToolTypes.SupportPole:
                amount = PointSystem.instance.supportAmount;
                break;
            case Tool.ToolTypes.ObjectScaler:
                amount = PointSystem.instance.scalerAmount;
                break;
            case Tool.ToolTypes.WarpZone:
                amount = PointSystem.instance.warpAmount;
                break;
            default:
                break;
        }

        if (toolAmount)
        {
            // A count of 99 or more, e.g. 150, shows "-", while 5 shows "5".
            if (amount >= 99) { toolAmount.text = "-"; }
            else { toolAmount.text = amount.ToString(); }
        }

        if (amount == 0)
        {
            // The tool is deselected only when firstPlacement is set; otherwise it stays selected
            // even though its button is disabled.
            if (GameManager.instance.selectedTool == toolAsset && GameManager.instance.firstPlacement)
            {
                GameManager.instance.selectedTool = null;
                EventSystem.current.SetSelectedGameObject(null);
            }
            gameObject.GetComponent<Button>().interactable = false;
        }
        else
        {
            gameObject.GetComponent<Button>().interactable = true;
        }

        // Reapplied every frame, so the highlight follows GameManager.selectedTool even after
        // clicks elsewhere.
        if (GameManager.instance.selectedTool == toolAsset) { es.GetComponent<EventSystem>().SetSelectedGameObject(gameObject); }
    }

    public void OnPointerDown()
    {
        // A disabled button never takes the selection.
        if (gameObject.GetComponent<Button>().interactable)
        {
            es.GetComponent<EventSystem>().SetSelectedGameObject(gameObject);
        }
    }

    public void OnPointerEnter()
    {
        canvas.alpha = 1;
        // Beacon buttons show the panel 150 units above themselves; others align it horizontally
        // and keep its original height.
        if (!gameObject.name.Contains("Beacon"))
        {
            panel.GetComponent<RectTransform>().position = new Vector2(GetComponent<RectTransform>().position.x, panelPos.y);
        }
        else
        {
            panel.GetComponent<RectTransform>().position = new Vector2(GetComponent<RectTransform>().position.x, GetComponent<RectTransform>().position.y + 150);
        }
        toolName.text = myName;
        toolInfo.text = myInfo;
        toolInput.text = myInput;
        // The electrical icon is shown only for tools marked electrical.
        toolElectrical.enabled = myElectrical;
    }

    public void OnPointerExit()
    {
        canvas.alpha = 0;
        panel.GetComponent<RectTransform>().position = panelPos;
    }

}
