/*
 * Serializable wrapper so a whole array of LocalizationItem entries can be deserialized together.
 */
using UnityEngine;

[System.Serializable]
public class LocalizationData
{
    public LocalizationItem[] items;
}
