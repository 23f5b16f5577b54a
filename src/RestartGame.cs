/*
 * Reloads the currently active scene, looked up by its name.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class RestartGame : MonoBehaviour
{
    public void RestartScene()
    {
        // 获取当前场景的名称并重新加载
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
