/*
 * Holds saved progress, the currency balance and the farthest level reached, loaded through
 * SaveLoad on Awake. It also records tool unlocks both on ToolManager and in saved data. The first
 * instance becomes the shared instance; a later copy removes only this component and keeps its
 * GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ProgressManager : MonoBehaviour
{
    public static ProgressManager instance = null;

    [HideInInspector]
    public int metaData;

    [HideInInspector]
    public int farthestLevel = 1;

    Tool randomTool;

    void Awake()
    {
        if (instance == null)
        {
            //set global instance to this script
            instance = this;
        }
        else if (instance != this)
        {
            //destroy this script since a copy is already present
            Destroy(this);
        }

        farthestLevel = SaveLoad.LoadInt("FarthestLevel");

        // A loaded 0 is raised to 1, so farthestLevel is at least 1 after Awake.
        if(farthestLevel == 0)
        {
            farthestLevel = 1;
        }
        
        metaData = SaveLoad.LoadInt("MetaData");
    }

    public void UnlockNewTool(Tool tool)
    {
        // Each unlockable type sets its flag on ToolManager and saves 1 under a matching key;
        // types with no case, such as Beacon and SmallBomb, are ignored.
        switch (tool.type)
        {            

            case Tool.ToolTypes.MediumBomb:
                ToolManager.instance.mediumBomb = true;
                SaveLoad.SaveInt("mediumBomb", 1);
                break;
            case Tool.ToolTypes.LargeBomb:
                ToolManager.instance.largeBomb = true;
                SaveLoad.SaveInt("largeBomb", 1);
                break;
            case Tool.ToolTypes.HotAirBalloon:
                ToolManager.instance.hotAirBalloon = true;
                SaveLoad.SaveInt("hotAirBalloon", 1);
                break;
            case Tool.ToolTypes.Plank_Wood:
                ToolManager.instance.woodPlank = true;
                SaveLoad.SaveInt("woodPlank", 1);
                break;
            case Tool.ToolTypes.Plank_Metal:
                ToolManager.instance.metalPlank = true;
                SaveLoad.SaveInt("metalPlank", 1);
                break;
            case Tool.ToolTypes.Rocket:
                ToolManager.instance.rocket = true;
                SaveLoad.SaveInt("rocket", 1);
                break;
            case Tool.ToolTypes.Grapple:
                ToolManager.instance.grapple = true;
                SaveLoad.SaveInt("grapple", 1);
                break;
            case Tool.ToolTypes.MagnetGrapple:
                ToolManager.instance.magnetGrapple = true;
                SaveLoad.SaveInt("magnetGrapple", 1);
                break;
            case Tool.ToolTypes.FlyingDrone:
                ToolManager.instance.flyingDrone = true;
                SaveLoad.SaveInt("flyingDrone", 1);
                break;
            case Tool.ToolTypes.SupportPole:
                ToolManager.instance.supportPole = true;
                SaveLoad.SaveInt("supportPole", 1);
                break;
            case Tool.ToolTypes.ObjectScaler:
                ToolManager.instance.objectScaler = true;
                SaveLoad.SaveInt("objectScaler", 1);
                break;
            case Tool.ToolTypes.WarpZone:
                ToolManager.instance.warpZone = true;
                SaveLoad.SaveInt("warpZone", 1);
                break;

            default:
                break;
        }
    }

    public void GetRandomTool()
    {
        List<Tool> tools = ToolManager.instance.lockedTools;

        // Random.Range with ints excludes its maximum, so any index from 0 to Count - 1 can be
        // picked; an empty locked list makes the indexing throw.
        randomTool = tools[Random.Range(0, tools.Count)];
    }
}
