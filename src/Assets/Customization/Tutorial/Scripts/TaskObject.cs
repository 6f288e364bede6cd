using UnityEngine;
using UnityEngine.UI;

public class TaskObject : MonoBehaviour
{
    [SerializeField] public Text taskText;
    [SerializeField] public Image taskImage;
    [SerializeField] public Animator animator;
    /// <summary>
    /// Hashed once per instance rather than on each call.
    /// </summary>
    int taskCompleteHash = Animator.StringToHash("TaskComplete");

    /// <summary>
    /// Sets the animator parameter to be true to play the animation
    /// </summary>
    public void CompleteTask()
    {
        // Nothing here sets the flag back to false, so the completed state stays.
        animator.SetBoolParam(taskCompleteHash, true);
    }


}
