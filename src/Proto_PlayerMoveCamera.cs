using UnityEngine;

public class Proto_PlayerMoveCamera : MonoBehaviour
{
    private float speed;
    public GameObject Camera;
    private Vector3 Pos;
    public bool IsHide;

    // Start is called before the first frame update
    void Start()
    {
        speed = 5;
        IsHide = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.W))
        {
            // Flattening y keeps a pitched camera from pushing the player up or down; the diagonal
            // speed is not normalized.
            Pos = speed * Camera.transform.forward * Time.deltaTime;
            Pos.y = 0;
            transform.position += Pos;
        }
        if (Input.GetKey(KeyCode.S))
        {
            Pos = speed * Camera.transform.forward * Time.deltaTime;
            Pos.y = 0;
            transform.position -= Pos;
        }
        if (Input.GetKey(KeyCode.A))
        {
            Pos = speed * Camera.transform.right * Time.deltaTime;
            Pos.y = 0;
            transform.position -= Pos;
        }
        if (Input.GetKey(KeyCode.D))
        {
            Pos = speed * Camera.transform.right * Time.deltaTime;
            Pos.y = 0;
            transform.position += Pos;
        }
        // Each press restarts the one pending EndHide, so hiding ends 2 s after the last press,
        // even while the key is still held.
        if(Input.GetKeyDown(KeyCode.Space))
        {
            IsHide = true;
            CancelInvoke("EndHide");
            Invoke("EndHide", 2.0f);
        }

    }

    void EndHide()
    {
        IsHide= false;
    }
}
