/*
 * Drives the player: it applies camera-relative force to the Rigidbody, applies root motion
 * through the CharacterController, pushes a MovableObject while the push input is held, and hides
 * in a HidableLocker with the E key. Input callbacks only store values, and Update acts on them,
 * asking PlayerSensor for a movable object on every frame that push is held. OnAnimatorMove then
 * carries that object along with the player's forward and backward motion. Trigger events on
 * Hidable-tagged colliders decide which locker E acts on.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerController : MonoBehaviour
{
    [SerializeField]private Transform _camPos;
    [SerializeField] private Rigidbody _rb;
    Transform playerTransform;
    Animator animator;
    CharacterController characterController;
    public bool isHidding;
    private HidableLocker currentLocker;
    Vector3 playerMovementWorldSpace = Vector3.zero;
    Vector3 playerMovement = Vector3.zero;
    [SerializeField] float _moveSpeed;
    [SerializeField] Vector2 inputMove;
    bool isPushPressed;
    float VerticalVelocity;
    Transform interactPoint;
    MovableObject movableObject;
    PlayerSensor playerSensor;
    private static readonly int CACHE_SIZE = 3;
    /// <summary>
    /// Ring buffer holding the last three animator velocities, read by AverageVel.
    /// </summary>
    Vector3[] velCache = new Vector3[CACHE_SIZE];
    int currentChacheIndex;
    Vector3 averageVel = Vector3.zero;
    void Start()
    {
        playerTransform = transform;
        playerSensor = GetComponent<PlayerSensor>();
        animator = GetComponent<Animator>();
        characterController = GetComponent<CharacterController>();
    }

    // Update is called once per frame
    void Update()
    {
        MovePlayer();
        if (isPushPressed)
        {
            // movableObject becomes whatever the sensor returns this frame, so it is re-chosen
            // every frame while push is held.
            movableObject = playerSensor.MovableObjectCheck(playerTransform, playerMovementWorldSpace);
        }
        else
        {
            movableObject = null;
        }
        // E does nothing unless the player is inside a Hidable trigger. isHidding then picks
        // between entering and exiting.
        if (Keyboard.current.eKey.wasPressedThisFrame && currentLocker != null)
        {
            if (!isHidding)
            {
                currentLocker.Hidder(this.gameObject);
            }
            else
            {
                // 设置玩家退出隐藏时的位置，略微偏离柜子前方
                Vector3 exitPosition = currentLocker.transform.position + currentLocker.transform.forward * 1.5f;
                currentLocker.ExitHidding(this.gameObject, exitPosition);
            }
        }
    }

    public void OnMove(InputAction.CallbackContext context)
    {
        inputMove = context.ReadValue<Vector2>();
    }
    public void GetPushInput(InputAction.CallbackContext context)
    {
        isPushPressed = context.ReadValueAsButton();
    }

    private void MovePlayer()
    {
        if (isHidding) return;  // 如果玩家隐藏，禁止移动

        // 相机方向水平化
        Vector3 camForward = new Vector3(_camPos.forward.x, 0, _camPos.forward.z).normalized;
        // Only forward is flattened, and right is used as is. The sum is normalized, so diagonal
        // input pushes no harder than straight input, and zero input adds no force.
        Vector3 camRight = _camPos.right;
        Vector3 moveDirection = camForward * inputMove.y + camRight * inputMove.x;

        // 应用施加到角色的力
        _rb.AddForce(moveDirection.normalized * _moveSpeed, ForceMode.Force);
    }


    Vector3 AverageVel(Vector3 newVel)
    {
        velCache[currentChacheIndex] = newVel;
        currentChacheIndex++;
        // The index runs 0, 1, 2, 0 and so on. All three slots are averaged even before they are
        // filled, so a first call with (3,0,0) returns (1,0,0).
        currentChacheIndex %= CACHE_SIZE;

        Vector3 average = Vector3.zero;
        foreach (Vector3 vel in velCache)
        {
            average += vel;
        }

        return average / CACHE_SIZE;
    }
    private void OnAnimatorMove()
    {
        Vector3 playerDeltaMove = animator.deltaPosition;

        averageVel.y = VerticalVelocity;
        // Vertical root motion is replaced by VerticalVelocity over the frame.
        playerDeltaMove.y = VerticalVelocity * Time.deltaTime;

        characterController.Move(playerDeltaMove);
        averageVel = AverageVel(animator.velocity);

        if (movableObject)
        {
            // Sideways motion is removed in the player's local frame and then the vertical part is
            // dropped, so the object follows only forward and backward steps.
            playerDeltaMove = playerTransform.InverseTransformDirection(playerDeltaMove);
            playerDeltaMove.x = 0;
            playerDeltaMove = playerTransform.TransformDirection(playerDeltaMove);

            playerDeltaMove.y = 0;

            movableObject.transform.Translate(playerDeltaMove, Space.World);
        }
    }

    public void SetHidden(bool value)
    {
        // Only the first Renderer found on this object or its children is toggled.
        isHidding = value;
        // 你可以在这里关闭玩家模型或控制移动
        GetComponentInChildren<Renderer>().enabled = !value; // 假设玩家有一个Renderer
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Hidable"))
        {
            currentLocker = other.GetComponent<HidableLocker>();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Hidable"))
        {
            // Leaving any Hidable trigger clears the locker, even if another one is still
            // overlapped.
            currentLocker = null;
        }
    }
}
