using UnityEngine;
using CriWare;

namespace DorvaDex.Sound
{
public class SoundManager : MonoBehaviour
{
    [SerializeField, Header("0=バイノーラル")]
    int mode;
    int nowMode = -1;
    public GameObject listenerObj;
    public GameObject cameraObj;
    public GameObject playerHead;
    [SerializeField,Header("0=プレイヤー基準,1=カメラ基準")]
    int lisnerMode;
    CriAtomExPlayer exPlayer;

    AcbAssetsManager acbAssetsManager;
    // Start is called before the first frame update
    void Start()
    {
        exPlayer = new CriAtomExPlayer();
        acbAssetsManager = this.gameObject.GetComponent<AcbAssetsManager>();
    }

    // Update is called once per frame
    void Update()
    {
        // nowMode starts at -1, so the first Update applies the mode; after that the binauralizer
        // is toggled only on a change. Values other than 0 and 1 are ignored.
        if(nowMode!=mode)
        {
            if(mode==0)
            {
                CriAtomExAsr.EnableBinauralizer(true);
                nowMode = mode;
            }
            if (mode == 1)
            {
                CriAtomExAsr.EnableBinauralizer(false);
                nowMode = mode;
            }
        }
        // 0 puts the listener at the player's head and any other value puts it at the camera. The
        // listener is moved every frame.
        if(lisnerMode==0)
        {
            listenerObj.transform.position = playerHead.transform.position;
        }
        else
        {
            listenerObj.transform.position = cameraObj.transform.position;
        }
    }

    public void ClearSound()
    {
        SoundClassManager.ExPlayerStart(exPlayer, acbAssetsManager.systemCueReference, 1);
    }
}
}
