/*
 * While the player stays inside this trigger, the virtual camera's priority is set to newPriority
 * on every stay callback; on leaving, it drops to 1 so a higher-priority camera takes over.
 */
using UnityEngine;
using Cinemachine;

public class M_camera_chenge : MonoBehaviour
{
    public CinemachineVirtualCamera virtualCamera;      // 制御するカメラ
    public int newPriority = 20;                        // プレイヤーが入ったときの優先度

    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            virtualCamera.Priority = newPriority;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            virtualCamera.Priority = 1;
            Debug.Log("A");
        }
    }
}
