/*
 * Passes each of the four cue references to SoundClassManager.LoadAcb when the component wakes and
 * to UnLoadAcb when it is destroyed, in the same order both times.
 */
using UnityEngine;
using CriWare.Assets;

namespace DorvaDex.Sound
{
    /// <summary>
    /// Holds the cue sheets on the "SoundManager" object; loads them on Awake and unloads them on
    /// OnDestroy.
    /// </summary>
    public class AcbAssetsManager : MonoBehaviour
    {
        public CriAtomCueReference playerCueReference;
        public CriAtomCueReference enemyCueReference;
        public CriAtomCueReference itemCueReference;
        public CriAtomCueReference systemCueReference;

        /// <summary>
        /// Awake runs once, when the object first becomes active, so the references must be set
        /// before then; one assigned later is never loaded here.
        /// </summary>
        private void Awake()
        {
            SoundClassManager.LoadAcb(playerCueReference);
            SoundClassManager.LoadAcb(enemyCueReference);
            SoundClassManager.LoadAcb(itemCueReference);
            SoundClassManager.LoadAcb(systemCueReference);
        }

        private void OnDestroy()
        {
            SoundClassManager.UnLoadAcb(playerCueReference);
            SoundClassManager.UnLoadAcb(enemyCueReference);
            SoundClassManager.UnLoadAcb(itemCueReference);
            SoundClassManager.UnLoadAcb(systemCueReference);
        }
    }
}
