/*
 * Asset listing all message buckets plus six separately assigned crew relations buckets;
 * BasicMessageEvent draws from the anytime one.
 */
using System.Collections.Generic;
using UnityEngine;

public class MessageBucketManager : ScriptableObject
{
    public List<MessageBucket> allMessageBuckets;

    public MessageBucket anytimeCrewRelationsMessages;
    public MessageBucket criticalCrewRelationsMessages;
    public MessageBucket poorCrewRelationsMessages;
    public MessageBucket normalCrewRelationsMessages;
    public MessageBucket positiveCrewRelationsMessages;
    public MessageBucket excellentCrewRelationsMessages;
}
