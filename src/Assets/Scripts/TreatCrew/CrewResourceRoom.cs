using UnityEngine;

/// <summary>Marks the room where crew collect their supplies; the building manager keeps the main one.</summary>
public class CrewResourceRoom : MonoBehaviour
{
}
