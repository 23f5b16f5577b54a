using UnityEngine;

/// <summary>
/// Switched on by PlayerMoveController when the player takes a "Key".
/// </summary>
public class M_intera : MonoBehaviour
{
    public bool Active;
}
