/*
 * Holds inspector-set data for a wheel: a panel count and localisation keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FullScreenSelectionWheel : MonoBehaviour
{
    public int numberOfFullScreenPanels;
    public List<string> fullScreenPanelLocalisationKeys;
}
