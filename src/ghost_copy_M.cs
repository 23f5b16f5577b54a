/*
 * Runs a watcher enemy with an alert meter that rises while it can see the player and falls
 * otherwise. When no alert is left, it loops through its patrol points. Any alert above zero stops
 * the agent and turns it to face the player. When the meter reaches alertMax it spawns
 * objectToSpawnOnDisappear, hides its body, view cone and bar, and deactivates itself. OnEnable
 * resets the meter and visuals when something such as Enemy_roommove's respawn activates it again.
 * Each frame it also rebuilds a fan mesh for its view cone and moves a separate alert bar above
 * its head.
 */
using UnityEngine;
using UnityEngine.AI;

public class ghost_copy_M : MonoBehaviour
{
    [Header("View Settings")]
    public float detectionRadius = 10f;
    /// <summary>
    /// Used in place of detectionRadius while chasing, so a player who has been noticed stays
    /// visible from farther away.
    /// </summary>
    public float alertRadius = 15f;
    public float viewAngle = 120f;
    [Header("View Mesh Settings")]
    [SerializeField] private int viewSegments = 40;
    [SerializeField] private Color patrolColor = new Color(0f, 1f, 1f, 0.2f);
    [SerializeField] private Color alertColor = new Color(1f, 0f, 0f, 0.2f);

    public Transform[] patrolPoints;
    private int currentPatrolIndex = 0;

    private NavMeshAgent agent;
    private Transform player;
    private EnemyState currentState = EnemyState.Patrol;

    public LayerMask obstacleMask;

    [SerializeField] private Material viewMaterial;
    private MeshFilter viewMeshFilter;
    private MeshRenderer viewMeshRenderer;
    private Mesh viewMesh;
    private GameObject viewMeshObject;

    /// <summary>
    /// Alert units per second while seen and while unseen; with 20, 10 and a max of 100, five
    /// seconds of sight fill the meter from zero and ten seconds unseen empty it.
    /// </summary>
    public float alertIncreaseRate = 20f;
    public float alertDecreaseRate = 10f;
    public float alertMax = 100f;
    [Header("Alert System")]
    public float alertValue = 0f;
    private bool playerSeen = false;

    /// <summary>
    /// A world Y coordinate, not an offset: the spawned object keeps the ghost's X and Z but takes
    /// this height.
    /// </summary>
    public float spawnYPosition = -0.5f; // ← ゴースト生成位置（Inspectorから設定可能）

    public GameObject bodyToDisable;

    [Header("消滅時の生成")]
    public GameObject objectToSpawnOnDisappear;

    [Header("UI")]
    public GameObject alertBarPrefab;
    /// <summary>
    /// The bar is instantiated without a parent, so it must be moved every frame and hidden and
    /// shown by hand along with the ghost.
    /// </summary>
    private Transform alertBarInstance;
    private UnityEngine.UI.Image alertBarFill;

    private Transform mainCameraTransform;
    private float lastAlertValue;


    /// <summary>
    /// Runs on every activation, the first time before Start, so alertBarInstance is still null
    /// then; the view mesh child is built once and reused on later activations.
    /// </summary>
    void OnEnable()
    {
        alertValue = 0f;
        currentState = EnemyState.Patrol;

        player = GameObject.FindGameObjectWithTag("Player")?.transform;
        mainCameraTransform = Camera.main.transform;

        agent = GetComponent<NavMeshAgent>();
        if (agent != null)
        {
            agent.isStopped = false;
        }

        // 生き返ったときにビジュアル・コライダー類を戻す
        if (bodyToDisable != null)
        {
            bodyToDisable.SetActive(true);
        }

        if (alertBarInstance != null)
        {
            alertBarInstance.gameObject.SetActive(true);
        }

        if (viewMeshObject == null)
        {
            viewMeshObject = new GameObject("ViewMesh");
            viewMeshObject.transform.SetParent(transform);
            viewMeshObject.transform.localPosition = Vector3.zero;
            viewMeshObject.transform.localRotation = Quaternion.identity;

            viewMeshFilter = viewMeshObject.AddComponent<MeshFilter>();
            viewMeshRenderer = viewMeshObject.AddComponent<MeshRenderer>();

            viewMeshRenderer.material = viewMaterial;

            viewMesh = new Mesh { name = "View Mesh" };
            viewMeshFilter.mesh = viewMesh;
        }
        else
        {
            viewMeshObject.SetActive(true);
        }

        // GotoNextPatrolPoint advances the index before using it, so with three points a fresh
        // ghost heads for index 1, then 2, then 0; re-enabling continues from the stored index.
        GotoNextPatrolPoint();
    }



