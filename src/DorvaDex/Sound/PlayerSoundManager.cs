/*
 * Drives the player's footsteps, heartbeat and action sounds through CRI Atom players. Start finds
 * the cue sheets, the move controller and the enemy, then runs two endless coroutines. One plays a
 * footstep every 0.4 s while the player moves. The other plays double heartbeats whose rate and
 * volume follow the distance between player and enemy. SndHeartbeat writes heartRate,
 * heartbeatInterval and heartbeatVol, which Heartbeat reads to time the next beat, and isPush
 * pairs SndPush with PushStop.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace DorvaDex.Sound
{
    public class PlayerSoundManager : MonoBehaviour
    {
        public GameObject soundMgr;
        AcbAssetsManager acbAssetsMgr;
        public GameObject player;
        CriWare.CriAtomExPlayer exPlayer;
        CriWare.CriAtomExPlayer footstepsExPlayer;
        PlayerMoveController playerMoveController;
        CriWare.CriAtomExPlayer heartbeatExPlayer;
        public GameObject enemy;

        [SerializeField, Header("心拍数")]
        int heartRate;
        float heartbeatInterval;
        [SerializeField, Header("心拍数を変化させる最大距離")]
        float heartRateMaxDist;
        [SerializeField, Header("心拍数を変化させる最小距離")]
        float heartRateMinDist;
        [SerializeField, Header("最小心拍数")]
        int minHeartRate;
        [SerializeField, Header("最大心拍数")]
        int maxHeartRate;

        [SerializeField, Header("心音Vol")]
        float heartbeatVol;
        [SerializeField, Header("心音を変化させる最大距離")]
        float heartbeatVolMaxDist;
        [SerializeField, Header("心音を変化させる最小距離")]
        float heartbeatVolMinDist;
        [SerializeField, Header("最小心音")]
        float minHeartbeatVol;
        [SerializeField, Header("最大心音")]
        float maxHeartbeatVol;
        
        /// <summary>
        /// True between SndPush and PushStop. It keeps a held push from restarting its cue and
        /// keeps PushStop from stopping exPlayer when no push is playing.
        /// </summary>
        bool isPush = false;

        // Start is called before the first frame update
        void Start()
        {
            exPlayer = new CriWare.CriAtomExPlayer();
            footstepsExPlayer = new CriWare.CriAtomExPlayer();
            heartbeatExPlayer = new CriWare.CriAtomExPlayer();
       
            if (acbAssetsMgr == null)
            {
                soundMgr = GameObject.Find("SoundManager");
                acbAssetsMgr = soundMgr.GetComponent<AcbAssetsManager>();
            }
            // Overwrites the public player field with the object named Player. Footsteps and
            // Heartbeat read the controller, player and enemy, so these objects must exist at
            // Start.
            if(playerMoveController==null)
            {
                player = GameObject.Find("Player");
                playerMoveController = player.GetComponent<PlayerMoveController>();
            }
            if (enemy == null)
            {
                enemy = GameObject.Find("Enemy");
            }
            StartCoroutine(Heartbeat());
            StartCoroutine(Footsteps());

        }

        // Update is called once per frame
        void Update()
        {
        }

        public void SndPlayerFootsteps()
        {
            SoundClassManager.ExPlayerStart(footstepsExPlayer, acbAssetsMgr.playerCueReference, 0);
        }

        IEnumerator Footsteps()
        {
            while (true)
            {
                if (playerMoveController.isMoving)
                {
                    SndPlayerFootsteps();
                }
                // Checks before waiting, so a moving player hears a step at once, then at most one
                // step every 0.4 s.
                yield return new WaitForSeconds(0.4f);
            }
        }
        public void SndHeartbeat(bool first)
        {
            if (first)
            {
                Vector3 diff = player.transform.position - enemy.transform.position;
                float distance = diff.magnitude;
                // per_now_rr works out to (distance - heartRateMinDist) / range * 100, so the rate
                // rises as the enemy closes in. Example: distances 0/100, rates 60/120 and
                // distance 25 give per_now_rr 25 and heartRate 60 + (60 * 75) / 100 = 105. Being
                // closer than heartRateMinDist makes the percent negative, and the clamp below
                // caps the result. Equal min and max distances make per_rr zero.
                if (distance <= heartRateMaxDist)
                {
                    float range_rr = heartRateMaxDist - heartRateMinDist;
                    float per_rr = range_rr / 100;
                    float distance_rr = heartRateMaxDist - distance;
                    float per_now_rr = (range_rr - distance_rr) / per_rr;
                    // The percent is truncated and the product is divided with integer division,
                    // so the rate changes in whole beats.
                    heartRate = minHeartRate + (((maxHeartRate - minHeartRate) * (100 - (int)per_now_rr)) / 100);
                    if (heartRate < minHeartRate)
                    {
                        heartRate = minHeartRate;
                    }
                    if (heartRate > maxHeartRate)
                    {
                        heartRate = maxHeartRate;
                    }
                }
                else if (distance > heartRateMaxDist)
                {
                    heartRate = minHeartRate;
                }
                else if (distance < heartRateMinDist)
                {
                    heartRate = maxHeartRate;
                }
                // Reduces to 20 / heartRate seconds, one third of a beat period; 105 gives about
                // 0.19 s. A heartRate of 0 makes it infinite.
                heartbeatInterval = 60 / (float)heartRate * 100 / 3f;
                heartbeatInterval = heartbeatInterval / 100;

                // Volume falls in a straight line from 1 at heartbeatVolMinDist to 0 at
                // heartbeatVolMaxDist and is then clamped. With distances 0/100 and distance 25 it
                // is 1 - 0.25 = 0.75.
                if (distance <= heartbeatVolMaxDist)
                {
                    float range_vol = heartbeatVolMaxDist - heartbeatVolMinDist;
                    float per_vol = range_vol / 100;
                    float distance_vol = heartbeatVolMaxDist - distance;
                    heartbeatVol = (range_vol - distance_vol) / per_vol;
                    heartbeatVol = heartbeatVol / 100;
                    heartbeatVol = 1 - heartbeatVol;
                    if (heartbeatVol < minHeartbeatVol)
                    {
                        heartbeatVol = minHeartbeatVol;
                    }
                    if (heartbeatVol > maxHeartbeatVol)
                    {
                        heartbeatVol = maxHeartbeatVol;
                    }
                }
                else if (distance >= heartbeatVolMaxDist)
                {
                    heartbeatVol = minHeartbeatVol;
                }
                else if (distance <= heartbeatVolMinDist)
                {
                    heartbeatVol = maxHeartbeatVol;
                }
                // Set only on the first beat of a pair, so the second beat plays with the same
                // value still on the player.
                heartbeatExPlayer.SetAisacControl("HeartbeatVolAisac", heartbeatVol);

            }
            SoundClassManager.ExPlayerStart(heartbeatExPlayer, acbAssetsMgr.playerCueReference, 1);
        }
        IEnumerator Heartbeat()
        {

            while (true)
            {
                // Tests heartRate from the previous pass, or the Inspector value on the first
                // pass, before SndHeartbeat(true) updates it. If minHeartRate is 60 or more, this
                // branch is no longer taken after the first computation.
                if (heartRate < 60)
                {
                    SndHeartbeat(true);
                    yield return new WaitForSeconds(0.25f);
                    SndHeartbeat(false);

                    // Adds a random gap of 0 to 5 s, so slow beats come at uneven times.
                    float randomTune = Random.Range(0f, 5f);
                    yield return new WaitForSeconds(heartbeatInterval * 3 + randomTune);
                }
                else
                {
                    SndHeartbeat(true);
                    // One cycle is interval + 2 * interval = 60 / heartRate seconds, so heartRate
                    // double beats play per minute; at 120 that is one every 0.5 s.
                    yield return new WaitForSeconds(heartbeatInterval);
                    SndHeartbeat(false);
                    yield return new WaitForSeconds(heartbeatInterval * 2);
                }
            }
        }

        public void SndRubbingClothes()
        {
            SoundClassManager.ExPlayerStart(exPlayer, acbAssetsMgr.playerCueReference, 2);
        }
        public void SndItemThrow()
        {
            SoundClassManager.ExPlayerStart(exPlayer, acbAssetsMgr.playerCueReference, 10);
        }
        public void SndHide()
        {
            SoundClassManager.ExPlayerStart(exPlayer, acbAssetsMgr.playerCueReference, 11);
        }
        public void SndPush()
        {
            if(!isPush)
            {
                SoundClassManager.ExPlayerStart(exPlayer, acbAssetsMgr.playerCueReference, 20);
                isPush = true;
            }
        }

        public void PushStop()
        {
            if (isPush)
            {
                // Stop acts on the whole shared exPlayer, so it also cuts any rubbing, throw, hide
                // or grab cue still playing on it.
                SoundClassManager.ExPlayerStop(exPlayer);
                isPush = false;
            }
        }

        public void SndGrab()
        {
            SoundClassManager.ExPlayerStart(exPlayer, acbAssetsMgr.playerCueReference, 21);
        }
        
    }
}
