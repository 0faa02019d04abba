/*
 * Makes the persistent Updater exist and be active, then loads build-index scene 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PreloadGame : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        Updater.Instance.gameObject.SetActive(true);
        SceneManager.LoadScene(1);
    }
}
