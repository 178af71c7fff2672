/*
 * Keeps one counter per tool type in a single instance; AddToolToList and RemoveToolFromList both
 * go through Count with +1 or -1, so each counter equals that type's adds minus its removes.
 */
using UnityEngine;

/// <summary>
/// Counts the enabled placed tools of each type. ToolBase adds a tool when it is enabled and
/// removes it when it is disabled.
/// </summary>
public class ToolAmountTracker : MonoBehaviour
{
    public static ToolAmountTracker instance = null;

    [HideInInspector] public int smallBombAmount;
    [HideInInspector] public int mediumBombAmount;
    [HideInInspector] public int largeBombAmount;
    [HideInInspector] public int habAmount;
    [HideInInspector] public int grappleAmount;
    [HideInInspector] public int supportAmount;
    [HideInInspector] public int warpZoneAmount;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            // A second copy destroys only this component, not its GameObject, and instance keeps
            // pointing at the first.
            Destroy(this);
        }
    }

    public void AddToolToList(Tool.ToolTypes type)
    {
        Count(type, 1);
    }

    public void RemoveToolFromList(Tool.ToolTypes type)
    {
        Count(type, -1);
    }

    /// <summary>
    /// A type with no case here, such as Beacon, changes no counter.
    /// </summary>
    void Count(Tool.ToolTypes type, int value)
    {
        switch (type)
        {
            // An add then a remove of a SmallBomb brings smallBombAmount back to its earlier
            // value, for example 2 to 3 and back to 2.
            case Tool.ToolTypes.SmallBomb:
                smallBombAmount += value;
                break;
            case Tool.ToolTypes.MediumBomb:
                mediumBombAmount += value;
                break;
            case Tool.ToolTypes.LargeBomb:
                largeBombAmount += value;
                break;
            case Tool.ToolTypes.HotAirBalloon:
                habAmount += value;
                break;
            case Tool.ToolTypes.Grapple:
                grappleAmount += value;
                break;
            case Tool.ToolTypes.SupportPole:
                supportAmount += value;
                break;
            case Tool.ToolTypes.WarpZone:
                warpZoneAmount += value;
                break;
        }
    }
}
