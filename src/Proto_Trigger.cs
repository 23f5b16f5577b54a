using UnityEngine;

public class Proto_Trigger : MonoBehaviour
{
    public bool StartChase;
    private bool IsChase;

    // Start is called before the first frame update
    void Start()
    {
        StartChase = false;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Only objects tagged "Player" toggle StartChase, which Proto_EnemyChase reads every frame.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            StartChase = true;
            IsChase = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            StartChase = false;
        }
    }
}
