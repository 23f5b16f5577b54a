/*
 * Makes this object follow Player when it is not the controlled one (IsPlay false). When it drifts
 * more than 3 units away, a chase starts one second later and moves it at 5 units per second on
 * its own height until within 2 units.
 */
using UnityEngine;

public class Proto_Buddy : MonoBehaviour
{
    public GameObject Player;
    private bool IsChase;
    private bool IsChange;
    private float Distance;
    private Vector3 PlayerPos;
    private Vector3 BuddyPos;
    public bool IsPlay;

    void Start()
    {
        IsChase = false;
        IsChange = false;
    }

    void Update()
    {
        if(IsPlay == false)
        {
            PlayerPos = Player.transform.position;
            BuddyPos = transform.position;

            Distance = Mathf.Sqrt((PlayerPos.x - BuddyPos.x) * (PlayerPos.x - BuddyPos.x) + (PlayerPos.y - BuddyPos.y) * (PlayerPos.y - BuddyPos.y) + (PlayerPos.z - BuddyPos.z) * (PlayerPos.z - BuddyPos.z));

            if (Distance > 3 && IsChange == false)
            {
                // IsChange stops a new delayed start from being queued every frame while the buddy
                // is still far; it resets only when a chase ends.
                Invoke("StartChase", 1);
                IsChange = true;
            }


            if (IsChase)
            {
                // Matching the heights keeps the buddy moving horizontally only.
                PlayerPos.y = BuddyPos.y;
                transform.position = Vector3.MoveTowards(BuddyPos, PlayerPos, 5 * Time.deltaTime);
                if (Distance < 2)
                {
                    IsChange = false;
                    IsChase = false;
                }
            }
        }

    }

    void StartChase()
    {
        IsChase = true;
    }

    void EndChase()
    {
        if(Distance < 2)
        {
            IsChase = false;
        }
    }
}
