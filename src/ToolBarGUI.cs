/*
 * Sets up the tool bar when the level starts. Children 0 to 5 are the bomb, warp, grapple, hab,
 * support and scaler slots, in that order. Each slot with a positive starting amount from
 * PointSystem is shown with its count. After the first frame ends, a P1Day theme hides all six
 * slots again.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ToolBarGUI : MonoBehaviour
{
    void Start()
    {
        PopulateMenu();
        StartCoroutine(CheckTheme());
    }

    void PopulateMenu()
    {
        // A count of zero or less leaves the slot as it was.
        if(PointSystem.instance.initBombsAmount > 0)
        {
            GameObject bomb = transform.GetChild(0).gameObject;
            bomb.SetActive(true);
            bomb.GetComponentInChildren<TextMeshProUGUI>().text = PointSystem.instance.initBombsAmount.ToString();
        }
        if (PointSystem.instance.initWarpAmount > 0)
        {
            GameObject warp = transform.GetChild(1).gameObject;
            warp.SetActive(true);
            warp.GetComponentInChildren<TextMeshProUGUI>().text = PointSystem.instance.initWarpAmount.ToString();
        }
        if (PointSystem.instance.initGrappleAmount > 0)
        {
            GameObject grapple = transform.GetChild(2).gameObject;
            grapple.SetActive(true);
            grapple.GetComponentInChildren<TextMeshProUGUI>().text = PointSystem.instance.initGrappleAmount.ToString();
        }
        if (PointSystem.instance.initHabAmount > 0)
        {
            GameObject hab = transform.GetChild(3).gameObject;
            hab.SetActive(true);
            hab.GetComponentInChildren<TextMeshProUGUI>().text = PointSystem.instance.initHabAmount.ToString();
        }
        if (PointSystem.instance.initSupportAmount > 0)
        {
            GameObject support = transform.GetChild(4).gameObject;
            support.SetActive(true);
            support.GetComponentInChildren<TextMeshProUGUI>().text = PointSystem.instance.initSupportAmount.ToString();
        }
        if (PointSystem.instance.initScalerAmount > 0)
        {
            GameObject scaler = transform.GetChild(5).gameObject;
            scaler.SetActive(true);
            scaler.GetComponentInChildren<TextMeshProUGUI>().text = PointSystem.instance.initScalerAmount.ToString();
        }
    }

    /// <summary>
    /// Waiting for the end of the frame lets every Start method of that frame run first, including
    /// the one in ThemeForLevel that sets currentTheme.
    /// </summary>
    IEnumerator CheckTheme()
    {
        yield return new WaitForEndOfFrame();
        if(GameManager.instance.currentTheme == Theme.P1Day)
        {
            UnpopulateTools();
        }
    }

    /// <summary>
    /// Hides all six slots, whatever their counts.
    /// </summary>
    void UnpopulateTools()
    {
        GameObject bomb = transform.GetChild(0).gameObject;
        bomb.SetActive(false);
        GameObject warp = transform.GetChild(1).gameObject;
        warp.SetActive(false);
        GameObject grapple = transform.GetChild(2).gameObject;
        grapple.SetActive(false);
        GameObject hab = transform.GetChild(3).gameObject;
        hab.SetActive(false);
        GameObject support = transform.GetChild(4).gameObject;
        support.SetActive(false);
        GameObject scaler = transform.GetChild(5).gameObject;
        scaler.SetActive(false);
    }
}
