using System.Collections;
using UnityEngine;
using Cinemachine;
using UnityEngine.AI;

/// <summary>
/// One-shot trigger: freezes player and enemies, shows the room camera for firstCamDuration, walks
/// the partner to switchTarget under the second camera, then unfreezes.
/// </summary>
public class RoomTriggerSequence : MonoBehaviour
{
    [Header("References")]
    public GameObject player;
    public GameObject[] enemies;
    public GameObject partner;
    public Transform switchTarget;

    public CinemachineVirtualCamera camera1; // 방 시점 카메라
    public CinemachineVirtualCamera camera2; // 파트너 시점 카메라

    [Header("Settings")]
    public float firstCamDuration = 2f; // 첫 번째 카메라 유지 시간

    private bool hasTriggered = false;

    private NavMeshAgent partnerAgent;

    // 플레이어와 적의 이동 스크립트/컴포넌트를 저장
    private MonoBehaviour[] playerMovementScripts;
    private MonoBehaviour[][] enemyMovementScripts; // 적 여러 명 대비

    void Start()
    {
        partnerAgent = partner.GetComponent<NavMeshAgent>();

        // 플레이어의 이동 관련 스크립트 캐싱 (MonoBehaviour 기준)
        playerMovementScripts = player.GetComponents<MonoBehaviour>();

        // 적들의 이동 스크립트 캐싱
        enemyMovementScripts = new MonoBehaviour[enemies.Length][];
        // Every MonoBehaviour is cached, not only movement ones, so freezing disables all scripts
        // on these objects; scripts added after Start are not included.
        for (int i = 0; i < enemies.Length; i++)
        {
            enemyMovementScripts[i] = enemies[i].GetComponents<MonoBehaviour>();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (!hasTriggered && other.CompareTag("Player"))
        {
            // Set before the coroutine starts and never reset, so the sequence runs once.
            hasTriggered = true;
            StartCoroutine(TriggerSequence());
        }
    }

    IEnumerator TriggerSequence()
    {
        // 캐릭터 멈추기
        FreezeCharacters(true);

        // 1. 첫 번째 카메라 활성화
        camera1.Priority = 30;

        yield return new WaitForSeconds(firstCamDuration);

        camera1.Priority = 1;

        // 2. 파트너 타겟으로 이동 + 두 번째 카메라 전환
        camera2.Priority = 30;

        partnerAgent.SetDestination(switchTarget.position);

        // 이동 완료 기다림 (간단히 거리 체크)
        while (partnerAgent.pathPending || partnerAgent.remainingDistance > partnerAgent.stoppingDistance)
        {
            // Polled once per frame; pathPending is tested first because remainingDistance is not
            // valid until the path is computed.
            yield return null;
        }

        // 3. 0.5초 대기 후 카메라 전환
        yield return new WaitForSeconds(0.5f);

        camera2.Priority = 1;

        // 캐릭터 다시 움직이기
        FreezeCharacters(false);
    }

    /// <summary>
    /// 캐릭터(플레이어, 적) 멈추기 / 움직이기
    /// </summary>
    void FreezeCharacters(bool freeze)
    {
        // 플레이어 이동 스크립트 비활성화 / 활성화
        foreach (var script in playerMovementScripts)
        {
            // 현재 트리거 스크립트는 제외
            if (script == this) continue;

            // Only matters when this trigger sits on the player object.
            script.enabled = !freeze;
        }

        // 적들도 동일
        foreach (var enemyScripts in enemyMovementScripts)
        {
            foreach (var script in enemyScripts)
            {
                script.enabled = !freeze;
            }
        }

        // Rigidbody가 있으면 운동 정지 처리 (선택적)
        Rigidbody playerRb = player.GetComponent<Rigidbody>();
        // Unfreezing always sets isKinematic to false, whatever it was before.
        if (playerRb != null)
            playerRb.isKinematic = freeze;

        foreach (var enemy in enemies)
        {
            Rigidbody rb = enemy.GetComponent<Rigidbody>();
            if (rb != null)
                rb.isKinematic = freeze;
            NavMeshAgent agent = enemy.GetComponent<NavMeshAgent>();
            if (agent != null)
                agent.isStopped = freeze;
        }
    }
}
