/*
 * Every frame, the material's emission and, in the P1Night theme, the light switch between a
 * red-orange and a blue colour, depending on whether PointSystem reports any red on the ground.
 */
using UnityEngine;

public class BeaconEmissive : MonoBehaviour
{
    [SerializeField] private Material mat;
    [SerializeField] private Light light;

    private void Update()
    {
        if (PointSystem.instance.redOnGround > 0) //red
        {
             // The colour components exceed 1, so the emission is HDR and brighter than plain
             // white.
             mat.SetColor("_EmissionColor", new Color(7.04f, 0.72f, 0.31f));
            if (GameManager.instance.currentTheme == Theme.P1Night)
            {
                light.enabled = true;
                light.color = new Color(7.04f, 0.72f, 0.31f);
            }
        } else //blue
        {
            mat.SetColor("_EmissionColor", new Color(0.8f, 4.4f, 7.04f));
            if (GameManager.instance.currentTheme == Theme.P1Night)
            {
                light.enabled = true;
                light.color = new Color(0.8f, 4.4f, 7.04f);
            }
        }
    }
}
