/*
 * Drives an enemy through four states: patrolling waypoints, walking to a reported sound, chasing
 * the player, and searching the player's last known position. Update dispatches on currentState.
 * Only Patrol and InvestigateSound run the vision check that starts a chase. Chase falls back to
 * SearchLostTarget when the player hides, or stays out of sight, for too long. Every transition
 * goes through SwitchState, which plays a scream on entering chase or investigation and restores
 * patrol speed and a kinematic body for the calm states.
 */
using UnityEngine;
using UnityEngine.AI;
using DorvaDex.Sound;

public class TracingEnemyAI_M_copy : MonoBehaviour
{
    public Transform[] waypoints;                  // 순찰 경로
    public Transform player;                       // 플레이어 Transform
    public float viewRadius = 10f;                 // 시야 반경
    public float viewAngle = 90f;                  // 시야각
    public LayerMask obstacleMask;                 // 장애물 레이어
    public float patrolSpeed = 2f;                 // 순찰 속도
    public float chaseSpeed = 5f;                  // 추격 속도
    public float chaseTimeout = 5f;                // 시야 끊김 허용 시간 (추격 하던 중)
    public float hiddenChaseDuration = 3f;         // 숨은 후에도 추격 지속 시간 (추격 하던 중)
    public float searchDuration = 3f;              // 마지막 위치 조사 시간

    private NavMeshAgent agent;
    private Rigidbody rb;
    private int currentWaypointIndex = 0;

    private float chaseTimer = 0f;                 // 시야 끊김 경과 시간
    private float hiddenChaseTimer = 0f;           // 숨은 상태 추격 경과 시간
    private float searchTimer = 0f;                // 조사 타이머

    private float lookAroundSpeed = 90f;           // 회전 속도 (도/초)
    private float lookAroundDuration = 2f;         // 회전하는 시간

    public enum AIState { Patrol, InvestigateSound, ChasePlayer, SearchLostTarget }
    private AIState currentState = AIState.Patrol;
    /// <summary>
    /// Set just before entering a chase or an investigation, and SearchLastPosition returns to it.
    /// A chase that starts during an investigation therefore resumes InvestigateSound after the
    /// search.
    /// </summary>
    private AIState lastState;                     // 이전 상태 저장

    private Vector3 investigatePosition;           // 소리 감지 위치
    private Vector3 lastKnownPosition;             // 시야 끊긴 마지막 위치

    private float originalYRotation;               // 원래 방향
    private float lookAroundTimer = 0f;            // 두리번 거리는 타이머
    private bool isLookingAround = false;          // 두리번 거리는 중인지 여부

    public GameObject enemy;

    private EnemySoundManager enemySoundManager;

    private LineRenderer lineRenderer;

    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        rb = GetComponent<Rigidbody>();
        originalYRotation = transform.eulerAngles.y; // 시작 시 원래 방향 저장
        agent.speed = patrolSpeed;
        SetNextPatrolPoint();
        // The body starts kinematic and becomes dynamic only in Chase.
        SetKinematicState(true); // 순찰 상태이므로 운동 정지 

        // SwitchState calls this manager on each switch into chase or investigation, so the enemy
        // object needs an EnemySoundManager.
        enemySoundManager = enemy.GetComponent<EnemySoundManager>();

