using ELTENOR.Library;
using System;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// One recorded channel as seen from the platforms. Its values are worked out on demand by the
    /// parent options.
    /// </summary>
    public class DataImportOptionsChannel : BindableBase
    {
        /// <summary>
        /// Gets the 1 based channel number for display of this instance
        /// </summary>
        public int Number { get { return Index + 1; } }

        /// <summary>
        /// Held weakly so a channel does not keep its options alive. Once the options are
        /// collected, Options is null and Count, Info and Usage throw.
        /// </summary>
        private WeakReference _Options;

        private DataImportOptions Options
        {
            get { return _Options.Target as DataImportOptions; }
        }

        /// <summary>
        /// Gets the zero based index used to reference this instance
        /// </summary>
        public int Index { get; } = -1;

        /// <summary>
        /// Create an instance of this class
        /// </summary>
        /// <param name="index">The 0 based index of this channel</param>
        /// <param name="options">The reference to the parent options instance</param>
        public DataImportOptionsChannel(int index, DataImportOptions options)
        {
            Index = index;
            _Options = new WeakReference(options);
        }

        public int Count { get { return Options.ChannelPlatformCount(Index); } }

        public string Info { get { return Options.ChannelInfo(Index); } }

        public DataImportOptionsUsage Usage { get { return Options.ChannelUsage(Index); } }

        /// <summary>
        /// Convert this instance to a string
        /// </summary>
        /// <returns>The resulting string</returns>
        public override string ToString()
        {
            string info = Info;
            if (info.Length > 0) info = " (" + info + ")";
            return "Channel " + Number.ToString() + info + " - " + Usage.ToString();
        }

        /// <summary>
        /// Update the properties
        /// </summary>
        public void Update()
        {
            OnPropertyChanged(nameof(Count));
            OnPropertyChanged(nameof(Info));
            OnPropertyChanged(nameof(Usage));
        }
    }
}
