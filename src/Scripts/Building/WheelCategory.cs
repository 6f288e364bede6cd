/*
 * Adds nothing to Wheel; it is the element type of allWheelCategories.
 */
using UnityEngine;

public class WheelCategory : Wheel
{

}
