/*
 * Stores the target scene index, switches the game UI to mode 1 and loads build index 1.
 * SceneLoader later reads that index back from here.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneController : MonoBehaviour
{
    [SerializeField] PersistantController persistantController;
    public int sceneToLoad;

    public void LoadScene(int p_sceneToLoad)
    {
        sceneToLoad = p_sceneToLoad;
        persistantController.menuControllerGameStart.SetGameUI(1);
        SceneManager.LoadScene(1);
    }
}
