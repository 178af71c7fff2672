/*
 * Tags a hat prefab with the index used in save and purchase keys.
 */
using UnityEngine;

public class HatsSetup : MonoBehaviour
{
    public int hatIndex;
}
