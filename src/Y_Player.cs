/*
 * Moves a Rigidbody relative to the main camera and lets the player push a nearby Keyitem by
 * holding Fire1, which parents that object to the player. While pushing, speed drops to 40
 * percent, the player stops turning, and forward motion halts once a Wall-layer collision is
 * reported. OnEnable creates PlayerControls and hooks its callbacks, and OnDisable disables and
 * disposes it, so each enable builds a fresh instance.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class Y_Player : MonoBehaviour
{
    [SerializeField] private float moveSpeed = 1.5f;
    [SerializeField] private float speed = 1.5f;
    [SerializeField]private float rotateSpeed = 10f;
    [SerializeField]private float maxSpeed = 10f;
    private float originalSpeed;
    private Rigidbody rB;
    private PlayerControls playerControls;
    private Vector2 inputMove;
    public bool oshidasi;
    private Transform objectToAttach;
    private bool isPushingBlocked;
    private bool isForwardPressed;

    private void OnEnable()
    {
        playerControls = new PlayerControls();

        playerControls.Player1.Move.performed += ctx =>
        {
            inputMove = ctx.ReadValue<Vector2>();
        };
        playerControls.Player1.Move.canceled += ctx =>
        {
            inputMove = Vector2.zero;
        };

        playerControls.Player1.Fire1.performed += ctx => OnFireButtonPressed();
        playerControls.Player1.Fire1.canceled += ctx => OnFireButtonReleased();

        playerControls.Enable();
    }

    private void OnDisable()
    {
        playerControls.Disable();
        playerControls.Dispose();
    }

    void Start()
    {
        rB = GetComponent<Rigidbody>();
        originalSpeed = speed;
    }

    private void FixedUpdate()
    {
        Vector3 camForward = Camera.main.transform.forward;
        // The vertical parts are removed so camera pitch does not tilt the motion, and the sum is
        // normalized below.
        camForward.y = 0;

        Vector3 camRight = Camera.main.transform.right;
        camRight.y = 0;

        Vector3 moveDirection = (camRight * inputMove.x + camForward * inputMove.y).normalized;

        // Inside FixedUpdate, Time.deltaTime is the fixed step. At speed 1.5 and 0.02 s, the
        // player moves 0.03 units per step, or 0.012 while pushing.
        moveDirection *= oshidasi ? speed * 0.4f * Time.deltaTime : speed * Time.deltaTime;

        isForwardPressed = inputMove.y > 0.1f;

        // Movement is skipped only when pushing, blocked and pressing forward all hold at once, so
        // sideways and backward moves still work against a wall.
        if (!oshidasi || !isPushingBlocked || !isForwardPressed)
        {
            MovePlayer(moveDirection);
        }
    }

    private void MovePlayer(Vector3 direction)
    {
        rB.MovePosition(rB.position + direction);

        if (!oshidasi && direction.magnitude > 0)
        {
            Quaternion targetRotation = Quaternion.LookRotation(direction);
            // Turns a fraction of the way each step. At rotateSpeed 10 and 0.02 s, that is 20
            // percent of the remaining angle.
            rB.MoveRotation(Quaternion.Slerp(rB.rotation, targetRotation, Time.deltaTime * rotateSpeed));
        }

        if (rB.velocity.magnitude > maxSpeed)
        {
            rB.velocity = rB.velocity.normalized * maxSpeed;
        }
    }

    private void OnCollisionStay(Collision collision)
    {
        if (oshidasi && objectToAttach != null)
        {
            // The block is set only while an object is held.
            if (collision.gameObject.layer == LayerMask.NameToLayer("Wall"))
            {
                isPushingBlocked = true;
            }
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        // Leaving any Wall contact clears the block, even if another wall is still touching.
        if (collision.gameObject.layer == LayerMask.NameToLayer("Wall"))
        {
            isPushingBlocked = false;
        }
    }

    private void OnFireButtonPressed()
    {
        if (!oshidasi && objectToAttach != null)
        {
            // Once parented, the object follows the player's position and rotation until Fire1 is
            // released.
            objectToAttach.SetParent(transform);
            oshidasi = true;
        }
    }

    private void OnFireButtonReleased()
    {
        if (oshidasi && objectToAttach != null)
        {
            objectToAttach.SetParent(null);
            oshidasi = false;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!oshidasi && other.CompareTag("Keyitem"))
        {
            // Only the last Keyitem entered is kept; leaving any Keyitem clears it. While pushing,
            // the held object is kept.
            objectToAttach = other.transform;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (!oshidasi && other.CompareTag("Keyitem"))
        {
            objectToAttach = null;
        }
    }
}