    void Start()
    {
        if (alertBarPrefab != null)
        {
            GameObject barObj = Instantiate(alertBarPrefab, transform.position + Vector3.up * 2.2f, Quaternion.identity);
            alertBarInstance = barObj.transform;
            alertBarFill = barObj.transform.Find("Canvas/Fill").GetComponent<UnityEngine.UI.Image>();
        }
    }

    void Update()
    {
        // Without a Player-tagged object nothing runs, including the view mesh and bar updates.
        if (player == null) return;

        HandleAlertValue();

        switch (currentState)
        {
            case EnemyState.Patrol:
                Patrol();
                // Any alert above zero counts, so a single frame of sight switches to Chase, where
                // the ghost only turns in place.
                if (alertValue > 0f)
                {
                    currentState = EnemyState.Chase;
                    agent.isStopped = true; // ← 追跡開始したら止まる
                }
                break;
            case EnemyState.Chase:
                FacePlayer();
                if (alertValue <= 0f)
                {
                    currentState = EnemyState.Patrol;
                    agent.isStopped = false; // ← 巡回復帰時は再開
                    GotoNextPatrolPoint();
                }
                break;
        }

        DrawViewMesh();
        UpdateAlertBar();
    }

    private void HandleAlertValue()
    {
        playerSeen = CanSeePlayer();

        if (playerSeen)
        {
            alertValue += alertIncreaseRate * Time.deltaTime;
        }
        else
        {
            alertValue -= alertDecreaseRate * Time.deltaTime;
        }

        // Clamping first lets the max test below fire on the frame the meter reaches alertMax.
        alertValue = Mathf.Clamp(alertValue, 0f, alertMax);

        if (alertValue >= alertMax)
        {
            // 指定オブジェクトを生成（指定Y座標で）
            if (objectToSpawnOnDisappear != null)
            {
                Vector3 spawnPosition = new Vector3(transform.position.x, spawnYPosition, transform.position.z);
                Instantiate(objectToSpawnOnDisappear, spawnPosition, Quaternion.identity);
            }

            // 一時的に非アクティブにする
            if (viewMeshObject != null)
            {
                viewMeshObject.SetActive(false);
            }

            if (bodyToDisable != null)
            {
                bodyToDisable.SetActive(false);
            }

            if (alertBarInstance != null)
            {
                alertBarInstance.gameObject.SetActive(false);
            }

            // NavMeshAgentだけ止める
            agent.isStopped = true;

            // オブジェクト全体を一時的に非表示にする（完全Destroyではない）
            gameObject.SetActive(false);
        }
    }

    private void UpdateAlertBar()
    {
        if (alertBarInstance == null || alertBarFill == null) return;

        // 敵の頭より少し上に表示
        alertBarInstance.position = transform.position + Vector3.up * 2.2f;

        // 毎フレーム、カメラを向く（左右ブレしなようにする）
        alertBarInstance.LookAt(mainCameraTransform);
        alertBarInstance.Rotate(0, 180, 0); // 裏向きにならないよう修正

        // Fill runs from 0 to 1; for example, alert 40 out of 100 gives 0.4.
        float fill = alertValue / alertMax;
        alertBarFill.fillAmount = fill;

        // 色更新（上がるときは赤、下がるときは緑）
        if (alertValue > lastAlertValue)
            alertBarFill.color = Color.red;
        else
            alertBarFill.color = Color.green;

        // Stored after the colour is chosen, so an unchanged value, including a steady zero, shows
        // green.
        lastAlertValue = alertValue;
    }


