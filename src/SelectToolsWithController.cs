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
    /// Acts when the selection changes to a tool button while the game UI is shown and no placed
    /// tool is clicked (a clicked tool's ToolsButton follows GameManager.selectedTool).
    /// </summary>
    void Update()
    {
        if (GameManager.instance.isAllUIVisible && !GameManager.instance.clicked)
        {
            GameObject selected = EventSystem.current.currentSelectedGameObject;
            if (selected && selected != lastSelected && selected.GetComponentInChildren<ToolsButton>())
            {
                GameManager.instance.selectedTool = selected.GetComponentInChildren<ToolsButton>().toolAsset;
                GameManager.instance.placing = true;
            }
            lastSelected = selected;
        }
    }
}
