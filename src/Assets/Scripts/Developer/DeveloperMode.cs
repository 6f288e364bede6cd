/*
 * Singleton of developer toggles reached through DeveloperMode.DM. The first instance to Awake
 * claims the static slot; any later one destroys only its own component, leaving its GameObject
 * alive.
 */
using UnityEngine;

//Singleton Patterns
public class DeveloperMode : MonoBehaviour
{
    public static DeveloperMode DM;
    public bool isDevMode;
    public bool startGameplayEventSystemAtGameStart;
    public bool skipIntro;
    public bool instantBuildMode;
    public bool godMode;
    public bool placeInDarkness;
    public bool buildingsRequireCrewPowerOxygen;

    public bool tutorialActive;

    public bool loadDeveloperSaves;

    private void Awake()
    {
        if (DM != null)
        {
            Destroy(this);
        }
        else
        {
            DM = this;
        }
    }

}
