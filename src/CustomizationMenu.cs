/*
 * Replaces the hat under the socket with a new instance of the given prefab and saves its index
 * under hatID.
 */
using UnityEngine;

public class CustomizationMenu : MonoBehaviour
{
    [SerializeField] private Transform hatSocket;

    private GameObject lastHat;

    public void ChangeHat(GameObject _hatPrefab)
    {
        if(lastHat != null)
        {
            Destroy(lastHat);
        }
        else
        {
            // On the first swap, the hat already in the socket (its first child) is removed
            // instead.
            Destroy(hatSocket.GetChild(0).gameObject);
        }

        lastHat = Instantiate(_hatPrefab, hatSocket);

        //Save new Hat
        SaveLoad.SaveInt("hatID", lastHat.GetComponent<HatsSetup>().hatIndex);
    }
}
