/*
 * When the player collides with this wall, it turns its collider into a trigger and slides at
 * movespeed toward its start position plus TargetPosition, stopping on arrival. TargetPosition is
 * an offset, so (0, 0, 3) at 0.5 units per second takes 6 s.
 */
using UnityEngine;

public class MoveWallGimmick : MonoBehaviour
{
    [SerializeField] private float movespeed = 0.5f;
    [SerializeField] private Transform TargetTransform = null;
    [SerializeField] private Vector3 TargetPosition = Vector3.zero;
    private Vector3 OrigPos = Vector3.zero;
    BoxCollider MoveWallCol = null;

    private bool MoveBool = false;
    // Start is called before the first frame update
    void Start()
    {
        // The moved transform is always this object's own, whatever the inspector holds.
        TargetTransform = gameObject.transform;
        OrigPos = gameObject.transform.position;
        MoveWallCol = gameObject.GetComponent<BoxCollider>();
    }

    // Update is called once per frame
    void Update()
    {
        if (MoveBool == true)
            TargetTransform.position = Vector3.MoveTowards(TargetTransform.position, OrigPos + TargetPosition, movespeed * Time.deltaTime);
        // Exact equality works because MoveTowards returns the target itself once it is within one
        // step.
        if(TargetTransform.position == OrigPos + TargetPosition && MoveBool == true)
        {
            MoveBool = false; 
        }

    }

    public void MoveWall()
    {
        // A trigger collider raises no further OnCollisionEnter, so the wall starts moving only
        // once.
        MoveWallCol.isTrigger = true;
        MoveBool = true;
    }


    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            MoveWall();
            Debug.Log("MoveWall!");
        }
    }


}
