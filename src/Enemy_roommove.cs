/*
 * Drives a room-bound enemy that fades in, patrols random points in its room, chases the player on
 * sight and fades out after a set time. Start and RelocateAndRestart both make it invisible and
 * enter InvisibleSpawn. A frame later they fetch the room's patrol points from PatrolManager,
 * keyed by the tag of the room collider under the enemy. Update advances one stateTimer that gates
 * both the fade-in and the lifetime. Every frame it also tints nearby point lights with
 * alertLightColor. When the lifetime runs out, the enemy fades out, restores the tinted lights,
 * reactivates inactive ghost_copy_M objects nearby and destroys itself.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;

public class Enemy_roommove : MonoBehaviour
{
    public float viewRadius = 10f;
    public float viewAngle = 90f;
    public float patrolSpeed = 2f;
    public float chaseSpeed = 5f;
    /// <summary>
    /// Seconds spent invisible in InvisibleSpawn before the one-second fade-in starts and patrol
    /// begins.
    /// </summary>
    public float visibilityDelay = 2f;
    /// <summary>
    /// Seconds after the last state change before the enemy fades out; stateTimer restarts on every
    /// SwitchState, so each switch between Patrol and Chase postpones the end.
    /// </summary>
    public float lifetime = 20f;

    [Header("AI Settings")]
    public LayerMask obstacleMask;
    public LayerMask detectionMask;

    public Color normalLightColor = Color.yellow;
    public Color alertLightColor = Color.red;

    [Header("Ghost Respawn Settings")]
    public float ghostRespawnRange = 10f;

    private Transform player;
    private Transform[] patrolPoints;
    private NavMeshAgent agent;
    private Renderer[] renderers;
    /// <summary>
    /// Each point light's colour from before this enemy first tinted it; a light is stored only
    /// once even if found on many frames, so the first colour is kept.
    /// </summary>
    private Dictionary<Light, Color> originalLightColors = new Dictionary<Light, Color>();

    public enum AIState
    {
        InvisibleSpawn,
        Patrol,
        Chase,
        Disappear
    }

    private AIState currentState;
    private float stateTimer;
    /// <summary>
    /// Set when the fade-in starts and cleared by RelocateAndRestart, so each spawn fades in once.
    /// </summary>
    private bool hasBecomeVisible;

    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        renderers = GetComponentsInChildren<Renderer>();

        // Playerタグのオブジェクトを探して player に設定
        GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
        if (playerObj != null)
        {
            player = playerObj.transform;
        }
        else
        {
            Debug.LogError("Player オブジェクトが見つかりません。'Player' タグが設定されているか確認してください。");
        }

        SetInitialInvisible();
        agent.speed = patrolSpeed;
        currentState = AIState.InvisibleSpawn;

        if (!agent.isOnNavMesh)
        {
            Debug.LogError(gameObject.name + " は NavMesh 上に存在していません！");
        }

        // Patrol points arrive a frame later, and Patrol returns early until they do.
        StartCoroutine(InitializePatrolPointsAfterDelay());
    }

    void Update()
    {
        stateTimer += Time.deltaTime;
        // Runs in every state, including InvisibleSpawn and Disappear, so nearby lights turn to
        // alertLightColor even while the enemy is invisible or fading out.
        UpdateNearbyLightColors();

        switch (currentState)
        {
            case AIState.InvisibleSpawn:
                // Example: with visibilityDelay 2, about two seconds after spawn the fade from
                // alpha 0 to 1 begins and the state becomes Patrol at once, so the enemy can start
                // chasing while still partly transparent.
                if (!hasBecomeVisible && stateTimer >= visibilityDelay)
                {
                    StartCoroutine(FadeMaterial(1f, 1f));
                    hasBecomeVisible = true;
                    SwitchState(AIState.Patrol);
                }
                break;

            case AIState.Patrol:
                Patrol();
                if (CanSeePlayer())
                {
                    SwitchState(AIState.Chase);
                }
                break;

            case AIState.Chase:
                if (player != null)
                {
                    // The destination is refreshed every frame so the path follows a moving player
                    // at chaseSpeed.
                    agent.SetDestination(player.position);
                }
                // Losing sight for a single frame returns the enemy to Patrol, which keeps the
                // current path until the agent reaches it.
                if (!CanSeePlayer())
                {
                    SwitchState(AIState.Patrol);
                }
                break;

            case AIState.Disappear:
                break;
        }

        // The Disappear check keeps FadeAndDestroy from starting more than once, since Update
        // keeps running during the fade.
        if (stateTimer >= lifetime && currentState != AIState.Disappear)
        {
            SwitchState(AIState.Disappear);
            StartCoroutine(FadeAndDestroy());
        }
    }

    void Patrol()
    {
        if (patrolPoints == null || patrolPoints.Length == 0) return;

        // A new point is chosen only when no path is being computed and the agent is inside its
        // stopping distance; the random pick can repeat the same point.
        if (!agent.pathPending && agent.remainingDistance < agent.stoppingDistance)
        {
            int index = Random.Range(0, patrolPoints.Length);
            agent.SetDestination(patrolPoints[index].position);
        }
    }

    bool CanSeePlayer()
    {
        if (player == null) return false;

        Vector3 dirToPlayer = (player.position - transform.position).normalized;
        float distToPlayer = Vector3.Distance(transform.position, player.position);

        // All three tests must pass: nearer than viewRadius, inside a cone of viewAngle (90 gives
        // 45 degrees either side of forward), and no obstacleMask collider on the ray up to the
        // player's distance.
        if (distToPlayer < viewRadius &&
            Vector3.Angle(transform.forward, dirToPlayer) < viewAngle / 2f &&
            !Physics.Raycast(transform.position, dirToPlayer, distToPlayer, obstacleMask))
        {
            return true;
        }

        return false;
    }

    void UpdateNearbyLightColors()
    {
        // Only a Light on the same GameObject as a collider overlapping the 20-unit sphere is
        // found.
        Collider[] hits = Physics.OverlapSphere(transform.position, 20f);
        foreach (Collider hit in hits)
        {
            Light light = hit.GetComponent<Light>();
            if (light != null && light.type == LightType.Point)
            {
                if (!originalLightColors.ContainsKey(light))
                {
                    originalLightColors[light] = light.color;
                }
                light.color = alertLightColor;
            }
        }

        // Restores lights whose centre is now over 20 units away but keeps their entry, so a light
        // that comes back in range is tinted again and its first colour is not lost.
        foreach (var pair in originalLightColors)
        {
            Light light = pair.Key;
            if (light == null) continue;
            if (Vector3.Distance(transform.position, light.transform.position) > 20f)
            {
                light.color = pair.Value;
            }
        }
    }

    void RestoreLights()
    {
        foreach (var pair in originalLightColors)
        {
            if (pair.Key != null)
            {
                pair.Key.color = pair.Value;
            }
        }
        originalLightColors.Clear();
    }

    void RespawnNearbyGhosts()
    {
        // FindObjectsOfTypeAll also returns inactive objects, which the usual scene search skips;
        // ghost_copy_M.OnEnable then resets each reactivated ghost's alert and visuals.
        ghost_copy_M[] allGhosts = Resources.FindObjectsOfTypeAll<ghost_copy_M>();
        foreach (var ghost in allGhosts)
        {
            if (ghost == null) continue;
            if (!ghost.gameObject.activeInHierarchy)
            {
                float distance = Vector3.Distance(transform.position, ghost.transform.position);
                if (distance <= ghostRespawnRange)
                {
                    ghost.gameObject.SetActive(true);
                    Debug.Log("ghost_copy_M [" + ghost.name + "] を再出現させました。");
                }
            }
        }
    }

    IEnumerator FadeAndDestroy()
    {
        // The fade finishes before the lights are restored and the ghosts respawn, and
        // RelocateAndRestart can cancel the whole sequence during this second.
        yield return FadeMaterial(0f, 1f);
        RestoreLights();
        RespawnNearbyGhosts();
        Destroy(gameObject);
    }

    void SetInitialInvisible()
    {
        foreach (var r in renderers)
        {
            foreach (var mat in r.materials)
            {
                Color c = mat.color;
                c.a = 0f;
                mat.color = c;
                SetMaterialFadeMode(mat);
            }
        }
    }

    IEnumerator FadeMaterial(float targetAlpha, float duration)
    {
        float timer = 0f;
        // The first renderer's first material gives the start alpha for every material. Example:
        // from 0 to 1 over 1 second at 0.25 s per frame gives 0.25, 0.5, 0.75 and 1, and Lerp
        // clamps an overshooting last step.
        float startAlpha = renderers[0].material.color.a;

        while (timer < duration)
        {
            timer += Time.deltaTime;
            float newAlpha = Mathf.Lerp(startAlpha, targetAlpha, timer / duration);

            foreach (var r in renderers)
            {
                foreach (var mat in r.materials)
                {
                    Color c = mat.color;
                    c.a = newAlpha;
                    mat.color = c;
                }
            }

            yield return null;
        }
    }

    GameObject GetRoomObject()
    {
        Collider[] colliders = Physics.OverlapSphere(transform.position, 1f);
        foreach (Collider col in colliders)
        {
            // Only the first collider within 1 unit tagged RoomA to RoomI counts, and its tag
            // becomes the key passed to PatrolManager.
            if (col.gameObject.CompareTag("RoomA") || col.gameObject.CompareTag("RoomB") ||
                col.gameObject.CompareTag("RoomC") ||
                col.gameObject.CompareTag("RoomD") || col.gameObject.CompareTag("RoomE") ||
                col.gameObject.CompareTag("RoomF") || col.gameObject.CompareTag("RoomG") ||
                col.gameObject.CompareTag("RoomH") || col.gameObject.CompareTag("RoomI"))
            {
                return col.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Every change restarts stateTimer; InvisibleSpawn and Disappear keep whatever speed the agent
    /// already had.
    /// </summary>
    void SwitchState(AIState newState)
    {
        currentState = newState;
        stateTimer = 0f;

        if (newState == AIState.Patrol)
        {
            agent.speed = patrolSpeed;
        }
        else if (newState == AIState.Chase)
        {
            agent.speed = chaseSpeed;
        }
    }

    public void RelocateAndRestart(Vector3 newPosition)
    {
        // Stops a running fade-out so the relocated ghost is not destroyed, and drops the old
        // path; lights keep their stored colours.
        StopAllCoroutines(); // 今のFadeAndDestroyを中断
        // The state is set here without SwitchState, so the agent keeps its speed until the
        // fade-in switches it to Patrol.
        transform.position = newPosition;
        agent.ResetPath();
        stateTimer = 0f;
        // With the flag and timer cleared, Update fades the enemy in again after visibilityDelay,
        // as on first spawn; StopAllCoroutines has also ended any fade-in still running.
        hasBecomeVisible = false;
        currentState = AIState.InvisibleSpawn;
        SetInitialInvisible();

        if (player == null)
        {
            GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
            if (playerObj != null)
            {
                player = playerObj.transform;
            }
        }

        StartCoroutine(InitializePatrolPointsAfterDelay());
    }

    IEnumerator InitializePatrolPointsAfterDelay()
    {
        yield return null;

        GameObject room = GetRoomObject();
        if (room != null && PatrolManager.Instance != null)
        {
            // If no room or no PatrolManager instance is found, patrolPoints keeps its earlier
            // value, which is null on first spawn.
            patrolPoints = PatrolManager.Instance.GetPatrolPointsForRoom(room.tag);
        }
    }

    void SetMaterialFadeMode(Material mat)
    {
        // Puts each material into the Standard shader's fade setup: source-alpha blending, no
        // depth writes and render queue 3000, so it draws with transparent objects.
        mat.SetFloat("_Mode", 2);
        mat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
        mat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
        mat.SetInt("_ZWrite", 0);
        mat.DisableKeyword("_ALPHATEST_ON");
        mat.EnableKeyword("_ALPHABLEND_ON");
        mat.DisableKeyword("_ALPHAPREMULTIPLY_ON");
        mat.renderQueue = 3000;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, viewRadius);
    }
}
