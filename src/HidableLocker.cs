/*
 * Puts the player at hidePos, hides them through PlayerController and sends Tracker back to
 * patrol. ExitHidding moves the player to a position the caller chooses and shows them again.
 * isHide records which of the two happened last and is read through IsHide.
 */
using UnityEngine;

public class HidableLocker : MonoBehaviour
{
    public Transform hidePos;
    public TracingEnemyAI Tracker;

    private bool isHide = false;

    // Update is called once per frame
    void Update()
    {
         
    }

    // 隠れる処理
    public void Hidder(GameObject player)
    {
        // 座標を座標ベクトルに指定
        player.transform.position = hidePos.position;
        // bool変数、立ち入りで使うのの変更
        isHide = true;

        // スクリプトの呼び出し
        PlayerController playerController = player.GetComponent<PlayerController>();
         // Players without a PlayerController are still moved, just not hidden here.
         if (playerController != null)
        {
            //プレイヤーの姿を画面から隠す
            playerController.SetHidden(true);

        }

        //敵の追跡をやめさせ、パトロールに戻す
        // Only the inspector-assigned Tracker is acted on.
        if (Tracker != null)
        {
            Tracker.isChasing = false;
            Tracker.ReturnToPatrol();
        }

        // This repeats SetHidden(true), and unlike the guarded call above it assumes a
        // PlayerController exists.
        player.GetComponent<PlayerController>().SetHidden(true);
    }

    // 出た時の処理
    public void ExitHidding(GameObject player,Vector3 exitPosition)
    {
        player.transform.position = exitPosition;
        isHide = false;

        //プレイヤーを再表示
        {
            PlayerController playerController = player.GetComponent<PlayerController>();
            if (playerController != null) playerController.SetHidden(false);
        }
    }

    // 隠れているかの判定関数
    public bool IsHide()
    {
        return isHide;
    }
}
