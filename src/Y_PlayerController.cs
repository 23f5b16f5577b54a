/*
 * While the push input is held, asks PlayerSensor each frame for a MovableObject near the player
 * and calls GetInteractPoint on it. Every Update applies the animator's root-motion deltaPosition,
 * with its vertical part set to zero, to that object in world space. The object therefore moves
 * the same horizontal amount as the player's animation.
 */
using UnityEngine;
using UnityEngine.InputSystem;
public class Y_PlayerController : MonoBehaviour
{
    public LayerMask movableLayer;
    bool isPushPressed;
    Transform interactPoint;
    Animator animator;
    MovableObject movableObject;
    PlayerSensor playerSensor;
    Transform playerTransform;
    Vector3 playerMovementWorldSpace = Vector3.zero;
    float VerticalVelocity;
    // Start is called before the first frame update
    void Start()
    {
        animator = GetComponent<Animator>();
        playerSensor = GetComponent<PlayerSensor>();
        playerTransform = transform;
    }

    // Update is called once per frame
    void Update()
    {
        push();
        Vector3 playerDeltaMove = animator.deltaPosition;
        
        // This value is replaced with zero below whenever an object is held, so only horizontal
        // root motion reaches the object.
        playerDeltaMove.y = VerticalVelocity * Time.deltaTime;

        if (movableObject)
        {
            playerDeltaMove.y = 0;
            movableObject.transform.Translate(playerDeltaMove, Space.World);
        }
    }
    public void GetPushInput(InputAction.CallbackContext ctx)
    {
        isPushPressed = ctx.ReadValueAsButton();
    }

    private void push()
    {
        // Searches only while push is held; releasing lets go of the object.
        if (isPushPressed)
        {
            movableObject = playerSensor.MovableObjectCheck(playerTransform, playerMovementWorldSpace);
            if (movableObject) {
                movableObject.GetInteractPoint(playerTransform);
            }
        }
        else
        {
            movableObject = null;
        }
    }
}
