/*
 * Casts a ray from the player along its normalized movement, or along its forward when the
 * movement is zero, for sensorDistance units against movableLayer. It returns the hit collider's
 * MovableObject, or null.
 */
using UnityEngine;

/// <summary>
/// Looks a short way ahead of the player for a MovableObject.
/// </summary>
public class PlayerSensor : MonoBehaviour
{
    [SerializeField] private float sensorDistance = 1f;
    [SerializeField] private LayerMask movableLayer;

    public MovableObject MovableObjectCheck(Transform playerTransform, Vector3 playerMovementWorldSpace)
    {
        Vector3 direction = playerMovementWorldSpace == Vector3.zero ? playerTransform.forward : playerMovementWorldSpace.normalized;

        if (Physics.Raycast(playerTransform.position, direction, out RaycastHit hit, sensorDistance, movableLayer))
        {
            return hit.collider.GetComponent<MovableObject>();
        }
        return null;
    }
}
