using UnityEngine;

public class Proto_CameraMove : MonoBehaviour
{
    public GameObject Player;
    private Vector3 Pos;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        Pos = Player.transform.position;
        Pos.y += 1;

        // Sits 5 units behind along its own facing, 1 unit above the player, so the rotation set
        // by Proto_CameraRotate decides the viewing side.
        transform.position = Pos + transform.forward * -5;
    }
}
