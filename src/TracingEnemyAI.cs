/*
 * NavMeshAgent guard that loops through waypoints until it sees the player, then chases at
 * chaseSpeed. To be seen, the player must be within viewRadius, within half of viewAngle of the
 * guard's forward, with no obstacleMask hit between them, and not hiding. A chase ends after
 * hiddenChaseDuration seconds of hiding or chaseTimeout seconds out of sight, and ReturnToPatrol
 * then heads for the nearest waypoint. The Rigidbody is kinematic on patrol and non-kinematic
 * while chasing.
 */
using UnityEngine;
using UnityEngine.AI;

public class TracingEnemyAI : MonoBehaviour
{
    public float viewRadius = 10f;
    public float viewAngle = 90f;
    public float patrolSpeed = 2f;
    public float chaseSpeed = 5f;
    public float chaseTimeout = 5f;
    public float hiddenChaseDuration = 3f;
    public Transform[] waypoints;
    public Transform player;
    public LayerMask obstacleMask;

    private NavMeshAgent agent;
    private int currentWaypointIndex;
    private float chaseTimer;
    public bool isChasing;
    /// <summary>
    /// Set by ReturnToPatrol so that the first arrival after a chase re-targets the same nearest
    /// waypoint instead of advancing.
    /// </summary>
    private bool waitingForPatrol;
    private Rigidbody rb;
    private float hiddenChaseTimer;

    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        rb = GetComponent<Rigidbody>();
        agent.speed = patrolSpeed;
        // The index defaults to 0, so the first target is waypoints[0].
        SetNextPatrolPoint();

        SetKinematicState(true);
    }

    void Update()
    {
        if (isChasing)
        {
            SetKinematicState(false);
            // During a chase the destination follows the player every frame, hidden or not.
            agent.SetDestination(player.position);

            PlayerController playerScript = player.GetComponent<PlayerController>();
            if (playerScript != null && playerScript.isHidding)
            {
                // Hiding is tested before sight, so a hidden player only advances this timer. With
                // the default of 3, the guard gives up after 3 seconds of hiding.
                hiddenChaseTimer += Time.deltaTime;
                if (hiddenChaseTimer >= hiddenChaseDuration)
                {
                    ReturnToPatrol();
                }
            }
            else if (!IsPlayerInSight())
            {
                // Counts seconds out of sight. At the default of 5, the guard returns to patrol
                // after 5 seconds without a sighting, and any sighting resets both timers.
                chaseTimer += Time.deltaTime;
                if (chaseTimer >= chaseTimeout)
                {
                    ReturnToPatrol();
                }
            }
            else
            {
                chaseTimer = 0f;
                hiddenChaseTimer = 0f;
            }
        }
        else
        {
            Patrol();
            CheckForPlayer();
        }
    }

    void Patrol()
    {
        // Arrival test. With 4 waypoints and index 3, the next target is (3+1)%4 = 0, so the route
        // loops.
        if (agent.remainingDistance <= agent.stoppingDistance)
        {
            if (!waitingForPatrol)
            {
                currentWaypointIndex = (currentWaypointIndex + 1) % waypoints.Length;
            }
            else
            {
                waitingForPatrol = false;
            }
            SetNextPatrolPoint();
        }
    }

    void SetNextPatrolPoint()
    {
        agent.SetDestination(waypoints[currentWaypointIndex].position);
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
                // The ray length equals the distance to the player, so only obstacles in between
                // block sight.
                if (!Physics.Raycast(transform.position, dirToPlayer, out RaycastHit hit, Vector3.Distance(transform.position, player.position), obstacleMask))
                {
                    StartChasing();
                }
            }
        }
    }

    /// <summary>
    /// Same cone test, but points exactly on the edges still count as seen.
    /// </summary>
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

    /// <summary>
    /// isChasing makes Update take the chase branch from the next frame on.
    /// </summary>
    void StartChasing()
    {
        isChasing = true;
        agent.speed = chaseSpeed;
        chaseTimer = 0f;
        hiddenChaseTimer = 0f;
    }

    public void ReturnToPatrol()
    {
        isChasing = false;
        agent.speed = patrolSpeed;
        SetNextPatrolPoint();

        SetKinematicState(true);

        hiddenChaseTimer = 0f;

        // Picks the waypoint nearest the guard's current position; a tie keeps the lower index.
        float minDistance = Mathf.Infinity;
        int dynamicWaypointIndex = 0;

        for (int i = 0; i < waypoints.Length; i++)
        {
            float distance = Vector3.Distance(transform.position, waypoints[i].position);
            if (distance < minDistance)
            {
                minDistance = distance;
                dynamicWaypointIndex = i;
            }
        }

        currentWaypointIndex = dynamicWaypointIndex;
        waitingForPatrol = true;
        SetNextPatrolPoint();
    }

    void OnDrawGizmosSelected()
    {
        // In the editor, draws the view radius and both edges of the view cone while the guard is
        // selected.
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

    private void SetKinematicState(bool isKinematic)
    {
        if (rb != null)
        {
            rb.isKinematic = isKinematic;
        }
    }
}
