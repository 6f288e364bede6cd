/*
 * Builds a low-resource message whose body key and injected values depend on the listed resource
 * types, sends it to the messaging system, then activates the outcome.
 */
using System.Collections.Generic;
using Random = UnityEngine.Random;
using Assets.SimpleLocalization;

public class LowResourceEvent : MessageEventBase
{
    public List<ResourceType> lowResourceTypes;

    public override void ActivateEvent()
    {
        // The key carries the count of types: two types give "_LowResourceEventBodyText2", and an
        // empty list gives "_LowResourceEventBodyText0".
        string bodyText = $"_LowResourceEventBodyText" + lowResourceTypes.Count;

        string[] lowResourceValueForMessage = new string[lowResourceTypes.Count];

        for (int i = 0; i < lowResourceTypes.Count; i++)
        {
            string lowResourceLocText = LocalizationManager.Localize("_" + lowResourceTypes[i] + "Resource");
            lowResourceValueForMessage[i] = lowResourceLocText;
        }

        message.messageBodyTextKey = bodyText;
        message.messageBodyTextValuesForInjection = lowResourceValueForMessage;
        SceneReferenceController.SR.menuController.menuControllerMessagingSystem.RecieveMessage(message, null);
        ActivateOutcome();
    } 
}
