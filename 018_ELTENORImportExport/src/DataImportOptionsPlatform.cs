using ELTENOR.Library;
using System;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// One force platform's channel assignment. -1 means unassigned and a channel equal on both
    /// sides means one channel drives both halves.
    /// </summary>
    public class DataImportOptionsPlatform : BindableBase
    {
        /// <summary>
        /// Gets the 1 based channel number for display of this instance
        /// </summary>
        public int Number { get { return Index + 1; } }

        /// <summary>
        /// Both sides start at -1, so a new platform counts as single with Single -1 and Usage
        /// None.
        /// </summary>
        private int _Left = -1;
        private int _Right = -1;

        /// <summary>
        /// Gets the zero based index used to reference this instance
        /// </summary>
        public int Index { get; } = -1;

        /// <summary>
        /// Create an instance of this class
        /// </summary>
        /// <param name="index">The 0 based index of this platform</param>
        public DataImportOptionsPlatform(int index)
        {
            Index = index;
        }

        /// <summary>
        /// Gets whether the same channel is assigned to both left and right
        /// </summary>
        public bool IsSingle { get { return _Left == _Right; } }

        /// <summary>
        /// Gets the channel used for both left and right or -1 for none or not set
        /// </summary>
        public int Single
        {
            get
            {
                // Two unassigned sides also count as single, so the -1 returned here can mean
                // either case.
                return IsSingle ? _Left : -1;
            }
            set
            {
                bool left = value == _Left;
                bool right = value == _Right;

                // Returns before raising any notification when both sides already hold the value.
                if (left && right) return;

                // Captured before the write so IsSingle is only raised when it really flips.
                bool single = IsSingle;

                _Left = _Right = value;

                if (!left) OnPropertyChanged("Left");
                if (!right) OnPropertyChanged("Right");
                if (!single) OnPropertyChanged("IsSingle");

                OnPropertyChanged("Single");
                OnPropertyChanged("IsComplete");
                OnPropertyChanged("Usage");
                OnPropertyChanged("Info");
            }
        }

        /// <summary>
        /// Gets or sets the channel index of the left half of this platform, -1 for none
        /// </summary>
        public int Left
        {
            get { return _Left; }
            set
            {
                var single = IsSingle;
                // SetProperty returning false means no change, so the dependent notifications are
                // skipped.
                if (!SetProperty(ref _Left, value, nameof(Left))) return;
                // Single and IsSingle only change when the left and right equality flips, e.g.
                // left 2 and right 3 set to left 3.
                if (single != IsSingle)
                {
                    OnPropertyChanged(nameof(IsSingle));
                    OnPropertyChanged(nameof(Single));
                }
                OnPropertyChanged("IsComplete");
                OnPropertyChanged("Usage");
                OnPropertyChanged("Info");
            }
        }

        /// <summary>
        /// Gets or sets the channel index of the right half of this platform, -1 for none
        /// </summary>
        public int Right
        {
            get { return _Right; }
            set
            {
                var single = IsSingle;
                if (!SetProperty(ref _Right, value, nameof(Right))) return;
                if (single != IsSingle)
                {
                    OnPropertyChanged(nameof(IsSingle));
                    OnPropertyChanged(nameof(Single));
                }
                OnPropertyChanged("IsComplete");
                OnPropertyChanged("Usage");
                OnPropertyChanged("Info");
            }
        }

        /// <summary>
        /// Gets if both the left and right channel indexes are set, not -1
        /// </summary>
        public bool IsComplete { get { return _Left >= 0 && _Right >= 0; } }

        /// <summary>
        /// Get the current usage of this platform, None, Single, Left, Right, or Multi
        /// </summary>
        public DataImportOptionsUsage Usage
        {
            get
            {
                if (_Left >= 0)
                {
                    if (_Right >= 0)
                    {
                        // Equal non-negative sides mean one channel feeds both halves.
                        if (_Left != _Right) return DataImportOptionsUsage.Multi;
                        else return DataImportOptionsUsage.Single;
                    }
                    return DataImportOptionsUsage.Left;
                }
                if (_Right >= 0) return DataImportOptionsUsage.Right;
                return DataImportOptionsUsage.None;
            }
        }

        /// <summary>
        /// Get the channel info description
        /// </summary>
        public string Info
        {
            get
            {
                if (_Left >= 0)
                {
                    // For example left 0 and right 1 gives "C1, C2", while left 2 and right 2
                    // gives "C3".
                    if (_Right >= 0 && _Right != _Left)  return "C" + (_Left + 1).ToString() + ", C" + (_Right + 1).ToString();
                    return "C" + (_Left + 1).ToString();
                }
                if (_Right >= 0) return "C" + (_Right + 1).ToString();
                return "";
            }
        }

        /// <summary>
        /// Convert this instance to a string
        /// </summary>
        /// <returns>The resulting string</returns>
        public override string ToString()
        {
            string info = Info;
            if (info.Length > 0) info = " (" + info + ")";
            return "Platform " + Number.ToString() + info + " - " + Usage.ToString();
        }

        /// <summary>
        /// Exchanges left and right. It does nothing and returns false when both sides match,
        /// including both -1.
        /// </summary>
        public bool Swap()
        {
            if (IsSingle) return false;

            var tmp = _Left;
            _Left = _Right;
            _Right = tmp;

            // IsComplete and IsSingle are not raised because a swap cannot change them.
            OnPropertyChanged(nameof(Left));
            OnPropertyChanged(nameof(Right));
            OnPropertyChanged(nameof(Usage));
            OnPropertyChanged(nameof(Info));

            return true;
        }

        /// <summary>
        /// Passing -1 matches any platform with an unassigned side.
        /// </summary>
        public bool Uses(int index) { return _Left == index || _Right == index; }
    }
}
