/*
 * Holds a pushable object's interaction points and returns the one whose transform is nearest the
 * given player. With an empty array it returns default(InteractPoint), and a tie keeps the earlier
 * point.
 */
using UnityEngine;

public class MovableObject : MonoBehaviour
{
    public InteractPoint[] interactPoints;

    public InteractPoint GetInteractPoint(Transform playerTransform)
    {
        InteractPoint interactPoint = default(InteractPoint);
        float distance = Mathf.Infinity;

        foreach (var point in interactPoints)
        {
            float currentDistance = Vector3.Distance(point.interactPoint.position, playerTransform.position);
            if (currentDistance < distance)
            {
                distance = currentDistance;
                interactPoint = point;
            }
        }

        return interactPoint;
    }

}
