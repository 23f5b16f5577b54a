/*
 * When an object tagged Enemy enters the trigger while UseNum is above zero, FallDown tips it to
 * 90° on x, and Stan sets StanBool on its EnemyMove. After the wait passed to Stan, Stan turns it
 * back to 0° more slowly, restores its rotation and clears the flag. The two coroutines share the
 * OrigRotation and rotationSpeed fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class WireTrap : MonoBehaviour
{
    [SerializeField][Header("罠の使用可能回数")]
    [Tooltip("")]
    private int UseNum = 1;

    [SerializeField]
    [Header("トラップの対象オブジェクト(接触した相手が自動で格納されます。)")]
    [Tooltip("接触した相手を格納するゲームオブジェクト変数")]
    GameObject target;

    [SerializeField]
    [Header("")]
    private float T;

    private Rigidbody targetrb;
    float rotationSpeed;
    Vector3 OrigRotation;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    private void OnTriggerEnter(Collider other)
    {
        // UseNum counts how many times the trap triggers; the default of 1 allows one enemy.
        if(other.gameObject.tag == "Enemy" && UseNum > 0)
        {
            // Each new catch overwrites target, which Stan compares against at its end.
            target = other.gameObject;
            StartCoroutine(FallDown(target));
            // StartCoroutine runs FallDown up to its first yield before returning, so OrigRotation
            // is already set when Stan copies it.
            StartCoroutine(Stan(target, T));
            UseNum--;
        }
    }

    private IEnumerator FallDown(GameObject Target)
    {
        Vector3 currentRotation = Target.transform.localEulerAngles;
        // Stored in a field that Stan copies as it starts, for the final restore.
        OrigRotation = Target.transform.localEulerAngles;
        Vector3 origRotation = OrigRotation;


        // This compares raw angles; a start of x = 0 is 90 away and closes at 250° per second in
        // about 0.36 s.
        while (Mathf.Abs(currentRotation.x - 90f) > 0.1f)
        {
            currentRotation = Target.transform.localEulerAngles;
            rotationSpeed = 250f;
            float newX = Mathf.MoveTowardsAngle(currentRotation.x, 90f, Time.deltaTime * rotationSpeed);
            Target.transform.localEulerAngles = new Vector3(newX, currentRotation.y, currentRotation.z);
            yield return null;
        }
        // Snaps to exactly 90° on x, keeps the original y and sets z to 0.
        Target.transform.localEulerAngles = new Vector3(90f, origRotation.y, 0f);
    }

    private IEnumerator Stan(GameObject Target, float time)
    {
        Vector3 origRotation = OrigRotation;
        EnemyMove Escript = Target.GetComponent<EnemyMove>();
        // The enemy must have an EnemyMove, or this throws.
        Escript.StanBool = true;
        yield return new WaitForSeconds(time);
        Vector3 currentRotation = Target.transform.localEulerAngles;

        // DeltaAngle handles wraparound: x = 359.95 counts as 0.05 away. At 50° per second, 90°
        // takes about 1.8 s.
        while (Mathf.Abs(Mathf.DeltaAngle(currentRotation.x, 0f)) > 0.1f)
        {
            currentRotation = Target.transform.localEulerAngles;
            rotationSpeed = 50f;
            float newX = Mathf.MoveTowardsAngle(currentRotation.x, 0f, Time.deltaTime * rotationSpeed);
            Target.transform.localEulerAngles = new Vector3(newX, currentRotation.y, currentRotation.z);
            Debug.Log(currentRotation);
            yield return null;
        }
        // Restores the full starting angles, including the z that FallDown set to 0.
        Target.transform.localEulerAngles = origRotation;
        Escript.StanBool = false;
        // Runs last, and only for the last enemy caught, because destroying the trap stops its
        // coroutines.
        if (Target == target)
        {
            Destroy(this.gameObject);
        }
    }

}
