/*
 * Charges throw power while Shift is held and throws a coin prefab with an impulse on release. It
 * plays a sound cue through a CRI Atom player and then blocks reuse for Itemcooltime seconds.
 * Throwing stops for good once Coin reaches zero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CriWare;
using DorvaDex.Sound;

public class ThrowEnemyAttractItemController : MonoBehaviour
{
    [SerializeField] private int Coin;
    [SerializeField] private GameObject CoinObj;
    [SerializeField] private Transform PlayerThrowPosition;
    [SerializeField] private Transform Player;
    [SerializeField] private float power;
    [SerializeField] private float Maxpower = 9.0f;
    [SerializeField] private UnityEngine.UI.Slider powerMeterslider;
    [SerializeField] private float Itemcooltime = 1.0f;
    [SerializeField] private bool AnableUse = true;
    private CriAtomExPlayer atomExPlayer;                         //アタムEXのプレイヤー
    private GameObject soundMgr;                                  //ツールによって作成されたボリュームマネージャー
    private AcbAssetsManager acbAssetsMgr;                        //ツールによって作成された音声管理スクリプト

    public int soundChange;

    // Start is called before the first frame update
    void Start()
    {
        power = 0;
        powerMeterslider.value = 0;

        atomExPlayer = new CriAtomExPlayer(); //アタムEXのプレイヤーを1つ分生成
        // Start needs an object named "SoundManager" carrying an AcbAssetsManager.
        soundMgr = GameObject.Find("SoundManager");
        acbAssetsMgr = soundMgr.GetComponent<AcbAssetsManager>();
    }

    // Update is called once per frame
    void Update()
    {
        // The slider shows power as a 0 to 1 fraction of Maxpower.
        powerMeterslider.value = power / Maxpower;       //パワーゲージの管理

        // && binds tighter than ||, so each Shift key counts only while AnableUse is true.
        if (Input.GetKeyDown(KeyCode.LeftShift) && AnableUse || Input.GetKeyDown(KeyCode.RightShift) && AnableUse)
        {
            Debug.Log("力を溜めるよ！");
        }
        if (Input.GetKey(KeyCode.LeftShift) && AnableUse || Input.GetKey(KeyCode.RightShift) && AnableUse)
        {
            // Power rises 0.05 per frame, so reaching 9 takes 180 frames, 3 s at 60 fps. The clamp
            // below catches float overshoot.
            if (power < Maxpower)
            {
                //パワーをある程度あげる
                power += 0.05f;
            }
            if (power > Maxpower)
            {
                //パワーが最大以上になったら戻す
                power = Maxpower;
            }
        }
        if (Input.GetKeyUp(KeyCode.LeftShift) && AnableUse || Input.GetKeyUp(KeyCode.RightShift) && AnableUse)
        {
            // Release throws with whatever was charged, including zero for a tap.
            StartCoroutine(ThrowingCoin(power));
        }
    }

    private void OnDestroy()
    {
        atomExPlayer.Dispose();
    }

    public IEnumerator ThrowingCoin(float Power)
    {
        //投げる方向
        var endvec = Player.forward;
        // The upward part grows with power: at 9 it is 0.27, and multiplied by 9 the impulse has
        // about 2.4 up and 9 along the horizontal facing.
        endvec.y = Power * 0.03f;
        //投げるオブジェクト
        GameObject coinInstance = Instantiate(CoinObj, PlayerThrowPosition.position, Quaternion.identity);  //コインを生成して

        coinInstance.GetComponent<Rigidbody>().AddForce(endvec * Power, ForceMode.Impulse);             //力を与える

        // AtomEXのプレイヤークラスを通して音声を再生する
        SoundClassManager.ExPlayerStart(atomExPlayer, acbAssetsMgr.playerCueReference, soundChange);

        // Each thrown coin is removed after 30 s.
        Destroy(coinInstance, 30.0f);
        Coin -= 1;
        Debug.Log("投げたよ！powerは" + power.ToString());
        // While AnableUse is false, all Shift handling is skipped; it stays false once Coin hits
        // zero.
        AnableUse = false;
        power = 0;
        yield return new WaitForSeconds(Itemcooltime);
        if (Coin > 0)
        {
            AnableUse = true;
        }
    }
}