        lineRenderer = GetComponent<LineRenderer>();
    }

    void Update()
    {
        switch (currentState)
        {
            case AIState.Patrol:
                Patrol();
                CheckForPlayer();
                break;
            case AIState.InvestigateSound:
                Investigate();
                CheckForPlayer();
                break;
            case AIState.ChasePlayer:
                Chase();
                break;
            case AIState.SearchLostTarget:
                SearchLastPosition();
                break;
        }
    }

    void Patrol()
    {
        if (agent.remainingDistance <= agent.stoppingDistance)
        {
            // The index wraps, so with 3 waypoints index 2 advances to 0 and the patrol loops.
            currentWaypointIndex = (currentWaypointIndex + 1) % waypoints.Length;
            SetNextPatrolPoint();
        }
    }

    void SetNextPatrolPoint()
    {
        agent.SetDestination(waypoints[currentWaypointIndex].position);
    }

    void Investigate()
    {
        // The destination is reapplied every frame the state lasts.
        agent.SetDestination(investigatePosition);

        // The search clock runs only within 0.5 units of the sound. When it reaches
        // searchDuration, the enemy always returns to Patrol, not to lastState.
        if (Vector3.Distance(transform.position, investigatePosition) < 0.5f)
        {
            searchTimer += Time.deltaTime;


            LookAround();

            if (searchTimer >= searchDuration)
            {
                searchTimer = 0f;
                SwitchState(AIState.Patrol);
            }
        }
    }

    void Chase()
    {
        // This is reapplied every chase frame. SwitchState makes the body kinematic again only for
        // Patrol and InvestigateSound.
        SetKinematicState(false); // 추격 상태이므로 물리 활성화

        agent.speed = chaseSpeed;
        agent.SetDestination(player.position);

        PlayerController playerController = player.GetComponent<PlayerController>();

        // Hiding is tested first, so while the player hides only hiddenChaseTimer grows. With the
        // default 3 s, the chase gives up after 3 s of hiding.
        if (playerController != null && playerController.isHidding)
        {
            hiddenChaseTimer += Time.deltaTime;

            if (hiddenChaseTimer >= hiddenChaseDuration)
            {
                lastKnownPosition = player.position;
                hiddenChaseTimer = 0f;
                SwitchState(AIState.SearchLostTarget);
            }
        }
        else if(!IsPlayerInSight())
        {
            // Accumulates only while the player is unseen and not hiding. Hiding frames neither
            // advance nor reset it.
            chaseTimer += Time.deltaTime;

            if (chaseTimer >= chaseTimeout)
            {
                lastKnownPosition = player.position;
                chaseTimer = 0f;
                SwitchState(AIState.SearchLostTarget);
            }
                
        }
        else
        {
            // Both timers restart only when the player is visible again.
            chaseTimer = 0f;
            hiddenChaseTimer = 0f;
        }
    }

    void SearchLastPosition()
    {

        agent.SetDestination(lastKnownPosition);

        LookAround();

        // searchTimer is shared with Investigate and reset on every state switch.
        searchTimer += Time.deltaTime;
        // With searchDuration 3, the enemy turns 270 degrees at 90 degrees per second before it
        // switches back.
        if (searchTimer >= searchDuration)
        {
            searchTimer = 0f;
            SwitchState(lastState); // 이전 상태로 자동 복귀
        }
    }

    void CheckForPlayer()
    {
        PlayerController playerController = player.GetComponent<PlayerController>();
        if (playerController != null && playerController.isHidding)
            return; // 숨은 상태면 탐지 안 함

        // Measures from an eye point 1.5 above the enemy to 1 above the player's pivot.
        // IsPlayerInSight measures pivot to pivot instead, so the two tests can disagree near an
        // edge.
        Vector3 dirToPlayer = (player.position + Vector3.up * 1f) - (transform.position + Vector3.up * 1.5f);
        float distToPlayer = dirToPlayer.magnitude;

        if (distToPlayer < viewRadius)
        {
            // Compared against half the angle: a viewAngle of 90 accepts directions within 45
            // degrees of forward.
            if (Vector3.Angle(transform.forward, dirToPlayer) < viewAngle / 2)
            {
                // Only colliders in obstacleMask block sight; any hit before the player's distance
                // counts as blocked.
                if (!Physics.Raycast(transform.position + Vector3.up * 1.5f, dirToPlayer.normalized, distToPlayer, obstacleMask))
                {
                    lastState = currentState; // 현재 상태 저장
                    SwitchState(AIState.ChasePlayer);
                }
            }
        }
    }

    bool IsPlayerInSight()
    {
        PlayerController playerController = player.GetComponent<PlayerController>();
        if (playerController != null && playerController.isHidding)
            return false; // 숨은 상태면 플레이어 안 보임

        Vector3 dirToPlayer = player.position - transform.position;
        if (dirToPlayer.magnitude > viewRadius) return false;
        if (Vector3.Angle(transform.forward, dirToPlayer) > viewAngle / 2) return false;
        if (Physics.Raycast(transform.position, dirToPlayer.normalized, dirToPlayer.magnitude, obstacleMask)) return false;

        return true;
    }

    void LookAround()
    {
        // The turn depends on the frame time, so the enemy turns lookAroundSpeed degrees per
        // second however many frames pass.
        transform.Rotate(Vector3.up, lookAroundSpeed * Time.deltaTime);
    }

    void SetKinematicState(bool isKinematic)
    {
        if (rb != null)
        {
            rb.isKinematic = isKinematic;
        }
    }

    void SwitchState(AIState newState)
    {
        currentState = newState;
        searchTimer = 0f;

        if (newState == AIState.ChasePlayer || newState == AIState.InvestigateSound)
        {
            enemySoundManager.SndEnemyScream();
        }

        // ChasePlayer and SearchLostTarget keep whatever speed and kinematic state they already
        // have.
        if (newState == AIState.Patrol || newState == AIState.InvestigateSound)
        {
            agent.speed = patrolSpeed;
            SetKinematicState(true); // 순찰/조사 상태로 물리 정지
        }
    }

    public void TriggerSoundInvestigation(Vector3 position)
    {
        investigatePosition = position;
        // Records the current state before switching. A call during a chase ends the chase at
        // once, and the investigation then finishes in Patrol.
        lastState = currentState;
        SwitchState(AIState.InvestigateSound);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, viewRadius);

        Vector3 leftBoundary = DirFromAngle(-viewAngle / 2, false);
        Vector3 rightBoundary = DirFromAngle(viewAngle / 2, false);
        Gizmos.DrawLine(transform.position, transform.position + leftBoundary * viewRadius);
        Gizmos.DrawLine(transform.position, transform.position + rightBoundary * viewRadius);
    }

    Vector3 DirFromAngle(float angleInDegrees, bool isGlobal)
    {
        if (!isGlobal)
            angleInDegrees += transform.eulerAngles.y;
        // Converts a yaw in degrees to a flat XZ direction. A local angle adds the object's own
        // yaw: with yaw 0, an angle of 0 gives (0,0,1).
        return new Vector3(Mathf.Sin(angleInDegrees * Mathf.Deg2Rad), 0f, Mathf.Cos(angleInDegrees * Mathf.Deg2Rad));
    }
}
