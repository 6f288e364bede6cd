using Pathfinding;
using UnityEngine;

//Main script for handling crew navigation related to the AstarPathfind Pro
// /Packages/com.arongranberg.astar/AstarPathfindingProject/
public class ObjectMovement : MonoBehaviour
{

    /// <summary>
    /// Holds this object's destination setter; Start and Update below do nothing.
    /// </summary>
    public AIDestinationSetter currentAIDestinationSetter;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
