/*
 * Drives the main camera's depth of field, found once in Awake, toward a growing near blur while
 * DepthOfFieldFadeIn keeps being called.
 */
using UnityStandardAssets.CinematicEffects;
using UnityEngine;

public class CameraEffectsManager : MonoBehaviour
{
    private DepthOfField dof;
    private float nearBlur = 0;

    private void Awake()
    {
        dof = Camera.main.GetComponent<DepthOfField>();   
    }

    public void DepthOfFieldFadeIn()
    {
        if (nearBlur <= 40)
        {
            dof.focus.transform = null;
            dof.focus.focusPlane = 345;
            dof.focus.range = 0;
            // At 60 fps each call adds 1, so blur passes 40 after about 41 frames.
            nearBlur += Time.deltaTime * 60;
            dof.focus.nearBlurRadius = nearBlur;
        }
    }
}
