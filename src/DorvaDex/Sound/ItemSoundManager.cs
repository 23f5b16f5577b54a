/*
 * Plays item and puzzle cues from the item cue sheet. Start creates the players and looks up the
 * cue sheets on the object named SoundManager, so the public methods work only after Start has
 * run. Each method starts one fixed cue id.
 */
using UnityEngine;

namespace DorvaDex.Sound
{
    public class ItemSoundManager : MonoBehaviour
    {
        public CriWare.CriAtomExPlayer coinExPlayer;
        public CriWare.CriAtomExPlayer switchExPlayer;
        CriWare.CriAtomExPlayer puzzleClearExPlayer;

        GameObject soundMgr;
        AcbAssetsManager acbAssetsMgr;

        public static ItemSoundManager instance;

        private void Awake()
        {
        }
        // Start is called before the first frame update
        void Start()
        {
            // coinExPlayer and switchExPlayer are public but are replaced here, so a player
            // assigned before Start is overwritten.
            coinExPlayer = new CriWare.CriAtomExPlayer();
            switchExPlayer = new CriWare.CriAtomExPlayer();
            puzzleClearExPlayer = new CriWare.CriAtomExPlayer();
            if (acbAssetsMgr == null)
            {
                soundMgr = GameObject.Find("SoundManager");
                acbAssetsMgr = soundMgr.GetComponent<AcbAssetsManager>();
            }
        }

        // Update is called once per frame
        void Update()
        {

        }
        public void ItemSndCoinFalling()
        {
            SoundClassManager.ExPlayerStart(coinExPlayer, acbAssetsMgr.itemCueReference, 0);
        }

        public void SoundSwitchOn()
        {
            SoundClassManager.ExPlayerStart(switchExPlayer, acbAssetsMgr.itemCueReference, 1);
        }

        public void SndPuzzleClear()
        {    
            SoundClassManager.ExPlayerStart(puzzleClearExPlayer, acbAssetsMgr.itemCueReference, 3);
        }
        /// <summary>
        /// Shares the player with SndPuzzleClear, so it sets that player's cue to id 12 over
        /// whatever SndPuzzleClear selected.
        /// </summary>
        public void GetItem()
        {
            SoundClassManager.ExPlayerStart(puzzleClearExPlayer, acbAssetsMgr.itemCueReference, 12);
        }
    }
}
