using UnityEngine;

/// <summary>
/// Empty component; currently it has no behaviour.
/// </summary>
public class ListenerMove : MonoBehaviour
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
