/*
 * Stores received messages in arrival order. Saving turns each message into its own save object.
 * Loading creates a fresh MessageObject for each saved entry and appends it through AddMessage.
 */
using System.Collections.Generic;
using UnityEngine;

public class MessageManager : MonoBehaviour, ISaveable
{
    public List<MessageObject> recievedMessages; 

    public void AddMessage(MessageObject messageObject)
    {
        recievedMessages.Add(messageObject);
    }

    #region Saveable
    public object SaveData()
    {
        List<object> messageData = new List<object>();

        for (int i = 0; i < recievedMessages.Count; i++)
        {
            messageData.Add(recievedMessages[i].SaveData());
        }

        return messageData;
    }

    public void LoadData(object loadData)
    {
        List<object> messageData = new List<object>();
        // The load object must be the List<object> that SaveData returns, or the cast throws.
        messageData = (List<object>)loadData;

        for(int i = 0; i < messageData.Count; i++)
        {
            MessageObject messageObject = new MessageObject();
            messageObject.LoadData(messageData[i]);
            // Appends after any messages already held; the list is not cleared.
            AddMessage(messageObject);
        }
    }



    #endregion
}
