/*
 * Hides the player in a cabinet by deactivating the model, disabling the PlayerInput component and
 * turning off the capsule collider, and turns all three back on when the player exits. Start fills
 * any reference left unassigned from this object or from a child found by name.
 */
using UnityEngine;

public class PlayerHiding : MonoBehaviour
{
    private bool isHiding = false;
    public GameObject modelToHide;  // 玩家模型
    public PlayerInput playerInput;  // 玩家输入管理
    public CapsuleCollider capsule;  // 玩家碰撞体

    void Start()
    {
        if (modelToHide == null)
        {
            modelToHide = transform.Find("YourModelNameHere").gameObject;  // 根据你的模型结构修改
        }

        if (playerInput == null)
        {
            playerInput = GetComponent<PlayerInput>();
        }

        if (capsule == null)
        {
            capsule = GetComponent<CapsuleCollider>();
        }
    }

    // 当玩家进入柜子时调用
    public void EnterCabinet()
    {
        isHiding = true;
        modelToHide.SetActive(false);  // 隐藏玩家模型
        playerInput.enabled = false;  // 禁用玩家输入
        capsule.enabled = false;  // 禁用碰撞体，避免被发现
        Debug.Log("玩家躲进柜子");
    }

    // 当玩家离开柜子时调用
    public void ExitCabinet()
    {
        isHiding = false;
        modelToHide.SetActive(true);  // 显示玩家模型
        playerInput.enabled = true;  // 启用玩家输入
        capsule.enabled = true;  // 启用碰撞体
        Debug.Log("玩家从柜子出来");
    }
}
