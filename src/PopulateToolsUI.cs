/*
 * Fills the tool menu under this object. At start it shows only the beacon icon and selects it,
 * and on the first frame a beacon is active it swaps that icon for one per unlocked tool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class PopulateToolsUI : MonoBehaviour
{
    List<Tool> availTools = new List<Tool>();

    [SerializeField]
    Tool beacon;

    bool once;

    GameObject myBeaconUI;
    void Start()
    {
        availTools = ToolManager.instance.unlockedTools;

        PlaceBeaconUI();
    }

    void Update()
    {
        if(GameManager.instance.isBeaconActive)
        {
            // once makes the swap happen a single time even though the beacon flag stays set.
            if(!once)
            {
                RemoveBeaconUI();

                PopulateMenu();

                once = true;
            }
        }        
    }

    void PopulateMenu()
    {
        foreach (Tool t in availTools)
        {
            GameObject g = Instantiate(t.menuIcon, transform);
            g.GetComponentInChildren<ToolsButton>().toolAsset = t;
        }

        // Controller selection is set up only after all icons exist.
        GetComponent<SelectToolsWithController>().InitTools();
    }

    void PlaceBeaconUI()
    {
        myBeaconUI = Instantiate(beacon.menuIcon, transform);
        myBeaconUI.GetComponentInChildren<ToolsButton>().toolAsset = beacon;
        EventSystem.current.SetSelectedGameObject(myBeaconUI);
    }

    void RemoveBeaconUI()
    {
        Destroy(myBeaconUI);
    }
}
