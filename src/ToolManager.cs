/*
 * Keeps a single ToolManager that sorts the fourteen Tool fields into locked and unlocked lists.
 * Awake registers the static instance and calls InitTools. InitTools first reads one saved 0/1
 * flag per tool through SaveLoad into the progress booleans. It then walks the Tool fields in a
 * fixed order and puts each one into one of the two lists according to its flag. With debugging
 * on, a fixed set of six tools is unlocked instead, and the saved flags do not affect the lists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ToolManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first ToolManager to wake; a later one destroys its own component, and this field
    /// keeps pointing at the first.
    /// </summary>
    public static ToolManager instance = null;
    /// <summary>
    /// When ticked in the inspector, InitTools ignores progress and unlocks a fixed debug set.
    /// </summary>
    [SerializeField]
    private bool debugging;

    //Tools
    /// <summary>
    /// Each Tool field pairs with the progress bool in the same position: sb with smallBomb,
    /// through ffw with forcefieldWall.
    /// </summary>
    public Tool sb;
    public Tool mb;
    public Tool lb;
    public Tool hab;
    public Tool wp;
    public Tool mp;
    public Tool r;
    public Tool g;
    public Tool mg;
    public Tool fd;
    public Tool sp;
    public Tool oS;
    public Tool wZ;
    public Tool ffw;

    //Progress
    [Header("Progress on tool (locked or unlocked)")]
    public bool smallBomb = true;
    /// <summary>
    /// These start false and are overwritten by InitTools from saved progress; smallBomb has no
    /// saved key, so it keeps its inspector value.
    /// </summary>
    public bool mediumBomb;
    public bool largeBomb;
    public bool hotAirBalloon;
    public bool woodPlank;
    public bool metalPlank;
    public bool rocket;
    public bool grapple;
    public bool magnetGrapple;
    public bool flyingDrone;
    public bool supportPole;
    public bool objectScaler;
    public bool warpZone;
    public bool forcefieldWall;

    //Lists
    public List<Tool> lockedTools = new List<Tool>();
    /// <summary>
    /// Both lists are cleared and refilled on every InitTools call, so calling it again after
    /// loading does not duplicate entries. Outside debugging, each Tool field lands in exactly one
    /// of them.
    /// </summary>
    public List<Tool> unlockedTools = new List<Tool>();

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(this);
        }

        // Running InitTools from Awake fills the lists before the Start methods of scripts in the
        // loaded scene run.
        InitTools();
    }


    //Initializes tools.
    //Places tools into the lockedTools or unlcokedTools lists.
    //This should be done when loading, as loading is the only way to unlock tools.
    public void InitTools()
    {
        lockedTools.Clear();
        unlockedTools.Clear();

        // Every tool flag follows the same rule: a saved 1 unlocks, a saved 0 locks, and any other
        // stored number leaves the current field value as it is. A missing key reads as 0, so a
        // tool that was never saved becomes locked. For example, with no "rocket" key, rocket
        // becomes false and, outside debugging, r goes into lockedTools.
        switch (SaveLoad.LoadInt("mediumBomb"))
        {
            case 0:
                mediumBomb = false;
                break;
            case 1:
                mediumBomb = true;
                break;
            default:
                break;
        }

        switch (SaveLoad.LoadInt("largeBomb"))
        {
            case 0:
                largeBomb = false;
                break;
            case 1:
                largeBomb = true;
                break;
            default:
                break;
        }

        switch (SaveLoad.LoadInt("hotAirBalloon"))
        {
            case 0:
                hotAirBalloon = false;
                break;
            case 1:
                hotAirBalloon = true;
                break;
            default:
                break;
        }

        switch (SaveLoad.LoadInt("woodPlank"))
        {
            case 0:
                woodPlank = false;
                break;
            case 1:
                woodPlank = true;
                break;
            default:
                break;
        }

        switch (SaveLoad.LoadInt("metalPlank"))
        {
            case 0:
                metalPlank = false;
                break;
            case 1:
                metalPlank = true;
                break;
            default:
                break;
        }

        switch (SaveLoad.LoadInt("rocket"))
        {
            case 0:
                rocket = false;
                break;
            case 1:
                rocket = true;
                break;
            default:
                break;
        }

        switch (SaveLoad.LoadInt("grapple"))
        {
            case 0:
                grapple = false;
                break;
            case 1:
                grapple = true;
                break;
            default:
                break;
        }

        switch (SaveLoad.LoadInt("magnetGrapple"))
        {
            case 0:
                magnetGrapple = false;
                break;
            case 1:
                magnetGrapple = true;
                break;
            default:
                break;
        }

        switch (SaveLoad.LoadInt("flyingDrone"))
        {
            case 0:
                flyingDrone = false;
                break;
            case 1:
                flyingDrone = true;
                break;
            default:
                break;
        }

        switch (SaveLoad.LoadInt("supportPole"))
        {
            case 0:
                supportPole = false;
                break;
            case 1:
                supportPole = true;
                break;
            default:
                break;
        }

        switch (SaveLoad.LoadInt("objectScaler"))
        {
            case 0:
                objectScaler = false;
                break;
            case 1:
                objectScaler = true;
                break;
            default:
                break;
        }

        switch (SaveLoad.LoadInt("warpZone"))
        {
            case 0:
                warpZone = false;
                break;
            case 1:
                warpZone = true;
                break;
            default:
                break;
        }

        switch (SaveLoad.LoadInt("forcefieldWall"))
        {
            case 0:
                forcefieldWall = false;
                break;
            case 1:
                forcefieldWall = true;
                break;
            default:
                break;
        }


        // The order of the Add calls sets the list order, so unlockedTools runs from sb through
        // ffw and skips locked tools. With only mediumBomb and rocket saved as 1 and smallBomb
        // left true, unlockedTools is sb, mb, r and lockedTools holds the other eleven tools.
        if (debugging != true)
        {
            if (smallBomb == true)
            {
                unlockedTools.Add(sb);
            }
            else
            {
                lockedTools.Add(sb);
            }

            if (mediumBomb == true)
            {
                unlockedTools.Add(mb);
            }
            else
            {
                lockedTools.Add(mb);
            }

            if (largeBomb == true)
            {
                unlockedTools.Add(lb);
            }
            else
            {
                lockedTools.Add(lb);
            }

            if (hotAirBalloon == true)
            {
                unlockedTools.Add(hab);
            }
            else
            {
                lockedTools.Add(hab);
            }

            if (woodPlank == true)
            {
                unlockedTools.Add(wp);
            }
            else
            {
                lockedTools.Add(wp);
            }

            if (metalPlank == true)
            {
                unlockedTools.Add(mp);
            }
            else
            {
                lockedTools.Add(mp);
            }

            if (rocket == true)
            {
                unlockedTools.Add(r);
            }
            else
            {
                lockedTools.Add(r);
            }

            if (grapple == true)
            {
                unlockedTools.Add(g);
            }
            else
            {
                lockedTools.Add(g);
            }

            if (magnetGrapple == true)
            {
                unlockedTools.Add(mg);
            }
            else
            {
                lockedTools.Add(mg);
            }

            if (flyingDrone == true)
            {
                unlockedTools.Add(fd);
            }
            else
            {
                lockedTools.Add(fd);
            }

            if (supportPole == true)
            {
                unlockedTools.Add(sp);
            }
            else
            {
                lockedTools.Add(sp);
            }

            if (objectScaler == true)
            {
                unlockedTools.Add(oS);
            }
            else
            {
                lockedTools.Add(oS);
            }

            if (warpZone == true)
            {
                unlockedTools.Add(wZ);
            }
            else
            {
                lockedTools.Add(wZ);
            }

            if (forcefieldWall == true)
            {
                unlockedTools.Add(ffw);
            }
            else
            {
                lockedTools.Add(ffw);
            }
        }
        else  //if debugging == true
        {
            // Debug set: these six tools are unlocked in this order whatever the saved flags say.
            // lockedTools stays empty, so the other eight tools appear in neither list.
            unlockedTools.Add(sb);
            unlockedTools.Add(mb);
            unlockedTools.Add(wZ);
            unlockedTools.Add(g);
            unlockedTools.Add(hab);
            unlockedTools.Add(sp);
        }
    }
}
