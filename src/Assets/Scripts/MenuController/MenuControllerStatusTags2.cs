/*
 * Calls UpdateTagPositions every frame from Update; neither it nor CreateTag contains any
 * statements.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuControllerStatusTags2 : MonoBehaviour
{
    public GameObject tagOrefab;
    public ObjectTag objectTag;




    public void Update()
    {
        UpdateTagPositions();

    }
    public void CreateTag()
    {
        
    }

    public void UpdateTagPositions()
    {
        
    }
}
