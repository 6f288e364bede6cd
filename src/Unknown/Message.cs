/*
 * Asset grouping a named, numbered list of message objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class MessageBucket : ScriptableObject
{
    public int id;
    public string bucketName;
    public List<MessageObject> messages;
}
