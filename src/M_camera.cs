/*
 * Keeps the camera at a fixed offset from the player, taken from their scene positions at Start,
 * without changing rotation.
 */
using UnityEngine;

public class M_camera : MonoBehaviour
{
    public GameObject player;
    public Vector3 offset;


    void Start()
    {
        offset = transform.position - player.transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        transform.position = player.transform.position + offset;
    }
}
