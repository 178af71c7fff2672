/*
 * Hands the inspector version string to ChangeVersion during Awake.
 */
using UnityEngine;

public class SetVersion : MonoBehaviour
{
    public string version;

    private void Awake()
    {
        ChangeVersion.version = version;
    }
}
