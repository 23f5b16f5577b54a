/*
 * NavMeshAgent guard run as a four-state machine. Patrol loops the waypoints, InvestigateSound
 * walks to a reported position while swaying, ChasePlayer follows the player, and SearchLostTarget
 * walks to the player's position at the moment the chase was given up. Patrol and InvestigateSound
 * watch for the player with a cone and raycast test, and a sighting stores the current state in
 * lastState before starting a chase. A lost chase leads to a timed search, after which the guard
 * returns to lastState. TriggerSoundInvestigation is the entry point called from outside.
 */
using UnityEngine;
using UnityEngine.AI;

public class TracingEnemyFormGPT : MonoBehaviour
{
    public enum AIState
    {
        Patrol,
        InvestigateSound,
        ChasePlayer,
        SearchLostTarget
    }

    public float viewRadius = 10f;
    public float viewAngle = 90f;
    public float patrolSpeed = 2f;
    public float chaseSpeed = 5f;
    public float chaseTimeout = 5f;
    public float hiddenChaseDuration = 3f;
    public float searchDuration = 3f;
    public Transform[] waypoints;
    public Transform player;
    public LayerMask obstacleMask;

    private NavMeshAgent agent;
    private Rigidbody rb;
    private int currentWaypointIndex;
    private float chaseTimer;
    private float hiddenChaseTimer;
    private float searchTimer;
    /// <summary>
    /// Defaults to Patrol, the enum's first member, so the guard starts on its route.
    /// </summary>
    private AIState currentState;
    /// <summary>
    /// The state to resume after a search. It is written when a chase starts and when a sound is
    /// reported.
    /// </summary>
    private AIState lastState;
    private Vector3 investigatePosition;
    /// <summary>
    /// The player's position at the moment the chase timed out, not the last place the player was
    /// seen.
    /// </summary>
    private Vector3 lastKnownPosition;
    private float originalYRotation;

    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        rb = GetComponent<Rigidbody>();
        // LookAround sways around this yaw until the agent has a way to face.
        originalYRotation = transform.eulerAngles.y;
        agent.speed = patrolSpeed;
        SetNextPatrolPoint();
        SetKinematicState(true);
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
        // The destination is reset to the sound position every frame. The state changes when
        // CheckForPlayer sees the player or another sound is reported.
        agent.SetDestination(investigatePosition);
        LookAround();
    }

    void Chase()
    {
        SetKinematicState(false);
        // Chase speed and non-kinematic physics are reapplied every chase frame. SwitchState
        // restores patrol settings only for Patrol and InvestigateSound, so a search keeps chase
        // speed.
        agent.speed = chaseSpeed;
        agent.SetDestination(player.position);

        PlayerController playerScript = player.GetComponent<PlayerController>();
        if (playerScript != null && playerScript.isHidding)
        {
            // Hiding is tested before sight, so a hidden player only advances this timer. After
            // hiddenChaseDuration seconds, the guard switches to searching.
            hiddenChaseTimer += Time.deltaTime;
            if (hiddenChaseTimer >= hiddenChaseDuration)
            {
                lastKnownPosition = player.position;
                hiddenChaseTimer = 0f;
                SwitchState(AIState.SearchLostTarget);
            }
        }
        else if (!IsPlayerInSight())
        {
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
            chaseTimer = 0f;
            hiddenChaseTimer = 0f;
        }
    }

    void SearchLastPosition()
    {
        agent.SetDestination(lastKnownPosition);
        LookAround();

        // SwitchState zeroes this timer, so at the default of 3 the guard returns to lastState 3
        // seconds after the switch, whether or not it reached lastKnownPosition.
        searchTimer += Time.deltaTime;
        if (searchTimer >= searchDuration)
        {
            searchTimer = 0f;
            // A return to Patrol keeps the current destination until Patrol's arrival test
            // advances the waypoint index.
            SwitchState(lastState);
        }
    }

    void CheckForPlayer()
    {
        PlayerController playerScript = player.GetComponent<PlayerController>();
        if (playerScript != null && playerScript.isHidding)
        {
            return;
        }

        if (Vector3.Distance(transform.position, player.position) < viewRadius)
        {
            Vector3 dirToPlayer = (player.position - transform.position).normalized;
            if (Vector3.Angle(transform.forward, dirToPlayer) < viewAngle / 2)
            {
                if (!Physics.Raycast(transform.position, dirToPlayer, out RaycastHit hit, Vector3.Distance(transform.position, player.position), obstacleMask))
                {
                    // Only Patrol and InvestigateSound run this check, so one of them is stored
                    // here.
                    lastState = currentState;
                    SwitchState(AIState.ChasePlayer);
                }
            }
        }
    }

    bool IsPlayerInSight()
    {
        PlayerController playerScript = player.GetComponent<PlayerController>();
        if (playerScript != null && playerScript.isHidding)
        {
            return false;
        }

        Vector3 dirToPlayer = player.position - transform.position;
        if (dirToPlayer.magnitude > viewRadius)
            return false;

        if (Vector3.Angle(transform.forward, dirToPlayer) > viewAngle / 2)
            return false;

        if (Physics.Raycast(transform.position, dirToPlayer.normalized, dirToPlayer.magnitude, obstacleMask))
            return false;

        return true;
    }

    void LookAround()
    {
        // Sways up to 45 degrees each way. sin(2t) repeats every pi seconds, for example +45 at t
        // = pi/4.
        float lookAngle = Mathf.Sin(Time.time * 2f) * 45f;
        // While still on its way, the sway centres on that way, so the view cone faces the path.
        Vector3 way = agent.destination - transform.position;
        way.y = 0f;
        // When less than 0.5 units of horizontal distance remain, the last centre yaw is kept.
        if (way.magnitude > 0.5f) originalYRotation = Quaternion.LookRotation(way).eulerAngles.y;
        transform.rotation = Quaternion.Euler(0, originalYRotation + lookAngle, 0);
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

        // Only these two states restore patrol speed and kinematic physics, while searchTimer is
        // zeroed for every state.
        if (newState == AIState.Patrol || newState == AIState.InvestigateSound)
        {
            agent.speed = patrolSpeed;
            SetKinematicState(true);
        }
    }

    public void TriggerSoundInvestigation(Vector3 position)
    {
        investigatePosition = position;
        // Stores whatever state the sound interrupts, including a chase or a search.
        lastState = currentState;
        SwitchState(AIState.InvestigateSound);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, viewRadius);

        Vector3 viewAngleA = DirFromAngle(-viewAngle / 2, false);
        Vector3 viewAngleB = DirFromAngle(viewAngle / 2, false);

        Gizmos.DrawLine(transform.position, transform.position + viewAngleA * viewRadius);
        Gizmos.DrawLine(transform.position, transform.position + viewAngleB * viewRadius);
    }

    /// <summary>
    /// Angles run from +z toward +x, so 0 gives (0,0,1) and 90 gives (1,0,0). For local angles, the
    /// guard's yaw is added first.
    /// </summary>
    Vector3 DirFromAngle(float angleInDegrees, bool isGlobal)
    {
        if (!isGlobal)
        {
            angleInDegrees += transform.eulerAngles.y;
        }
        return new Vector3(Mathf.Sin(angleInDegrees * Mathf.Deg2Rad), 0, Mathf.Cos(angleInDegrees * Mathf.Deg2Rad));
    }
}
