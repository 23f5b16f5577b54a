/*
 * FixedUpdate moves the transform directly from the input axes and turns its facing toward the
 * motion. At full axis, speed 10 and a 0.02 s physics step, that is 0.2 units per step. Update
 * adds a burst of velocity through the Rigidbody on Space, or on B while kaihi is true. The burst
 * goes along the current facing, so it follows the last movement direction.
 */
using UnityEngine;

public class PlayerMove : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so the object needs a Rigidbody.
    /// </summary>
    Rigidbody rB;
    //移動速度を格納する変数
    [SerializeField]
    [Header("プレイヤーの動く速度")]
    [Tooltip("")]
    public float speed = 10f;

    //回頭スピード
    [SerializeField]
    [Header("回頭の速さ")]
    [Tooltip("回頭の速さを格納するfloat型の変数です")]
    private float rotSpeed = 10f;

    //回避アクションの移動距離を格納する変数
    [SerializeField]
    [Header("回避アクションの移動距離")]
    [Tooltip("一回の回避アクションの距離を格納するfloat型の変数です")]
    private float moveDistance = 10f;

    [SerializeField]
    public bool onGround = false;

    /// <summary>
    /// B triggers the burst only while this is true; Space ignores it.
    /// </summary>
    public bool kaihi = false;


    // Start is called before the first frame update
    void Start()
    {
        rB = GetComponent<Rigidbody>();
        onGround = true; // 初期状態で地面にいるように設定
    }

    // Update is called once per frame
    void Update()
    {
        //移動アクションを実行する条件式
        //まずは回避アクション
        if (kaihi && Input.GetKeyDown(KeyCode.B))
        {
            // Space and B both call MoveForward, so pressing both in one frame applies the burst
            // twice.
            MoveForward();
        }
        //スペースキー
        if (Input.GetKeyDown(KeyCode.Space))
        {
            MoveForward();
        }
    }

    //Unityの物理演算の計算タイミングのときに実行される関数
    void FixedUpdate()
    {
        //左方向
        float x = Input.GetAxis("Horizontal") * speed * Time.deltaTime;

        //前方向
        float z = Input.GetAxis("Vertical") * speed * Time.deltaTime;

        //Vector3型の移動する方向を格納する変数
        //結果(左・右・前・後)
        Vector3 moveVec = new Vector3(x, 0, z);

        //オブジェクトの移動処理
        transform.position += moveVec;

        //オブジェクトを進行方向に向ける処理
        //計算式
        //transform.forward = Vector3.Slerp(回頭する対象の向き,回転したい方向, Time.deltaTime〜〜〜が示すフレーム回数 * 回転速度)
        transform.forward = Vector3.Slerp(transform.forward, moveVec, Time.deltaTime * rotSpeed);
    }


    private void MoveForward()
    {

        // forward has unit length, so the burst's magnitude equals moveDistance.
        Vector3 moveVec = transform.forward * moveDistance;
        // VelocityChange ignores mass: with the default, the body gains 10 units per second along
        // its facing at once.
        rB.AddForce(moveVec, ForceMode.VelocityChange);
    }
}
