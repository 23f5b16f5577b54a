/*
 * Drives the scripts from text: it resets the host, sends every log line to the console and builds
 * one scene. It then turns each line of standard input into the set of held keys for one frame and
 * prints the player's position after it moves. BuildScene fills in every reference while the
 * objects are inactive and activates them last. Set writes fields by name whether or not they are
 * public.
 */
using System;
using System.Reflection;
using Cinemachine;
using CriWare.Assets;
using DorvaDex.Sound;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Plays the engine's part: builds the scene the scripts expect, then runs one frame per line of
/// standard input, holding the keys that the line names.
/// </summary>
static class Program
{
    static void Main()
    {
        EngineHost.Reset();
        EngineHost.Output = Console.WriteLine;
        GameObject player = BuildScene();

        Vector3 shown = player.transform.position;
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Keys do not carry over between lines: each line names every key held for its frame,
            // so "w" then "w d" keeps W and adds D, and an empty line still runs a frame with
            // nothing held.
            EngineHost.ReleaseAll();
            foreach (string key in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                // Matching ignores case, so "w" gives KeyCode.W; a number also parses, as the key
                // with that value.
                if (Enum.TryParse(key, true, out KeyCode code)) EngineHost.Hold(code);
                else Console.WriteLine("unknown key: " + key);
            }
            EngineHost.Frame();
            // Printing waits until the player is more than 0.01 units from the last printed spot,
            // so slow movement adds up: at 0.006 units a frame, a line appears every second frame.
            if (Vector3.Distance(shown, player.transform.position) > 0.01f)
            {
                shown = player.transform.position;
                Console.WriteLine("Player at " + shown);
            }
        }
    }

    /// <summary>
    /// Make leaves each object inactive, so components added below get no Awake or OnEnable until
    /// the fields they read are set; the loop at the end activates them.
    /// </summary>
    static GameObject BuildScene()
    {
        GameObject player = Make("Player", Vector3.zero);
        player.tag = "Player";
        player.AddComponent<Rigidbody>().isKinematic = true;
        player.AddComponent<BoxCollider>();
        player.AddComponent<PlayerMoveController>();

        GameObject camera = Make("Main Camera", new Vector3(0, 6, -8));
        camera.tag = "MainCamera";
        camera.transform.rotation = Quaternion.Euler(30, 0, 0);
        camera.AddComponent<Camera>();
        camera.AddComponent<M_camera>().player = player;

        GameObject listener = Make("Listener", Vector3.zero);

        GameObject sound = Make("SoundManager", Vector3.zero);
        var sheets = sound.AddComponent<AcbAssetsManager>();
        sheets.playerCueReference = new CriAtomCueReference(new CriAtomAcbAsset("PlayerCue"), 0);
        sheets.enemyCueReference = new CriAtomCueReference(new CriAtomAcbAsset("EnemyCue"), 0);
        sheets.itemCueReference = new CriAtomCueReference(new CriAtomAcbAsset("ItemCue"), 0);
        sheets.systemCueReference = new CriAtomCueReference(new CriAtomAcbAsset("SystemCue"), 0);
        var soundManager = sound.AddComponent<SoundManager>();
        soundManager.listenerObj = listener;
        soundManager.cameraObj = camera;
        soundManager.playerHead = player;
        sound.AddComponent<ItemSoundManager>();
        var playerSound = sound.AddComponent<PlayerSoundManager>();
        Set(playerSound, "heartRate", 60);
        Set(playerSound, "heartRateMaxDist", 20f);
        Set(playerSound, "heartRateMinDist", 5f);
        Set(playerSound, "minHeartRate", 60);
        Set(playerSound, "maxHeartRate", 120);
        Set(playerSound, "heartbeatVolMaxDist", 20f);
        Set(playerSound, "heartbeatVolMinDist", 5f);
        Set(playerSound, "minHeartbeatVol", 0.2f);
        Set(playerSound, "maxHeartbeatVol", 1f);

        GameObject enemy = Make("Enemy", new Vector3(0, 0, 25));
        enemy.AddComponent<NavMeshAgent>();
        enemy.AddComponent<Rigidbody>();
        enemy.AddComponent<CapsuleCollider>();
        var enemySound = enemy.AddComponent<EnemySoundManager>();
        Set(enemySound, "enemy", enemy);
        Set(enemySound, "listener", listener);
        var ai = enemy.AddComponent<TracingEnemyAI_M_copy>();
        ai.waypoints = new[] { Make("Waypoint A", new Vector3(6, 0, 25)).transform, Make("Waypoint B", new Vector3(-6, 0, 25)).transform };
        ai.player = player.transform;
        ai.enemy = enemy;

        GameObject potCamera = Make("Pot Camera", new Vector3(0, 3, -4));
        potCamera.AddComponent<CinemachineVirtualCamera>();
        var potAnimator = potCamera.AddComponent<Animator>();
        GameObject tubonoise = Make("tubonoise", Vector3.zero);
        tubonoise.AddComponent<SoundEmitter>();
        GameObject pot = Make("Pot", Vector3.zero);
        var potTrigger = pot.AddComponent<BoxCollider>();
        potTrigger.isTrigger = true;
        // The box spans 12 by 2 by 12 around the pot at the origin, so the player, also at the
        // origin, starts inside it.
        potTrigger.size = new Vector3(12, 2, 12);
        pot.AddComponent<MeshRenderer>();
        var tubobreak = pot.AddComponent<M_tubobreak>();
        tubobreak.tama = Make("tama", new Vector3(0, -10, 0));
        tubobreak.tubonoise = tubonoise;
        tubobreak.targetCameraObject = potCamera;
        tubobreak.cameraAnimator = potAnimator;

        // The sound object comes first, so AcbAssetsManager's Awake loads the cue sheets before
        // the listener, camera, player and enemy scripts wake.
        foreach (GameObject go in new[] { sound, listener, camera, player, enemy, potCamera, pot, tubobreak.tama })
            go.SetActive(true);
        foreach (Transform waypoint in ai.waypoints) waypoint.gameObject.SetActive(true);
        return player;
    }

    static GameObject Make(string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// A name that matches no field makes GetField return null, and SetValue then throws a
    /// NullReferenceException out of BuildScene.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
}
