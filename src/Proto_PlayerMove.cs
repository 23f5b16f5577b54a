/*
 * Moves the object with WASD along its own forward and right axes at 5 units per second, only
 * while IsPlay is set.
 */
using UnityEngine;

public class Proto_PlayerMove : MonoBehaviour
{
    private float speed;
    public bool IsPlay;

    // Start is called before the first frame update
    void Start()
    {
        speed = 5;
    }

    // Update is called once per frame
    void Update()
    {
        if(IsPlay)
        {
            if(Input.GetKey(KeyCode.W))
            {
                // Keys are checked separately and add up, so W+D moves about 7.07 units per second
                // and opposite keys cancel.
                transform.position += speed * transform.forward * Time.deltaTime;
            }
            if(Input.GetKey(KeyCode.S))
            {
                transform.position -= speed * transform.forward * Time.deltaTime;
            }
            if(Input.GetKey(KeyCode.A))
            {
                transform.position -= speed * transform.right * Time.deltaTime;
            }
            if(Input.GetKey(KeyCode.D))
            {
                transform.position += speed * transform.right * Time.deltaTime;
            }
        }
   
    }
}
