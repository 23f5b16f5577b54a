using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Holds the enemy's NavMeshAgent still while StanBool is set.
/// </summary>
public class EnemyMove : MonoBehaviour
{
    public bool StanBool = false;
    private NavMeshAgent agent;

    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
    }

    void Update()
    {
        agent.isStopped = StanBool;
    }
}
