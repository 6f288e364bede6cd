/*
 * Holds the text and animator for one floating number.
 */
using UnityEngine;
using UnityEngine.UI;

public class FloatingNumberUIItem : MonoBehaviour
{
    public Text numberText;
    public Animator animator;
}
