/*
 * Drives a NavMeshAgent toward PlayerTransfrom, resetting the destination every frame. The agent
 * stops within ArrivedDistance and moves again only beyond followDistance; in the gap between the
 * two it keeps its current state.
 */
using UnityEngine;
using UnityEngine.AI;
using DorvaDex.Sound;

public class PartnerMove : MonoBehaviour
{
    [SerializeField][Header("追従するモノの指定")] Transform PlayerTransfrom = null;
    [SerializeField][Header("到着したと判断して追従を辞める距離")] float ArrivedDistance = 2.0f;
    [SerializeField][Header("追従を再度はじめる距離")] float followDistance =2.50f;

    [SerializeField][Header("追従対象の位置")]Vector3 PlayerPosition;
    NavMeshAgent PartnerAgent;

    // Start is called before the first frame update
    void Start()
    {
        PartnerAgent = this.GetComponent<NavMeshAgent>();
    }

    // Update is called once per frame
    void Update()
    {
        PlayerPosition = PlayerTransfrom.position ;       
        PartnerAgent.SetDestination(PlayerPosition);

        // With the defaults, a remaining distance of 2.2 neither stops nor restarts the agent.
        if(PartnerAgent.remainingDistance < ArrivedDistance)
        {
            PartnerAgent.isStopped = true;
            return;
        }

        if(PartnerAgent.remainingDistance > followDistance)
        {
            PartnerAgent.isStopped = false;
        }
       
       
    }
   

}
