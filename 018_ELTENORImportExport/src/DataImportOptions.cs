/*
 * Tracks which import abilities the current file type offers: real-time playback, scaling, channel
 * assignment and weight detection. Each user choice is stored but masked by its Can flag when
 * read, so a turned-off ability reads as off and the stored choice comes back when it is turned on
 * again. Channels and platforms are collections that grow or shrink as ChannelCount and
 * PlatformCount are set. Each platform maps a left and a right half to channel indexes. Platform
 * edits trigger handlers that refresh the availability flags and make every channel re-announce
 * its derived properties. ImportReader.ReadHeader calls ResetAbilities before and after a failed
 * header read.
 */
using ELTENOR.Library;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace ELTENOR.ImportExport
{
    public class DataImportOptions : BindableBase
    {
        #region Properties
        #region FileType

        /// <summary>
        /// Defaults to "None", and ResetAbilities maps blank or whitespace input back to "None".
        /// </summary>
        private string _FileType = "None";
        public string FileType
        {
            get { return _FileType; }
            set { SetProperty(ref _FileType, value); }
        }

        #endregion FileType
        #region IsRequested

        private bool _IsRequested;
        public bool IsRequested
        {
            get { return _IsRequested; }
            // CanChange depends on this flag, so it is announced only when SetProperty reports a
            // real change.
            set { if (!SetProperty(ref _IsRequested, value)) return; OnPropertyChanged("CanChange"); }
        }

        #endregion IsRequested
        #region CanRealTime

        private bool _CanRealTime;
        public bool CanRealTime
        {
            get { return _CanRealTime; }
            set
            {
                if (!SetProperty(ref _CanRealTime, value)) return;
                // IsRealTime and SpeedMultiplier are computed from this flag, so they are
                // re-announced too. Their stored values are kept meanwhile.
                OnPropertyChanged("CanChange");
                OnPropertyChanged("IsRealTime");
                OnPropertyChanged("SpeedMultiplier");
            }
        }

        #endregion CanRealTime
        #region IsRealTime

        private bool _IsRealTime;
        public bool IsRealTime
        {
            // Masked read: the stored choice survives but reads false while real time is
            // unsupported.
            get { return CanRealTime ? _IsRealTime : false; }
            set
            {
                if (!SetProperty(ref _IsRealTime, value)) return;
                OnPropertyChanged("SpeedMultiplier");
            }
        }

        #endregion IsRealTime
        #region SpeedMultiplier

        private double _SpeedMultiplier = 1;
        public double SpeedMultiplier
        {
            // Zero stands for no real-time playback. For example, a stored 2 reads 0 unless both
            // CanRealTime and IsRealTime are true, and then it reads 2.
            get { return (CanRealTime && IsRealTime) ? _SpeedMultiplier : 0; }
            set { SetProperty(ref _SpeedMultiplier, value); }
        }

        #endregion SpeedMultiplier
        #region CanDetectWeight

        private bool _CanDetectWeight;
        public bool CanDetectWeight
        {
            get { return _CanDetectWeight; }
            set
            {
                if (!SetProperty(ref _CanDetectWeight, value)) return;
                OnPropertyChanged(nameof(CanChange));
                OnPropertyChanged(nameof(IsDetectWeight));
            }
        }

        #endregion CanDetectWeight
        #region IsDetectWeight

        private bool _IsDetectWeight;
        public bool IsDetectWeight
        {
            // Masked like IsRealTime: the stored choice reads false whenever CanDetectWeight is
            // false.
            get { return CanDetectWeight ? _IsDetectWeight : false; }
            set { SetProperty(ref _IsDetectWeight, value); }
        }

        #endregion IsDetectWeight
        #region CanScale

        private bool _CanScale;
        public bool CanScale
        {
            get { return _CanScale; }
            set
            {
                if (!SetProperty(ref _CanScale, value)) return;
                OnPropertyChanged("CanChange");
                OnPropertyChanged("ScaleFactor");
            }
        }

        #endregion CanScale
        #region ScaleFactor

        private double _ScaleFactor = 1;
        public double ScaleFactor
        {
            // Reads 1 while scaling is unsupported, so multiplying by it leaves values unchanged.
            get { return CanScale ? _ScaleFactor : 1; }
            set { SetProperty(ref _ScaleFactor, value); }
        }

        #endregion ScaleFactor

        private bool _CanAssignChannels;
        public bool CanAssignChannels
        {
            get { return _CanAssignChannels; }
            set
            {
                if(!SetProperty(ref _CanAssignChannels, value)) return;
                // Turning channel assignment on or off changes every derived count and flag, so
                // each is re-announced and the availability flags are recomputed.
                OnPropertyChanged("CanChange");
                OnPropertyChanged("IsMultiPlatform");
                OnPropertyChanged("ChannelCount");
                OnPropertyChanged("PlatformCount");
                UpdateAvailable();
            }
        }

        private bool _IsMultiPlatform;
        public bool IsMultiPlatform
        {
            // Masked read, so PlatformCount also falls back to 1 when channel assignment is off.
            get { return CanAssignChannels ? _IsMultiPlatform : false; }
            set
            {
                // Only notifications follow; the Platforms collection itself is not resized here.
                if (!SetProperty(ref _IsMultiPlatform, value)) return; 
                OnPropertyChanged("PlatformCount");
                UpdateAvailable();
            }
        }

        // is a collection that builds itself as count changes
        public int ChannelCount
        {
            // Reads 0 while channel assignment is off, even if Channels still holds items.
            get { return CanAssignChannels ? Channels.Count : 0; }
            set
            {
                // The value is ignored while channel assignment is off. Otherwise it is clamped to
                // 0..16, so 20 becomes 16 and -3 becomes 0. Setting the current count does
                // nothing. Channels are removed from the end and appended with the current count
                // as index, so each channel's Index equals its position.
                if (!CanAssignChannels) return;
                if (value < 0) value = 0;
                if (value > 16) value = 16;
                if (value == Channels.Count) return;

                while (Channels.Count > value) Channels.RemoveAt(Channels.Count - 1);
                while (Channels.Count < value) Channels.Add(new DataImportOptionsChannel(Channels.Count, this));

                OnPropertyChanged(nameof(ChannelCount));
                OnPropertyChanged("CanChange");

                // A non-forced reset keeps every platform's existing mapping. Only platforms with
                // no channel assigned get their default pair. If there are no platforms yet, the
                // count is first set to (ChannelCount + 1) / 2. For example, with 3 channels,
                // multi-platform on and no platforms, it creates platform 0 with left 0 and right
                // 1, and platform 1 with left 2 and right -1.
                ResetPlatforms(false);

                UpdateAvailable();
            }
        }

        public ObservableCollection<DataImportOptionsChannel> Channels { get; } = new ObservableCollection<DataImportOptionsChannel>();

        public DataImportOptionsChannel Channel(int channelIndex)
        {
            // Returns null for an out-of-range index instead of throwing.
            return (channelIndex < 0 || channelIndex >= Channels.Count) ? null : Channels[channelIndex];
        }

        public int ChannelIndex(int platformIndex, bool left)
        {
            var _platform = Platform(platformIndex);
            // Returns -1 for an unknown platform. Otherwise it returns the chosen half, which is
            // itself -1 when unassigned.
            return _platform == null ? -1 : (left ? _platform.Left : _platform.Right);
        }

        // is a collection that builds itself as count changes
        public int PlatformCount
        {
            // Never reports less than 1. The real count shows only when channel assignment and
            // multi-platform are both on and at least one platform exists.
            get { return (CanAssignChannels && Platforms.Count >= 1 && IsMultiPlatform) ? Platforms.Count : 1; }
            set
            {
                if (!CanAssignChannels) return;
                // Forced to 1 unless multi-platform is on, then clamped to 1..16. New platforms
                // take their position as index and start with both halves at -1.
                if (!IsMultiPlatform) value = 1;
                if (value < 1) value = 1;
                if (value > 16) value = 16;
                if (value == Platforms.Count) return;

                while (Platforms.Count > value) Platforms.RemoveAt(Platforms.Count - 1);
                while (Platforms.Count < value) Platforms.Add(new DataImportOptionsPlatform(Platforms.Count));

                OnPropertyChanged(nameof(PlatformCount));

                UpdateAvailable();
            }
        }

        public ObservableItemCollection<DataImportOptionsPlatform> Platforms { get; } = new ObservableItemCollection<DataImportOptionsPlatform>();
        public DataImportOptionsPlatform Platform(int platformIndex)
        {
            return (platformIndex < 0 || platformIndex >= Platforms.Count) ? null : Platforms[platformIndex];
        }

        #endregion Properties
        #region Constructor

        public DataImportOptions()
        {
            // Adding or removing platforms, and changes reported for individual platforms, both
            // refresh the availability flags. They also tell each channel to re-announce Count,
            // Info and Usage, which are computed from the platforms.
            Platforms.ItemPropertyChanged += Platforms_ItemPropertyChanged;
            Platforms.CollectionChanged += Platforms_CollectionChanged;
        }

        private void Platforms_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(PlatformCount));
            UpdateAvailable();
            UpdateChannels();
        }

        private void Platforms_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateAvailable();
            UpdateChannels();
        }

        #endregion Constructor
        #region Support

        private void UpdateChannels()
        {
            // Each channel raises change events for its computed properties, which call back into
            // ChannelPlatformCount, ChannelInfo and ChannelUsage.
            foreach (var channel in Channels) channel.Update();
        }

        private void UpdateAvailable()
        {
            OnPropertyChanged(nameof(SwapChannelsAvailable));
            OnPropertyChanged(nameof(ResetPlatformsAvailable));
            OnPropertyChanged(nameof(ResetPlatformsMonoAvailable));
        }

        public int ChannelPlatformCount(int channelIndex)
        {
            // The bound uses ChannelCount, so this returns 0 while channel assignment is off. A
            // mono platform on this channel counts once.
            if (channelIndex < 0 || channelIndex >= ChannelCount) return 0;

            int result = 0;
            foreach (var platform in Platforms)
                if (platform.Uses(channelIndex)) result++;
            return result;
        }

        public string ChannelInfo(int channelIndex)
        {
            if (channelIndex < 0 || channelIndex >= ChannelCount) return "";

            var result = new List<string>();

            foreach (var platform in Platforms)
            {
                // Labels use the platform's 1-based Number. For example, channel 0 used as left by
                // platform index 0 and as mono by platform index 1 yields "1L, 2LR".
                if (platform.Uses(channelIndex)) result.Add(platform.Number.ToString() + (platform.IsSingle ? "LR" : (platform.Left == channelIndex ? "L" : "R")));
            }

            return string.Join(", ", result);
        }

        public DataImportOptionsUsage ChannelUsage(int channelIndex)
        {
            if (channelIndex < 0 || channelIndex >= ChannelCount) return DataImportOptionsUsage.None;

            // The first role found sticks and a conflicting later role returns Multi at once.
            // Repeating a role does not: two platforms using the channel as left still give Left,
            // and two mono uses give Single.
            DataImportOptionsUsage result = DataImportOptionsUsage.None;

            foreach (var platform in Platforms)
            {
                if (platform.Uses(channelIndex))
                {
                    if (platform.Single == channelIndex)
                    {
                        if (result == DataImportOptionsUsage.Left || result == DataImportOptionsUsage.Right) return DataImportOptionsUsage.Multi;
                        result = DataImportOptionsUsage.Single;
                    }
                    else
                    {
                        if (result != DataImportOptionsUsage.Left && platform.Left == channelIndex) 
                        {
                            if (result == DataImportOptionsUsage.Single || result == DataImportOptionsUsage.Right) return DataImportOptionsUsage.Multi;
                            result = DataImportOptionsUsage.Left;
                        }
                        if (result != DataImportOptionsUsage.Right && platform.Right == channelIndex)
                        {
                            if (result == DataImportOptionsUsage.Single || result == DataImportOptionsUsage.Left) return DataImportOptionsUsage.Multi;
                            result = DataImportOptionsUsage.Right;
                        }
                    }
                }
            }

            return result;
        }

        public bool SwapChannels()
        {
            if (!CanAssignChannels) return false;
            if (ChannelCount < 2) return false;
            if (Platforms.Count < 1) return false;

            // Returns true if any platform exchanged halves. Platform.Swap refuses mono platforms,
            // and that includes unassigned ones, since -1 equals -1.
            bool result = false;

            foreach(var platform in Platforms) 
                if (platform.Swap()) result = true;

            return result;
        }

        public bool SwapChannelsAvailable
        {
            get
            {
                if (!CanAssignChannels) return false;
                if (ChannelCount < 2) return false;
                if (Platforms.Count < 1) return false;

                // Uses the same guards as SwapChannels and is true exactly when SwapChannels would
                // find a non-mono platform to swap.
                bool result = false;

                foreach (var platform in Platforms)
                    if (!platform.IsSingle) result = true;

                return result;
            }
        }

        public bool ResetPlatforms(bool force = true)
        {
            if (!CanAssignChannels) return false;

            // A forced reset resizes to (ChannelCount + 1) / 2 through the PlatformCount setter,
            // which forces 1 without multi-platform. It then reassigns every platform to channels
            // 2i and 2i+1, with -1 past the end. For 5 channels it gives (0,1), (2,3), (4,-1).
            if (force || Platforms.Count < 1) PlatformCount = (ChannelCount + 1) / 2;

            foreach (var platform in Platforms)
            {
                if (force || platform.Usage == DataImportOptionsUsage.None)
                {
                    int index = platform.Index * 2;
                    platform.Left = index < ChannelCount ? index : -1;

                    index++;
                    platform.Right = index < ChannelCount ? index : -1;
                }
            }

            return true;
        }

        public bool ResetPlatformsAvailable
        {
            get
            {
                if (!CanAssignChannels) return false;

                // True when the count or any pair differs from what a forced ResetPlatforms would
                // produce, for example after a swap.
                if (Platforms.Count != (IsMultiPlatform ? (ChannelCount + 1) / 2 : 1)) return true;

                foreach (var platform in Platforms)
                {
                    int index = platform.Index * 2;
                    if (platform.Left != (index < ChannelCount ? index : -1)) return true;

                    index++;
                    if (platform.Right != (index < ChannelCount ? index : -1)) return true;
                }

                return false;
            }
        }

        public bool ResetPlatformsMono(bool force = true)
        {
            if (!CanAssignChannels) return false;

            // A forced reset makes one platform per channel, or one platform in total without
            // multi-platform. Platform i gets channel i on both halves, or -1 past the end.
            if (force || Platforms.Count < 1) PlatformCount = ChannelCount;

            foreach (var platform in Platforms)
            {
                if (force || platform.Usage == DataImportOptionsUsage.None)
                {
                    int index = platform.Index;
                    platform.Single = index < ChannelCount ? index : -1;
                }
            }

            return true;
        }

        public bool ResetPlatformsMonoAvailable
        {
            get
            {
                if (!CanAssignChannels) return false;

                // Mirrors ResetPlatformsMono: true when the count or any mono channel differs from
                // its default.
                if (Platforms.Count != (IsMultiPlatform ? ChannelCount : 1)) return true;

                foreach (var platform in Platforms)
                {
                    int index = platform.Index;
                    if (platform.Single != (index < ChannelCount ? index : -1)) return true;
                }

                return false;
            }
        }

        public void ResetAbilities(string filetype = "", bool canScale = false, bool canAssignChannels = false, bool? canRealTime = null)
        {
            // A null canRealTime leaves CanRealTime unchanged, while scaling and channel
            // assignment are always overwritten (false by default). CanDetectWeight is not
            // touched. CanAssignChannels is set last, and its setter refreshes the availability
            // flags.
            FileType = string.IsNullOrWhiteSpace(filetype) ? "None" : filetype;
            if (canRealTime != null) CanRealTime = canRealTime == true;
            CanScale = canScale;
            CanAssignChannels = canAssignChannels;
        }

        /// <summary>
        /// True when the file was requested and any ability is on, or, regardless of request, when
        /// channel assignment is on with more than two channels.
        /// </summary>
        public bool CanChange { get { return (IsRequested && (CanRealTime || CanScale || CanAssignChannels || CanDetectWeight)) || (CanAssignChannels && ChannelCount > 2); } }

        #endregion Support
    }
}
