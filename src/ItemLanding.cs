/*
 * Raises landingbool for LandingTime seconds after every collision and records where it happened
 * in SasoiCoinLandingPosition, for other scripts to read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DorvaDex.Sound;

public class ItemLanding : MonoBehaviour
{
    [SerializeField] public bool landingbool = false;
    [SerializeField] private float LandingTime = 1;
    public Vector3 SasoiCoinLandingPosition;
    private ItemSoundManager itemSndMgr;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnCollisionEnter(Collision collision)
    {
        // Each collision starts its own coroutine, so an earlier one can clear the flag before a
        // later window ends.
        StartCoroutine(LandingBoolSecound());
        SasoiCoinLandingPosition = gameObject.transform.position;
    }

    IEnumerator LandingBoolSecound()
    {
        landingbool = true;
        yield return new WaitForSeconds(LandingTime);
        landingbool = false;
    }
}
