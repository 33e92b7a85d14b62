namespace ELTENOR.Client
{
    /// <summary>
    /// One pending piece of work, keyed by id, with the message shown for it.
    /// </summary>
    public class PendingItem
    {
        public string Id { get; }

        public string Message { get; }

        public PendingItem(string id, string message)
        {
            Id = id;
            Message = message;
        }

        public override string ToString()
        {
            return Message;
        }
    }
}
