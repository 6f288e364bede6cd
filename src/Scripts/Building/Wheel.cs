/*
 * Data for one selection-wheel category: its category, building types, and matching localisation
 * keys.
 */
using System.Collections.Generic;
using UnityEngine;

public class Wheel : MonoBehaviour
{
  public BuildingCategoryEnum categoryType;
  public List<BuildingTypesEnum> allBuildings;
  public List<string> currentWheelSelectionCategoryLocalisationKeys;
  public string currentWheelCategoryLocalisationKey;
}
