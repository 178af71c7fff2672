/*
 * Spawns the hat prefab picked by the saved "hatID" index as a child of the hat socket when the
 * object wakes.
 */
using UnityEngine;

public class CharacterSetup : MonoBehaviour
{
    [SerializeField]
    private Transform hatSocket;
    [SerializeField]
    private GameObject[] hatsPrefabs;

    private void Awake()
    {
        LoadHat();
    }

    private void LoadHat()
    {
       int indexHatID = SaveLoad.LoadInt("hatID");
       Instantiate(hatsPrefabs[indexHatID], hatSocket, false);
    }
}
