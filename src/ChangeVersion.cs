/*
 * Copies the shared static version string into whichever Text or TextMeshProUGUI component sits on
 * this object at start.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ChangeVersion : MonoBehaviour
{
    /// <summary>
    /// Static, so SetVersion can fill it in Awake before any Start reads it.
    /// </summary>
    public static string version;

    void Start()
    {
        if (GetComponent<Text>())
        {
            Text text = GetComponent<Text>();

            text.text = version;
        }

        if (GetComponent<TextMeshProUGUI>())
        {
            TextMeshProUGUI textMeshPro = GetComponent<TextMeshProUGUI>();

            textMeshPro.text = version;
        }

    }
}
