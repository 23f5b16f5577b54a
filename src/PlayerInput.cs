using UnityEngine;

/// <summary>
/// Carries no behaviour; PlayerHiding only switches its enabled flag.
/// </summary>
public class PlayerInput : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
