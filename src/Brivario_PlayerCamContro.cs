/*
 * Orbit camera that turns from mouse delta plus right-stick input, keeps pitch between the min and
 * max vertical angles, and, when a player is assigned, places itself behind the player along its
 * new facing. Start seeds yaw and pitch from the transform, and LateUpdate then adds input to them
 * and rebuilds the rotation and position.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class Brivario_PlayerCamContro : MonoBehaviour
{
    public Transform player;
    public float sensitivityX = 2f;
    public float sensitivityY = 2f;
    public float minVerticalAngle = -30f;
    public float maxVerticalAngle = 60f;
    private float rotationX;
    private float rotationY;
    PlayerControls controls;
    private void Awake()
    {
        controls = new PlayerControls();
    }

    private void OnEnable()
    {
        controls.Enable();
    }

    private void OnDisable()
    {
        controls.Disable();
    }
    void Start()
    {
        Vector3 currentRotation = transform.eulerAngles;
        rotationX = currentRotation.y;
        // Euler x comes back in the range 0 to 360, so 350 becomes -10 here. Without this, the
        // clamp to -30..60 would snap that start to 60.
        rotationY = currentRotation.x > 180f ? currentRotation.x - 360f : currentRotation.x;
    }

    void LateUpdate()
    {
        Vector2 mouseDelta = controls.Player.MouseView.ReadValue<Vector2>();
        Vector2 input = controls.Player.Rsthick.ReadValue<Vector2>();
        // Mouse delta is scaled by 0.1 before the stick value is added. Only the mouse y is
        // negated.
        float mouseX = (mouseDelta.x * 0.1f + input.x) * sensitivityX;
        float mouseY = (-mouseDelta.y * 0.1f + input.y) * sensitivityY;


        rotationX += mouseX;
        rotationY += mouseY;

        rotationY = Mathf.Clamp(rotationY, minVerticalAngle, maxVerticalAngle);

        Quaternion rotation = Quaternion.Euler(rotationY, rotationX, 0);
        transform.rotation = rotation;

        if (player != null)
        {
            Vector3 directionToCamera = transform.position - player.position;
            // The current distance is kept but the direction is replaced. At distance 5 with
            // identity rotation, the camera ends 5 units along -z from the player.
            directionToCamera = rotation * Vector3.back * directionToCamera.magnitude;
            transform.position = player.position + directionToCamera;
        }
    }
}
