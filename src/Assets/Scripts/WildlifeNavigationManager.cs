/*
 * Empty MonoBehaviour; its Start and Update do nothing.
 */
using UnityEngine;

public class WildlifeNavigationManager : MonoBehaviour
{
    private void Start()
    {
       
    }

    private void Update()
    {
      
    }
}
