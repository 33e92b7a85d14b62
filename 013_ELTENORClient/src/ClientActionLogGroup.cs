using ELTENOR.Library;

namespace ELTENOR.Client
{
    /// <summary>
    /// A run of consecutive action log items with the same grouper.
    /// </summary>
    public class ClientActionLogGroup
    {
        public int Grouper { get; }

        public ObservableCollectionEx<ClientActionLogItem> Items { get; } = new ObservableCollectionEx<ClientActionLogItem>();

        public ClientActionLogItem First => Items.Count > 0 ? Items[0] : null;

        public ClientActionLogGroup(int grouper)
        {
            Grouper = grouper;
        }

        public override string ToString()
        {
            return First?.ToString() + (Items.Count > 1 ? $" (+{Items.Count - 1})" : "");
        }
    }
}