    private bool CanSeePlayer()
    {
        Vector3 directionToPlayer = (player.position - transform.position).normalized;
        float distanceToPlayer = Vector3.Distance(transform.position, player.position);

        // Once chasing, the ghost keeps seeing the player out to alertRadius.
        float radius = (currentState == EnemyState.Chase) ? alertRadius : detectionRadius;
        if (distanceToPlayer > radius) return false;

        // Half the angle applies on each side of forward: 120 gives 60 degrees left and right.
        if (Vector3.Angle(transform.forward, directionToPlayer) > viewAngle / 2f) return false;

        RaycastHit hit;
        // The player counts as seen when the line hits nothing in obstacleMask, or when the first
        // thing it hits is the player's own object.
        return !Physics.Linecast(transform.position, player.position, out hit, obstacleMask) || hit.collider.gameObject == player.gameObject;
    }

    private void Patrol()
    {
        // Within 0.5 units counts as arrived, and the next point in order is then set.
        if (!agent.pathPending && agent.remainingDistance < 0.5f)
        {
            GotoNextPatrolPoint();
        }
    }

    private void GotoNextPatrolPoint()
    {
        if (patrolPoints == null || patrolPoints.Length == 0) return;

        // The modulo wraps the last point back to index 0.
        currentPatrolIndex = (currentPatrolIndex + 1) % patrolPoints.Length;
        agent.destination = patrolPoints[currentPatrolIndex].position;
    }

    private void FacePlayer()
    {
        Vector3 dir = (player.position - transform.position).normalized;
        // The vector is flattened after normalising, so its length drops below 0.1 only when the
        // player is almost straight above or below, and the turn is skipped then.
        dir.y = 0;

        if (dir.magnitude > 0.1f)
        {
            Quaternion lookRot = Quaternion.LookRotation(dir);
            // A factor of deltaTime times 5 turns part of the way each frame; as forward turns,
            // the view test and cone follow it.
            transform.rotation = Quaternion.Slerp(transform.rotation, lookRot, Time.deltaTime * 5f);
        }
    }

    private void DrawViewMesh()
    {
        if (viewMesh == null || viewMeshRenderer == null) return;

        float radius = (currentState == EnemyState.Chase) ? alertRadius : detectionRadius;
        Color meshColor = (currentState == EnemyState.Chase) ? alertColor : patrolColor;
        viewMeshRenderer.material.color = meshColor;

        // One apex plus viewSegments + 1 rim points; for example, 40 segments over 120 degrees
        // place a point every 3 degrees from -60 to +60 and make 40 triangles.
        Vector3[] vertices = new Vector3[viewSegments + 2];
        int[] triangles = new int[viewSegments * 3];

        vertices[0] = Vector3.zero;

        for (int i = 0; i <= viewSegments; i++)
        {
            float angle = -viewAngle / 2f + viewAngle * i / viewSegments;
            Vector3 dir = Quaternion.Euler(0, angle, 0) * Vector3.forward;
            vertices[i + 1] = dir * radius;
        }

        for (int i = 0; i < viewSegments; i++)
        {
            // Each triangle joins the apex with two neighbouring rim points.
            triangles[i * 3] = 0;
            triangles[i * 3 + 1] = i + 1;
            triangles[i * 3 + 2] = i + 2;
        }

        // Clearing first keeps old triangle indices from being checked against the new vertex
        // array.
        viewMesh.Clear();
        viewMesh.vertices = vertices;
        viewMesh.triangles = triangles;
        viewMesh.RecalculateNormals();

        // The vertices are in the child's local space, so holding it at zero offset and rotation
        // makes the cone turn with the ghost.
        viewMeshFilter.transform.localPosition = Vector3.zero;
        viewMeshFilter.transform.localRotation = Quaternion.identity;
    }

    private enum EnemyState
    {
        Patrol,
        Chase
    }
}
