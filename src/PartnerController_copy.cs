using UnityEngine;
using UnityEngine.AI;
using System.Collections;

/// <summary>
/// Companion that rides on the player as a child; E near a button sends it there with the
/// NavMeshAgent, Q brings it back.
/// </summary>
public class PartnerController_copy : MonoBehaviour
{
    public Transform player;
    public bool IsOnShoulder = true;
    public float hangDuration = 8f;  // 버튼 눌렀을 때 매달리는 시간

    private NavMeshAgent agent;
    private Rigidbody rb;  // 파트너의 Rigidbody 추가

    private bool isNearButton = false;     // P가 버튼 근처인지
    private Transform buttonTarget;        // 버튼 위치 정보

    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        rb = GetComponent<Rigidbody>();

        // The agent stays off while riding, since an enabled agent drives the transform instead of
        // the parent.
        agent.enabled = false;  // 초기에는 이동 비활성화

        if (IsOnShoulder)
        {
            DisablePhysics();
            transform.SetParent(player);  // 플레이어의 자식으로 설정
            transform.localPosition = new Vector3(1f, -1f, 1f);  // 플레이어의 어깨 위치
            transform.localRotation = Quaternion.identity;  // 제자리
        }
    }

    void Update()
    {
        if (isNearButton && Input.GetKeyDown(KeyCode.E))
        {
            if (buttonTarget != null)
            {
                GoToButton(buttonTarget.position);
            }
        }

        if (Input.GetKeyDown(KeyCode.Q))
        {
            ReturnToShoulder();
        }
    }

    public void GoToButton(Vector3 buttonPosition)
    {
        if (IsOnShoulder)
        {
            // Detached before physics and the agent start, so it moves in world space.
            transform.SetParent(null);  // 부모에서 분리
            IsOnShoulder = false;

            EnablePhysics();  // 물리 엔진 활성화

            agent.enabled = true;  // NavMeshAgent 이동 활성화
            agent.SetDestination(buttonPosition);
        }
    }

    public void ReturnToShoulder()
    {
        if (!IsOnShoulder)
        {
            transform.SetParent(player);
            transform.localPosition = new Vector3(0.2f, 1.5f, 0f);
            transform.localRotation = Quaternion.identity;

            agent.enabled = false;
            DisablePhysics();  // 물리 엔진 비활성화
            IsOnShoulder = true;
        }
    }

    /// <summary>
    /// Both values are replaced together; a null transform makes E do nothing.
    /// </summary>
    public void NotifyPlayerNearButton(bool isNear, Transform buttonTransform)
    {
        isNearButton = isNear;
        buttonTarget = buttonTransform;
    }
    private void EnablePhysics()
    {
        if (rb != null)
        {
            rb.isKinematic = false;   // 물리 엔진에 영향을 받도록 설정
            rb.useGravity = true;     // 중력 적용
        }
    }

    private void DisablePhysics()
    {
        if (rb != null)
        {
            rb.isKinematic = true;    // 물리 엔진 영향을 받지 않도록 설정
            rb.useGravity = false;    // 중력 비활성화
        }
    }
    /// <summary>
    /// Sticks the partner to the button, presses it, and after hangDuration returns to the shoulder
    /// and resets the button.
    /// </summary>
    public IEnumerator HangOnButton(Transform button)
    {
        transform.SetParent(button);
        transform.localPosition = Vector3.zero;  // 버튼 위치에 정확히 붙도록 설정
        agent.enabled = false;  // 이동을 멈추고 매달리게 함
        DisablePhysics();  // 중력 영향 비활성화 (버튼에 붙기 때문)
        // Must be false, or ReturnToShoulder after the wait would skip reattaching.
        IsOnShoulder = false;

        ButtonGimmick gimmick = button.GetComponent<ButtonGimmick>();
        if (gimmick != null)
        {
            gimmick.PressButton();
        }

        // Scaled time, so the hang pauses while timeScale is 0.
        yield return new WaitForSeconds(hangDuration);

        ReturnToShoulder();

        if (gimmick != null)
        {
            gimmick.ResetButton();
        }
    }
}
