/*
 * References the Text components for a message's sender, header, body, objective reward and time
 * remaining.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageUIObject : MonoBehaviour
{

  public Text senderText;
  public Text messageHeaderText;
  public Text messageBodyText;
  public Text objectiveRewardText;
  public Text objectiveTimeRemainingText;

}
