/*
 * Kinds of action a conversation step can carry. They range from ending a conversation and taking
 * input to loading levels, managing missions and quests, and handling notifications.
 */
namespace EvnoVia
{
    public enum ConversationAction
    {
        None,
        Trigger,
        End,
        NumericInput,
        TextInput,
        NameInput,
        LoadLevel,
        ActivateMission,
        CompleteMission,
        Set,
        Give,
        EmotionalCheckIn,
        TriggerQuest,
        AcceptQuest,
        UnlockStory,
        SetNotification,
        CancelNotification,
        CancelAllNotifications,
        DiscoverLocation
    }
}
