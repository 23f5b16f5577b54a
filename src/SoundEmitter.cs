/*
 * On its first enable, calls TriggerSoundInvestigation with this object's position on every
 * TracingEnemyAI_M_copy found, then destroys itself half a second later.
 */
using UnityEngine;

public class SoundEmitter : MonoBehaviour
{
    private bool hasTriggered = false;  // 标记是否已经触发过声音事件

    // 当对象被激活时，立即触发声音吸引逻辑
    private void OnEnable()
    {
        if (!hasTriggered)  // 只有在未触发过的情况下才触发
        {
            // FindObjectsOfType skips inactive objects by default.
            TracingEnemyAI_M_copy[] enemies = FindObjectsOfType<TracingEnemyAI_M_copy>();
            foreach (TracingEnemyAI_M_copy enemy in enemies)
            {
                enemy.TriggerSoundInvestigation(transform.position);  // 根据声音发出位置触发敌人调查行为
            }
            hasTriggered = true;  // 触发后标记为已触发，避免重复触发

            // 销毁物体以防后续重复触发
            Destroy(gameObject, 0.5f);  // 延迟0.5秒销毁，避免当前帧的触发逻辑中断
        }
    }
}
