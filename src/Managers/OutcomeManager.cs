/*
 * Exposes a list of objective event outcomes; it has no logic.
 */
using System.Collections.Generic;
using UnityEngine;

public class OutcomeManager : MonoBehaviour
{
    public List<EventOutcome> allObjectiveOutcomes;
}
