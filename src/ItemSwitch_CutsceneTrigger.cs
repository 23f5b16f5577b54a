/*
 * Runs a one-shot cutscene when targetObj enters this trigger. It plays the switch sound, freezes
 * game time, raises a virtual camera and plays its animation, and pauses the listed enemies and
 * the player. After animationDuration real seconds it lowers the camera, re-enables what it
 * paused, stops the player's rigidbody and sets time scale back to 1.
 */
using UnityEngine;
using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using DorvaDex.Sound;

public class ItemSwitch_CutsceneTrigger : MonoBehaviour
{
    public GameObject targetObj;

    public CinemachineVirtualCamera cutsceneCamera;
    public Animator cameraAnimator;
    public float animationDuration = 3f;

    public GameObject[] enemiesToPause;       // EnemyMemoryなど一時停止するスクリプトを持ったオブジェクトたち
    public GameObject player;                 // Playerも止める

    ItemSoundManager itemSoundManager;

    /// <summary>
    /// Set before the coroutine starts and never cleared, so later entries of the target do
    /// nothing.
    /// </summary>
    private bool hasPlayed = false;
    private readonly List<MonoBehaviour> pausedScripts = new List<MonoBehaviour>();

    void Start()
    {
        itemSoundManager = GameObject.Find("SoundManager").GetComponent<ItemSoundManager>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (hasPlayed) return;

        if (other.gameObject == targetObj)
        {
            Debug.Log("Cutscene triggered by item on pressure plate");
            hasPlayed = true;
            itemSoundManager.SoundSwitchOn();
            StartCoroutine(PlayCutscene());
        }
    }

    IEnumerator PlayCutscene()
    {
        // Everything on scaled time stops here, which is why the wait further down uses
        // WaitForSecondsRealtime; a scaled wait would never end at scale 0.
        Time.timeScale = 0f; // ゲーム全体を一時停止

        // Componentを止める代わりにAnimatorの更新モードを制御
        cameraAnimator.updateMode = AnimatorUpdateMode.UnscaledTime; // タイムスケールを無視させる
        if (cutsceneCamera != null)
        {
            // Priority 30 is above the 20 that M_camera_chenge gives its cameras, so this camera
            // wins while the cutscene runs.
            cutsceneCamera.Priority = 30;
        }

        cameraAnimator.SetTrigger("PlayAnimTrigger");

        // 敵とプレイヤーを停止
        PauseAgents(true);

        // Playerのコンポーネントを止める
        player.GetComponent<PlayerMoveController>().enabled = false;

        // リアルタイム基準で待つ（セミをしっかり動かす）
        yield return new WaitForSecondsRealtime(animationDuration);

        // カメラ戻し
        if (cutsceneCamera != null)
        {
            cutsceneCamera.Priority = 1;
        }

        // 元に戻す
        PauseAgents(false);
        player.GetComponent<PlayerMoveController>().DetachObjectIfAttached();
        player.GetComponent<PlayerMoveController>().enabled = true;


        Rigidbody rb = player.GetComponent<Rigidbody>();
        if (rb != null)
        {
            rb.velocity = Vector3.zero;
        }

        // Time scale returns to exactly 1, not to whatever value it had before the cutscene.
        Time.timeScale = 1f; // ゲーム再開
    }


    /// <summary>
    /// With true, it disables each listed object's NavMeshAgent and its enabled scripts; with
    /// false, it re-enables the agent and the recorded scripts. Both calls zero the player's
    /// velocity.
    /// </summary>
    void PauseAgents(bool isPaused)
    {
        foreach (GameObject obj in enemiesToPause)
        {
            if (obj == null) continue;

            // NavMeshAgent を止める
            var agent = obj.GetComponent<UnityEngine.AI.NavMeshAgent>();
            // The agent is re-enabled on resume even if it was off before the pause.
            if (agent != null) agent.enabled = !isPaused;

            // カスタムスクリプトを止める（MonoBehaviour全般）
            foreach (MonoBehaviour script in obj.GetComponents<MonoBehaviour>())
            {
                // Disables every MonoBehaviour that is on, this one included if listed, and
                // re-enables only those afterwards, so ones that were off before stay off.
                if (isPaused && script.enabled) pausedScripts.Add(script);
                if (pausedScripts.Contains(script)) script.enabled = !isPaused;
            }
        }

        // Player
        Rigidbody rb = player.GetComponent<Rigidbody>();
        if (rb != null)
        {
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
        }
    }
}
