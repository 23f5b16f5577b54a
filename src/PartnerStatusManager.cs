using UnityEngine;
using DorvaDex.Sound;

public class PartnerStatusManager : MonoBehaviour
{
    /// <summary>
    /// Starts false. This class has no other state or behaviour.
    /// </summary>
    bool PartnerWithPlayer = false;
   

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
       
    }
}
