/*
 * On scene start, reuses the PersistantController already in the scene or creates one from the
 * prefab at this object's position, then sets up the game UI for the active scene's build index.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ModSceneController : MonoBehaviour
{
    public GameObject persistantControllerPrefab;

    private void Awake()
    {
        PersistantController persistantController = FindObjectOfType<PersistantController>();
        if(persistantController == null)
        {
            persistantController = Instantiate(persistantControllerPrefab, transform.position, Quaternion.identity).GetComponent<PersistantController>();
        }
        persistantController.menuControllerGameStart.SetGameUI(SceneManager.GetActiveScene().buildIndex);
    }
}
