/*
 * Unloads the scene at build index 0 as soon as this object starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class RENDABEXUnloadMain : MonoBehaviour
{
    private void Start()
    {
        SceneManager.UnloadSceneAsync(0);
    }
}
