/*
 * Loads the scene named sceneName as soon as any key or mouse button is held.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceChangeFor0323OC : MonoBehaviour
{
    public string sceneName;
    void Update()
    {
        if (Input.anyKey)
        {
            ChangeScene(sceneName);
        }
    }
    public void ChangeScene(string sceneName) => SceneManager.LoadScene(sceneName);
}
