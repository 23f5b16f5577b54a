/*
 * Patrols an enemy back and forth along world z until the Proto_Trigger on Chase reports the
 * player. It then walks toward the player at 4 units per second while facing them. All of this
 * freezes while the player's Proto_PlayerMoveCamera has IsHide set.
 */
using UnityEngine;

public class Proto_EnemyChase : MonoBehaviour
{
    public GameObject Player;
    public GameObject Chase;
    private Proto_Trigger trigger;
    private float speed;
    private bool IsChase;
    private Vector3 TargetPos;
    private float x;
    private Proto_PlayerMoveCamera Hide;

    // Start is called before the first frame update
    void Start()
    {
        speed = 4;
        trigger = Chase.GetComponent<Proto_Trigger>();
        Hide = Player.GetComponent<Proto_PlayerMoveCamera>();
        IsChase = false;
    }

    // Update is called once per frame
    void Update()
    {
        if(Hide.IsHide == false)
        {
            if (IsChase == false)
            {
                x += 1 * Time.deltaTime;
                // The velocity is speed*sin(x), so the offset is 4*(1-cos x). That swings between
                // 0 and 8 units along z and reverses every π seconds, about 3.14 s.
                transform.position += new Vector3(0, 0, speed * Time.deltaTime * Mathf.Sin(x));
            }

            // The chase state mirrors the trigger every frame, so leaving the trigger area returns
            // the enemy to patrol from wherever it stands.
            if (trigger.StartChase == true)
            {
                IsChase = true;
            }
            else if (trigger.StartChase == false)
            {
                IsChase = false;
            }

            if (IsChase)
            {
                transform.position = Vector3.MoveTowards(transform.position, Player.transform.position, speed * Time.deltaTime);
                transform.LookAt(Player.transform);
            }
        }
        
    }
}
