/*
 * Runs a camera cutscene when the player presses the Triangle action, or C, while inside this
 * object's trigger. The coroutine moves tama to this spot and hides this object. It raises a
 * Cinemachine camera's priority and plays a camera animation while game time is paused. After
 * animationDuration real seconds it lowers the priority, activates tubonoise and sets time back to
 * normal. The trigger callbacks set playerInside, which gates both input paths.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using UnityEngine.InputSystem;

public class M_tubobreak : MonoBehaviour
{
    public GameObject tama;
    public GameObject tubonoise;
    public GameObject targetCameraObject; // 타겟 카메라 오브젝트 (Hierarchy에서 드래그)
    public Animator cameraAnimator; // 카메라 오브젝트의 Animator (Inspector에서 할당)
    public float animationDuration = 3f; // 카메라 애니메이션 길이 (Inspector에서 조정)

    private PlayerControls playerControls;
    private bool playerInside = false;

    private void Awake()
    {
        playerControls = new PlayerControls();
    }

    private void OnEnable()
    {
        playerControls.Enable();
        // The handler is attached here and detached in OnDisable, so it only reacts while this
        // component is enabled.
        playerControls.Player.Triangle.performed += OnTrianglePressed;
    }

    private void OnDisable()
    {
        playerControls.Player.Triangle.performed -= OnTrianglePressed;
        playerControls.Disable();
    }

    private void Start()
    {
        // tubonoise stays hidden until the end of the sequence activates it.
        tubonoise.SetActive(false);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            playerInside = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            playerInside = false;
        }
    }

    private void OnTrianglePressed(InputAction.CallbackContext context)
    {
        if (playerInside)
        {
            StartCoroutine(PlayCameraAnimationAndSpawn());
        }
    }

    private void Update()
    {
        // 디버깅용: C 키로도 실행 가능
        if (Input.GetKeyDown(KeyCode.C) && playerInside)
        {
            StartCoroutine(PlayCameraAnimationAndSpawn());
        }
    }

    private IEnumerator PlayCameraAnimationAndSpawn()
    {
        Debug.Log("PlayCameraAnimationAndSpawn: Start");

        if (cameraAnimator != null)
        {
            Debug.Log("Animator is assigned");
        }
        else
        {
            Debug.LogError("Animator is NULL!");
        }

        // Cleared before any waiting, so another press during the animation cannot start a second
        // coroutine. The colliders are also disabled below, so OnTriggerEnter cannot set the flag
        // again.
        playerInside = false;

        // tama를 현재 위치로 이동
        tama.transform.position = this.transform.position;

        // 현재 오브젝트를 화면 밖으로
        transform.position = new Vector3(9999, 9999, 9999);

        // 타겟 카메라 활성화
        CinemachineVirtualCamera vcam = targetCameraObject.GetComponent<CinemachineVirtualCamera>();
        if (vcam != null)
        {
            vcam.Priority = 30;
        }

        // Renderer, Collider 비활성화
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in renderers)
        {
            r.enabled = false;
        }

        Collider[] colliders = GetComponentsInChildren<Collider>();
        foreach (Collider col in colliders)
        {
            col.enabled = false;
        }

        // 애니메이션 시작
        Time.timeScale = 0f;
        if (cameraAnimator != null)
        {
            // With timeScale at 0, a scaled-time Animator would not advance. Unscaled mode and the
            // realtime wait let the animation and the delay run while gameplay is paused.
            cameraAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
            cameraAnimator.SetTrigger("PlayAnimTrigger");
        }

        // 애니메이션 길이만큼 기다림 (Real Time)
        yield return new WaitForSecondsRealtime(animationDuration);

        // 카메라 우선순위 낮추기 (원상복구)
        if (vcam != null)
        {
            vcam.Priority = 1;
        }

        tubonoise.SetActive(true);

        // Time is set to 1, not to whatever value it had before the sequence.
        Time.timeScale = 1f;
    }
}
