/*
 * Static helpers that wrap CRI Atom cue-sheet loading and the starting and stopping of players, so
 * callers need no instance.
 */
using UnityEngine;

namespace DorvaDex.Sound
{
    public class SoundClassManager : MonoBehaviour
    {
        public static void LoadAcb(CriWare.Assets.CriAtomCueReference cueReference)
        {
            cueReference.AcbAsset.LoadImmediate();
        }

        public static void UnLoadAcb(CriWare.Assets.CriAtomCueReference cueReference)
        {
            cueReference.AcbAsset.Unload();
        }

        public static void ExPlayerStart(CriWare.CriAtomExPlayer atomExPlayer,
                                         CriWare.Assets.CriAtomCueReference cueReference, int id)
        {
            // Selects the cue by numeric id in the cue sheet behind the asset handle, replacing
            // the player's previous cue, then starts it.
            atomExPlayer.SetCue(cueReference.AcbAsset.Handle, id);
            atomExPlayer.Start();
        }

        public static void ExPlayerStop(CriWare.CriAtomExPlayer atomExPlayer)
        {
            atomExPlayer.Stop();
        }
    }
}
