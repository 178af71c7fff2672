using UnityEngine;
using TMPro;

/// <summary>
/// On the "Canvas_Spending" resource: shows the tools spent (-1) or given back (+1), then removes
/// itself.
/// </summary>
public class SpendingUI : MonoBehaviour
{
    [HideInInspector]
    public int itemAmount;
    public float lifeTime = 1f;

    void Start()
    {
        GetComponentInChildren<TextMeshProUGUI>().text = itemAmount.ToString("+0;-0");
        Destroy(gameObject, lifeTime);
    }
}
