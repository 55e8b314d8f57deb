namespace EvnoVia
{
    /// <summary>
    /// One configured notification from notifications.json; codes of one profile share its Id.
    /// </summary>
    public class NotificationDetails
    {
        public int Id;
        public string Title;
        public string Text;
    }
}
