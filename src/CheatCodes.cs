using UnityEngine;

/// <summary>
/// PlayManager looks this up in its parents; it holds nothing.
/// </summary>
public class CheatCodes : MonoBehaviour
{
}
