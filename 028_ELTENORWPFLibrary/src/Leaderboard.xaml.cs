using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.WPFLibrary
{
    /// <summary>
    /// The ranked entries of a leaderboard with their athletes' names. The entry of the
    /// highlighted test stands out; picking an entry raises LeaderSelected.
    /// </summary>
    public partial class Leaderboard : UserControl
    {
        public event EventHandler<LeaderSelectedEventArgs> LeaderSelected;

        private Guid _HighlightJumpId;
        public Guid HighlightJumpId
        {
            get { return _HighlightJumpId; }
            set
            {
                _HighlightJumpId = value;
                _UpdateHighlight();
            }
        }

        private List<LeaderboardRow> _Rows = new List<LeaderboardRow>();

        public Leaderboard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the entries in their given order, each with its athlete's name looked up in db.
        /// </summary>
        public async Task SetLeadersAsync(IFullDataShim db, IList<LeaderboardEntry> leaders)
        {
            var rows = new List<LeaderboardRow>();
            foreach (var entry in leaders ?? new List<LeaderboardEntry>())
            {
                string name = db == null ? null : await db.GetAthleteNameByIdAsync(entry.AthleteId);
                rows.Add(new LeaderboardRow(entry, name ?? ""));
            }
            _Rows = rows;
            _UpdateHighlight();
            leaderList.ItemsSource = _Rows;
        }

        private void _UpdateHighlight()
        {
            foreach (var row in _Rows)
            {
                row.IsHighlighted = HighlightJumpId != Guid.Empty && row.Entry.JumpId == HighlightJumpId;
            }
        }

        /// <summary>
        /// The selection is cleared again, so picking the same entry twice raises the event twice.
        /// </summary>
        private void LeaderList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var row = leaderList.SelectedItem as LeaderboardRow;
            if (row == null)
                return;
            leaderList.SelectedItem = null;
            LeaderSelected?.Invoke(this, new LeaderSelectedEventArgs(row.Entry));
        }
    }

    /// <summary>
    /// One shown entry of a Leaderboard.
    /// </summary>
    public class LeaderboardRow : BindableBase
    {
        public LeaderboardEntry Entry { get; }

        public string Name { get; }

        private bool _IsHighlighted;
        public bool IsHighlighted
        {
            get { return _IsHighlighted; }
            set { SetProperty(ref _IsHighlighted, value); }
        }

        public LeaderboardRow(LeaderboardEntry entry, string name)
        {
            Entry = entry;
            Name = name;
        }
    }
}
