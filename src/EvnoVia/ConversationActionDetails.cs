namespace EvnoVia
{
    /// <summary>
    /// One action of a conversation line with its operand, e.g. Set with "$x 5".
    /// </summary>
    public class ConversationActionDetails
    {
        public readonly ConversationAction Action;

        /// <summary>
        /// Empty when the action has none.
        /// </summary>
        public readonly string Operand;

        public ConversationActionDetails(ConversationAction action, string operand)
        {
            Action = action;
            Operand = operand;
        }

        public bool RequiresUserInput
        {
            get { return IsInputAction(Action); }
        }

        /// <summary>
        /// Input actions pause the conversation until StoryManager.UserInput.
        /// </summary>
        public static bool IsInputAction(ConversationAction action)
        {
            return action == ConversationAction.NumericInput || action == ConversationAction.TextInput || action == ConversationAction.NameInput;
        }
    }
}
