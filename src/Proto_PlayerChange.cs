/*
 * Swaps control between two objects on Space. It flips IsPlay on the Proto_PlayerMove and
 * Proto_Buddy of both, so the controlled one takes WASD input and the other switches to following.
 */
using UnityEngine;

public class Proto_PlayerChange : MonoBehaviour
{
    public GameObject player;
    public GameObject buddy;
    private Proto_PlayerMove Pmove1;
    private Proto_PlayerMove Pmove2;
    private Proto_Buddy Bmove1;
    private Proto_Buddy Bmove2;

    // Start is called before the first frame update
    void Start()
    {
        Pmove1 = player.GetComponent<Proto_PlayerMove>();
        Bmove1 = player.GetComponent<Proto_Buddy>();
        Pmove2 = buddy.GetComponent<Proto_PlayerMove>();
        Bmove2 = buddy.GetComponent<Proto_Buddy>();
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Space))
        {
            // Only the first object's state decides the swap; the second is always set to its
            // opposite.
            if(Pmove1.IsPlay == true)                
            {
                Pmove1.IsPlay = false;
                Bmove1.IsPlay = false;
                Pmove2.IsPlay = true;
                Bmove2.IsPlay = true;
            }
            else
            {
                Pmove1.IsPlay = true;
                Bmove1.IsPlay = true;
                Pmove2.IsPlay = false;
                Bmove2.IsPlay = false;
            }
        }
    }
}
