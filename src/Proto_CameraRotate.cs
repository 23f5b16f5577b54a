using UnityEngine;

public class Proto_CameraRotate : MonoBehaviour
{
    public GameObject Player;
    private Vector3 Rotate;

    // Start is called before the first frame update
    void Start()
    {
        // Orbits around world up only, at 30 degrees per second.
        Rotate = new Vector3(0, 1, 0);
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKey(KeyCode.RightArrow))
        {
            transform.RotateAround(Player.transform.position, Rotate, -30 * Time.deltaTime);
        }
        if(Input.GetKey(KeyCode.LeftArrow))
        {
            transform.RotateAround(Player.transform.position, Rotate, 30 * Time.deltaTime);
        }
    }
}
