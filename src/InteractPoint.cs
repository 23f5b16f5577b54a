/*
 * Wraps one Transform reference in a serializable value type.
 */
using UnityEngine;

[System.Serializable]
public struct InteractPoint
{
    public Transform interactPoint;
}
