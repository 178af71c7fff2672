/*
 * The mug's fill state lives only in the coffee mesh's active flag, which is read and toggled
 * here.
 */
using UnityEngine;

public class CoffeMug : MonoBehaviour
{
    [SerializeField] private GameObject coffeeMesh;

    public bool isFilled
    {
        get
        {
            return coffeeMesh.activeSelf;
        }
    }

    public void SetMugFilled(bool state)
    {
        coffeeMesh.SetActive(state);
    }
}
