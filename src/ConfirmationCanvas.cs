using UnityEngine;

/// <summary>
/// Purchase confirmation. Its Yes and No buttons pass the answer to the receiver and close it.
/// </summary>
public class ConfirmationCanvas : MonoBehaviour
{
    [HideInInspector]
    public PurchasableItems receiver;

    public void Yes()
    {
        receiver.SendMessage("Yes");
        Destroy(gameObject);
    }

    public void No()
    {
        receiver.SendMessage("No");
        Destroy(gameObject);
    }
}
