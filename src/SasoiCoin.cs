using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DorvaDex.Sound;
public class SasoiCoin : MonoBehaviour
{
    [SerializeField] bool Landing = false;
    [SerializeField] GameObject EnemyObject = null;

    private Vector3 SasoiCoinPosition;

    private ItemSoundManager itemSndMgr;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (itemSndMgr == null)
        {
            itemSndMgr = this.gameObject.GetComponent<ItemSoundManager>();
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Looked up by name on each collision, so only the first object named "Enemy" is lured.
        EnemyObject = GameObject.Find("Enemy");
        // Landing on anything but the player opens a 1 s lure window and plays the falling sound.
        if (collision.gameObject.tag != "Player")
        {
            SasoiCoinPosition = this.transform.position;
            // A new landing restarts the 1 s window instead of letting an earlier one close it.
            StopAllCoroutines();
            StartCoroutine(LandingBool());
            itemSndMgr.ItemSndCoinFalling();
        }
    }

    /// <summary>
    /// While the window is open, that enemy inside the trigger is sent to the landing spot.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if(other.gameObject == EnemyObject && Landing == true)
        {
            EnemyObject.GetComponent<UnityEngine.AI.NavMeshAgent>().destination = SasoiCoinPosition;
        }
    }

    public IEnumerator LandingBool()
    {
        Landing = true;
        yield return new WaitForSeconds(1);
        Landing = false;
    }
 
}
