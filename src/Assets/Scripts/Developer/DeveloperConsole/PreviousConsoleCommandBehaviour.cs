/*
 * Holds the UI Text used to show a previously entered console command.
 */
using UnityEngine;
using UnityEngine.UI;

using Scripts.Developer.DeveloperConsole;

public class PreviousConsoleCommandBehviour : MonoBehaviour
{
    #region Variables

    public Text previousCommandText;

    #endregion

    #region Unity Methods
    #endregion

}
