/*
 * Holds inspector references to the intro and game canvases, fade animators and intro title area.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuControllerGameIntro : MonoBehaviour
{
	[Header("Canvas'")]
	public GameObject gameCanvas;
	public GameObject introCanvas;
	[Header("Animators")]
	public Animator gameTitleFadeAnimator;
	public Animator imageFadeAnimator;
	public GameObject introTitleArea;

}
