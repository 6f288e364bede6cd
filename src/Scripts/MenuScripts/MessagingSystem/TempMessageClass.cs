/*
 * Serializable message data: subject, sender, body, optional choices, a camera flag, a point of
 * interest, and hidden received-time and read state. Messages start unread and urgent.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TempMessageClass
{
  public string subjectText;
  public string senderText;
  public string mainText;
  public bool hasChoices;
  public List<string> choiceTextList;
  public bool hasCameraAttachment;


  [HideInInspector]
  public string messageRecievedTimeAndDate;
  [HideInInspector]
  public bool unread = true;

  public bool urgent = true;


  public PointOfInterest pointOfInterestForEvent;
}
