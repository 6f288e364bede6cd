using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;


#if UNITY_EDITOR
using UnityEditor;

[CustomEditor(typeof(MessageBucket))]
public class MessageBucketEditor : Editor
{
    public override void OnInspectorGUI()
    {
        base.OnInspectorGUI();

        GUILayout.Space(10);

        MessageBucket messageBucket = (MessageBucket)target;

        if (GUILayout.Button("Add To Message Bucket"))
        {
            Undo.RecordObject(target, "Added message");
            messageBucket.AddToBucket();
            EditorUtility.SetDirty(target);
        }

        if (GUILayout.Button("Update Message Bucket"))
        {
            Undo.RecordObject(target, "Updating message list");
            messageBucket.UpdateMessageBucket();
            EditorUtility.SetDirty(target);
        }

    }

}
#endif


public class MessageSCManager : ScriptableObject
{
    public List<MessageObject> messageObjects;

    [ContextMenu("Generate Message UIDs")]
    public void GenerateMessageUIDs()
    {
        for (int i = 0; i < messageObjects.Count; i++)
        {
            List<MessageObject> duplicateMessageCheck = messageObjects.Where(x => x == messageObjects[i]).ToList();
            if (duplicateMessageCheck.Count > 1)
            {
                Debug.LogError("Duplicate messages found in messageObjects List. Each message should only occur once in the list. " + messageObjects[i].name + " Index: " + i);
                return;
            }
            messageObjects[i].uniqueID = i;
        }
    }

    [ContextMenu("Set Dirty")]
    public void SetDirty()
    {
        for (int i = 0; i < messageObjects.Count; i++)
        {
        }
    }
}
