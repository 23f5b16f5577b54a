/*
 * Moves a Rigidbody player relative to the main camera's horizontal axes and lets it grab a
 * touched "Keyitem" object by parenting it to the player, using the Z key or the Fire1 action. The
 * flag oshidasi marks a grab, and objectToAttach is the object in hand. While oshidasi is set,
 * FixedUpdate drops the physics move and nudges the transform directly at 30% speed. Collision
 * handlers record the grab target, consume "Key" objects to activate an M_intera on targetObject,
 * and show the clear text on reaching "Goal".
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using TMPro;


public class PlayerMoveController : MonoBehaviour
{
    [SerializeField] private float moveSpeed = 10f;         // ˆÚ“®‘¬“x
    [SerializeField] private float speed = 10f;         // ˆÚ“®‘¬“x
    [SerializeField] private float jumpSpeed = 6f;          // ƒWƒƒƒ“ƒvë“x
    [SerializeField] private float rotateSpeed = 10f;       // ‰ñ“]‘¬“x
    [SerializeField] private float moveDistance = 10f;  // ˆÚ“®‹——£
    [SerializeField] private float maxSpeed = 10f;          // Å‘å‹——£

    public float groundCheckDistance = 0.3f;        // °ÚÝÌ×³ÝÄÞ‹——£
    public float stepHeight = 0.5f;                 // ŠKíß‚ÌÙ°³ÄÞ

    private Rigidbody rB;
    public bool onGround = false;
    public bool avoid = false;
    public GameObject player;
    public bool oshidasi = false;
    private Transform objectToAttach;
    public LayerMask groundLayer;

    public bool Tarch = false;

    public bool Goal = false;
    public bool Clear = false;
    // ÚÝÌ×³ÝÄÞ˜A”
    private bool isGrounded;


    [SerializeField] public GameObject targetObject;

    public TextMeshProUGUI gameclearText;

    private PlayerControls playerControls;   //PlayerControls

    public bool isMoving = false;

    public bool ClearScene = false;

    private void OnEnable()
    {
        // A new PlayerControls is built on every enable and disposed on disable, so the handlers
        // below are attached to a fresh instance each time.
        playerControls = new PlayerControls();

        // Press and release of Fire1 map to grab and let go, which gives a hold-to-carry control
        // alongside the Z key path in Update.
        playerControls.Player1.Fire1.performed += ctx => OnFireButtonPressed();
        playerControls.Player1.Fire1.canceled += ctx => OnFireButtonReleased();
        playerControls.Enable();
    }

    private void OnDisable()
    {
        playerControls.Disable();
        // Disable comes first so no action callbacks fire on the instance being disposed.
        playerControls.Dispose();
    }


    void Start()
    {
        // MovePlayer and MoveForward both go through this Rigidbody.
        rB = GetComponent<Rigidbody>();
        onGround = true;
        oshidasi = false;
    }

    void Update()
    {
        if (avoid)
        {
            if (Input.GetKeyDown(KeyCode.B))
            {
                MoveForward();
            }
        }

        // Space always dashes, while B only dashes when avoid is set, and both use the same
        // impulse.
        if(Input.GetKeyDown(KeyCode.Space))
        {
            MoveForward();
        }

        //Œ³‚Ì•¨‚ª¶‘¶‚µ‚Ä‚¢‚éëŒÙ­S’DŽž‚ÉˆÚ“®‚¾‚ÆÌ×¹¯Ìß‚ªˆÚ“®‚·‚é
        if (!oshidasi && objectToAttach != null && Input.GetKeyDown(KeyCode.Z))
        {
            // The target comes from OnCollisionStay, so this only grabs while the player is
            // touching, or has not yet left, a "Keyitem".
            objectToAttach.SetParent(transform);
            Debug.Log("オブジェクトを親にしました");
            oshidasi = true;
        }

        // Releasing the Z key drops the object, whichever path grabbed it; unlike
        // OnFireButtonReleased this path leaves Tarch set.
        if (oshidasi)
        {
            // “Á’è‚ÌƒL[‚ª‰Ÿ‚³‚ê‚½‚©”»’è
            if (Input.GetKeyUp(KeyCode.Z))
            {
                // •¨‚ðŒ³‚Ì”z’u‚É–ß‚·
                objectToAttach.SetParent(null);
                Debug.Log("親子関係を解除しました");
                oshidasi = false;
            }
        }
    }
    private void FixedUpdate()
    {
        // y is zeroed so camera pitch does not tilt movement; the vectors are normalized only
        // after being combined below.
        Vector3 cameraForward = Camera.main.transform.forward;
        cameraForward.y = 0f;

        Vector3 cameraRight = Camera.main.transform.right;
        cameraRight.y = 0f;

        if (!oshidasi)
        {



            //¶‰E•ûŒü“ü—Í—p
            float x = Input.GetAxis("Horizontal");

            //ã‰º•ûŒü“ü—Í—p
            float z = Input.GetAxis("Vertical");

            //à“®“ü—Í‚Ì‚ÝºÞ°½×ººÊÞ‰»‚·‚é
            Vector3 moveForward = (cameraRight * x + cameraForward * z).normalized;
            // normalized keeps diagonal input from moving faster. In FixedUpdate Time.deltaTime is
            // the fixed step, so speed 10 with a 0.02 s step gives 0.2 units per step, and zero
            // input stays a zero vector.
            moveForward *= speed * Time.deltaTime;

            //À•W‚ðØ‚è‘Ö‚¦
            MovePlayer(moveForward);

            // ˆÚ“®“ü—Í‚ª‚ ‚é‚©‚ÇA‚È‚¢‚©‚Ì”»’è
            if (x != 0f || z != 0f)
            {
                // isMoving follows the raw axis values, not the size of the resulting move.
                isMoving = true;
            }
            else
            {
                isMoving = false;
            }
        }

        if (oshidasi)
        {
            // Tarch is held true for the whole time an object is carried.
            Tarch = true;

            //¶‰E•ûŒü“ü—Í—p
            float x = Input.GetAxis("Horizontal");

            //ã‰º•ûŒü“ü—Í—p
            float z = Input.GetAxis("Vertical");

            //à“®“ü—Í‚Ì‚ÝºÞ°½×ººÊÞ‰»‚·‚é
            Vector3 moveForward = (cameraRight * x + cameraForward * z).normalized;

            // A flat unit vector cannot have both |x| and |z| above 0.9, so at most one of these
            // two blocks runs. Input more than about 26° off a world axis does not move the player
            // at all while carrying.
            if (moveForward.z > 0.9f || moveForward.z < -0.9f)
            {
                // With speed 10 and a 0.02 s step this shifts 0.06 units per step, writing the
                // transform directly instead of going through the Rigidbody.
                moveForward *= speed * 0.3f * Time.deltaTime;
                gameObject.transform.position += moveForward;
            }

            if (moveForward.x > 0.9f || moveForward.x < -0.9f)
            {
                moveForward *= speed * 0.3f * Time.deltaTime;
                gameObject.transform.position += moveForward;
            }

            // ˆÚ“®“ü—Í‚ª‚ ‚é‚©‚ÇA‚È‚¢‚©‚Ì”»’è
            if (x != 0f || z != 0f)
            {
                isMoving = true;
            }
            else
            {
                isMoving = false;
            }
        }

    }

    // ˆÚ“®‚Ì‘€•ì—p“ü—Í‚ðŽžŠÔ‚â‘€ì‹@í‚ª‚Å‚«‚½‚çŠÙ­S’D“ü—p‚É’u‚«Š·‚¦‚½‚¢
    private void MovePlayer(Vector3 direction)
    {
        // ˆÚ“®ˆ—

        // —ÍˆÚ“®ˆ—ƒo[ƒWƒ‡ƒ“B“®ˆê‹“j

        // ˆÚ“®ˆ—ƒo[ƒWƒ‡ƒ“BTrasT‚³‚Ì–â‘è•t‹ß‚©‚ç“®‚«‚ª•s‘R‚Æ‚È‚é
        Vector3 movePosition = transform.position + direction;
        // Turning slerps a fraction deltaTime*rotateSpeed of the remaining angle per step, for
        // example 0.02*10 = 0.2, and is skipped for zero input because LookRotation needs a
        // non-zero direction. Velocity, including any dash from MoveForward, is then clamped to
        // maxSpeed.
        rB.MovePosition(movePosition);

        // ‰ñ“]ˆ—‚ÍÙÝÄÞÌÞÛ¯¸ÄÞ‚ðŽg‚í‚È‚¢‚É‚Ì‚¾‚ª•K—v
        if (direction.magnitude > 0f)
        {
            //// ‰ñ“]‚³‚¹‚éÛÝÝÄÞÉ–Ú•W‚Æ‚È‚é•ûŒü‚ðŒvŽZ
            Quaternion targetRotation = Quaternion.LookRotation(direction);

            //// ‰ñ“]‚³‚¹‚ÜÙÝÄÞÌÞÛ¯¸Ä‚É•ûŒüÝÄØÝ‚¦‚Ä‚¢‚é
            rB.MoveRotation(Quaternion.Slerp(rB.rotation, targetRotation, Time.deltaTime * rotateSpeed));
        }

        // ‘¬“x‚ÆŒü‚«‚ÌŠ¯·ÌŞÐÈÏÝÄÞi -- ˜-¸-˜-¸-˜-¸- ‚Ú‚«‚ÚÝÄÞi³‚ª¸‚ÉÏÝÄÞ)È®ûÊÞj
        if (rB.velocity.magnitude > maxSpeed)
        {
            // ¬æ‰~–Ú’†‚É—ˆ‚éÌÞ¯¼««º²½Þ‚Ìl 
            rB.velocity = rB.velocity.normalized * maxSpeed;
        }
    }

    /// <summary>
    /// Any contact with a "Keyitem" sets Tarch and remembers the object, so the Z grab in Update
    /// and the Fire1 grab in OnFireButtonPressed have a target until contact ends.
    /// </summary>
    private void OnCollisionStay(Collision collision)
    {

        if (collision.gameObject.CompareTag("Keyitem"))
        {
            Tarch = true;
            // Each stay callback overwrites the target with the latest touching "Keyitem", even
            // while something is already being carried.
            objectToAttach = collision.transform;

        }
    }

    private void OnCollisionExit(Collision collision)
    {
        // The target is kept while carrying, so release still has the object after contact ends.
        if (!oshidasi && collision.transform == objectToAttach)
        {
            objectToAttach = null;
        }
    }


    private void OnCollisionEnter(Collision collision)
    {
        // •¨‚ÆÚÝÌ×³ÝÄÞ‚µ‚½‚ç‘å‚«‚³‚ðŒ³‚É–ß‚·
        if (collision.gameObject.CompareTag("Key"))
        {
            Goal = true;
            // The key is destroyed on first contact, so Goal and the activation below happen once
            // per key object.
            Destroy(collision.gameObject);
            // “Á’è‚ÌÌÂÞ»Ä‚Ìô²ÏÝÉ·ËÞÝÄÞ‚ðŽæ“¾‚·‚é
            if (targetObject != null)
            {
                // If targetObject or its M_intera is missing, the key is still consumed but
                // nothing is activated.
                M_intera M_interaScript = targetObject.GetComponent<M_intera>();

                if (M_interaScript != null)
                {
                    // isActive‚çÂÀÛ¸‚ÉÝÄØÝ‚·‚é
                    M_interaScript.Active = true;
                    Debug.Log("Target's isActive is set to true");
                }
            }
        }

        if(collision.gameObject.CompareTag("Goal"))
        {
            // gameclearText must be assigned for this branch to work.
            gameclearText.gameObject.SetActive(true);
            ClearScene = true;
        }
    }

    private void MoveForward()
    {
        // ‚»‚ÌƒIƒuƒWƒFƒNƒg‚ÌŠî€‚Æ‚È‚éÌÄÙÉØ¸‚ðŽ¯•Ê
        Vector3 moveForwardLocalDir = transform.forward * moveDistance;
        // VelocityChange ignores mass and adds moveDistance units per second along the facing
        // direction; the next MovePlayer clamps the total to maxSpeed.
        rB.AddForce(moveForwardLocalDir, ForceMode.VelocityChange);
    }


    /// <summary>
    /// ○ボタンを押したら掴む
    /// </summary>
    void OnFireButtonPressed()
    {
        // ○ボタンが押された時の処理
        // ボタンが押されたかを判定
        if(!oshidasi && Tarch == true)
        {


        // ある通常のアクションを実⾏する
         Debug.Log("○ボタンを押しました");
            // Grabbing needs both the Tarch flag from contact and a live target.
            if (objectToAttach != null)
            {
                objectToAttach.SetParent(transform);
                Debug.Log("オブジェクトを親にしました");

                oshidasi = true;
            }
        }

    }

    /// <summary>
    /// 掴んでいる物があれば離す
    /// </summary>
    public void DetachObjectIfAttached()
    {
        // Other code can force a release through this; it does nothing when nothing is carried.
        OnFireButtonReleased();
    }

    /// <summary>
    /// ボタンを離したら解除
    /// </summary>
    void OnFireButtonReleased()
    {
        // ○ボタンが離された時の処理
        // ボタンが離されたかを判定
        if (oshidasi && objectToAttach != null)
        {
            // タグでつけていた物を親から外す
            
            objectToAttach.SetParent(null);
            Debug.Log("オブジェクトを親から外しました");
            oshidasi = false;
            // Clearing Tarch means a new contact must happen before Fire1 can grab again.
            Tarch = false;
      
        }

    }

}
