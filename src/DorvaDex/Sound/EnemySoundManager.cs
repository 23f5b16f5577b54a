/*
 * Plays enemy sound cues through CRI Atom players, with only the footsteps placed in 3D. Start
 * builds three players and binds a 3D source and listener to the footsteps player alone. It then
 * finds the cue sheets on the object named SoundManager and starts a loop that plays a footstep
 * every second. Update copies the enemy and listener positions into that source and listener each
 * frame. The other cues play without 3D positioning whenever their public methods are called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DorvaDex.Sound
{
    public class EnemySoundManager : MonoBehaviour
    {
        CriWare.CriAtomExPlayer footstepsExPlayer;
        CriWare.CriAtomExPlayer screamExPlayer;
        CriWare.CriAtomExPlayer exPlayer;

        GameObject soundMgr;
        AcbAssetsManager acbAssetsMgr;

        CriWare.CriAtomEx3dSource footsteps3dSource;
        CriWare.CriAtomEx3dListener footsteps3dListener;

        [SerializeField]
        GameObject enemy;
        [SerializeField]
            GameObject listener;
        private void Start()
        {
            footstepsExPlayer = new CriWare.CriAtomExPlayer();
            screamExPlayer = new CriWare.CriAtomExPlayer();
            exPlayer = new CriWare.CriAtomExPlayer();

            footsteps3dSource = new CriWare.CriAtomEx3dSource();
            footsteps3dListener = new CriWare.CriAtomEx3dListener();
            footstepsExPlayer.Set3dSource(footsteps3dSource);
            footstepsExPlayer.Set3dListener(footsteps3dListener);
            soundMgr = GameObject.Find("SoundManager");
            // Throws at startup if no object is named SoundManager or it has no AcbAssetsManager,
            // and every Snd method reads cue references from it.
            acbAssetsMgr = soundMgr.GetComponent<AcbAssetsManager>();
            StartCoroutine(Footsteps());
        }

        private void Update()
        {
            // The Update calls after each SetPosition push the new coordinates to the sound
            // engine; without them the footsteps stay at the old position.
            footsteps3dSource.SetPosition(enemy.transform.position.x, enemy.transform.position.y, enemy.transform.position.z);
            footsteps3dSource.Update();
            footsteps3dListener.SetPosition(listener.transform.position.x, listener.transform.position.y, listener.transform.position.z);
            footsteps3dListener.Update();
        }

        public void SndEnemyFootsteps()
        {
            SoundClassManager.ExPlayerStart(footstepsExPlayer, acbAssetsMgr.enemyCueReference, 0);
        }

        IEnumerator Footsteps()
        {
            while (true)
            {
                // The wait comes before the cue, so the first footstep sounds one second after
                // Start. The loop plays whether or not the enemy is moving.
                yield return new WaitForSeconds(1f);

                SndEnemyFootsteps();
            }
        }

        public void SndEnemyScream()
        {
            SoundClassManager.ExPlayerStart(screamExPlayer, acbAssetsMgr.enemyCueReference, 20);
        }
        /// <summary>
        /// The trap, fall, growl, anger and capture cues share exPlayer, so each call replaces that
        /// player's selected cue; footsteps and scream each have their own player.
        /// </summary>
        public void SndFallIntoTrap()
        {
            SoundClassManager.ExPlayerStart(exPlayer, acbAssetsMgr.enemyCueReference, 10);
        }
        public void SndFallDown()
        {
            SoundClassManager.ExPlayerStart(exPlayer, acbAssetsMgr.enemyCueReference, 11);
        }
        public void SndGrowl()
        {
            SoundClassManager.ExPlayerStart(exPlayer, acbAssetsMgr.enemyCueReference, 21);
        }

        public void SndAnger()
        {
            SoundClassManager.ExPlayerStart(exPlayer, acbAssetsMgr.enemyCueReference, 22);
        }
        public void SndCapture()
        {
            SoundClassManager.ExPlayerStart(exPlayer, acbAssetsMgr.enemyCueReference, 23);
        }

    }
}
