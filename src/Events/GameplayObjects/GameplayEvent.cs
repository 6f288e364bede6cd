/*
 * Asset holding one gameplay event's data: difficulty, type, name, description, an active flag and
 * a linked object. The event manager branches on the type when the event runs.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Create Gameplay Event", menuName = "Gameplay Event")]
public class GameplayEvent : ScriptableObject
{
    public enum GameplayEventDifficulty {Easy, Medium, Hard}
    public GameplayEventDifficulty gameplayEventDifficulty;    
    public enum GameplayEventType {DamagedBuilding,TentacleEvent}
    public GameplayEventType gameplayEventType;

    public string gameplayEventName;
    public string gameplayEventDescription;
    public bool gameplayEventActive;

    public GameObject gameplayEventGameObject;
}
