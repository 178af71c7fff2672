using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Beside PopulateToolsUI. A tool button that becomes the EventSystem's selection, by controller
/// navigation or by ToolsButton.OnPointerDown, makes its tool the one being placed.
/// </summary>
public class SelectToolsWithController : MonoBehaviour
{
    GameObject lastSelected;

    /// <summary>
    /// Selects the first tool button for controller navigation. The beacon button, still there
    /// until the end of the frame, is skipped.
    /// </summary>
    public void InitTools()
    {
        foreach (ToolsButton button in GetComponentsInChildren<ToolsButton>())
        {
            if (button.toolAsset.type != Tool.ToolTypes.Beacon)
            {
                EventSystem.current.SetSelectedGameObject(button.gameObject);
                return;
            }
        }
    }

    /// <summary>
    /// Acts only when the selection changes to a button of another tool, so a ToolsButton that
    /// follows GameManager.selectedTool changes nothing here.
    /// </summary>
    void Update()
    {
        GameObject selected = EventSystem.current.currentSelectedGameObject;
        if (selected && selected != lastSelected)
        {
            ToolsButton button = selected.GetComponentInChildren<ToolsButton>();
            if (button && button.toolAsset != GameManager.instance.selectedTool)
            {
                GameManager.instance.selectedTool = button.toolAsset;
                GameManager.instance.placing = true;
            }
        }
        lastSelected = selected;
    }
}
