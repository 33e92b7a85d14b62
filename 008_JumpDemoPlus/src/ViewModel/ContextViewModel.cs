/*
 * Wraps one Context in a view model that hosts a child view model chosen by View (live or save),
 * and republishes changes from the context, DataService and AppState as its own property changes.
 * The constructor builds the child and the platform list first and then subscribes to the three
 * sources. Unlink removes those subscriptions and disposes the child by setting it to null. Name,
 * PowerStatus and the platform selection are read from DataService on every get, using
 * Context.Index and Context.PlatformMultiplexIndex, so change notifications are all they need to
 * stay current.
 */
using JumpDemoPlus.Service;
using ELTENOR.Library;
using ELTENOR.Platform;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using JumpDemoPlus.Model;

namespace JumpDemoPlus.ViewModel
{
	public class ContextViewModel : BaseContextViewModel
	{
		#region View

		/// <summary>
		/// The child is rebuilt only when SetProperty reports a real change, so assigning the
		/// current view keeps the existing child.
		/// </summary>
		public ContextViewTypeEnum View { get { return _View; } set { if (!SetProperty(ref _View, value)) { return; }; UpdateViewModel(); } }

        #endregion // View

		#region ViewModel

        private BaseContextViewModel _ViewModel;
        /// <summary>
        /// Assigning the instance already held does nothing, so it is never disposed while still in
        /// use. Any other assignment, including null, disposes the previous child before the new
        /// one is stored.
        /// </summary>
        public BaseContextViewModel ViewModel { get { return _ViewModel; } set { if (value == _ViewModel) { return; } if (_ViewModel != null) { _ViewModel.Dispose(); } SetProperty(ref _ViewModel, value); } }
        private void UpdateViewModel()
        {
            // Once IsUnlinked is true no child is built, so a late View change cannot create a
            // child that nothing will dispose.
            if (IsUnlinked)
            {
                return;
            }

            switch (View)
            {
                case ContextViewTypeEnum.Live:
                    // The child gets the usage with a "Sub-" prefix, so usage "Main" becomes
                    // "Sub-Main". Only the live child receives IsListed.
                    ViewModel = new LiveContextViewModel(Context, "Sub-" + Usage, IsListed){ TabLocation = new TabLocation(0, 0) };
                    break;
                case ContextViewTypeEnum.Save:
                    ViewModel = new SaveContextViewModel(Context, "Sub-" + Usage){ TabLocation = new TabLocation(1, 0) };
                    break;
                // Any other view leaves no child, and the previous one is disposed through the
                // setter.
                default:
                    ViewModel = null;
                    break;
            }
        }

        #endregion // ViewModel

        public bool IsListed { get; }

        public ICommand SelectSequenceCommand { get; }

        public ContextViewModel(Context context, ContextViewTypeEnum view, string usage, bool isListed) : base(context, view, usage)
		{
            IsListed = isListed;

            SelectSequenceCommand = new RelayCommand(_SelectSequence);

            // The child and the platform list are built before subscribing, so the starting state
            // does not depend on a change event arriving.
            UpdateViewModel();
            _UpdatePlatformList();

            Context.PropertyChanged += Context_PropertyChanged;
            DataService.PropertyChanged += DataService_PropertyChanged;
            AppState.PropertyChanged += AppState_PropertyChanged;
		}

		protected override void Unlink()
		{
            AppState.PropertyChanged -= AppState_PropertyChanged;
            DataService.PropertyChanged -= DataService_PropertyChanged;
			Context.PropertyChanged -= Context_PropertyChanged;

            // Going through the setter disposes the current child.
            ViewModel = null;
		}

        private void Context_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A new index changes which platform Name and PowerStatus look up, so both are
            // announced again.
            if (e.PropertyName == nameof(Context.Index))
            {
                OnPropertyChanged(nameof(Name));
                OnPropertyChanged(nameof(PowerStatus));
            }
            else if (e.PropertyName == nameof(Context.PlatformMultiplexIndex))
            {
                OnPropertyChanged(nameof(PlatformMultiplexValue));
            }
        }

        private void DataService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DataService.MappedPlatforms))
            {
                // A new platform mapping can change the name and status reported for the same
                // index.
                OnPropertyChanged(nameof(Name));
                OnPropertyChanged(nameof(PowerStatus));
            }
            else if (e.PropertyName == nameof(DataService.PlatformList))
            {
                // A replaced platform list needs the bound list and the selection refreshed, and
                // it can change the power status.
                _UpdatePlatformList();
                OnPropertyChanged(nameof(PowerStatus));
            }
        }

        private void AppState_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AppState.Mode))
            {
                OnPropertyChanged(nameof(IsShowPlatformSelect));
            }
        }

        // Context Name & PowerStatus

        public String Name
        {
            get
            {
                // Computed on each read from the current Context.Index. Nothing is cached.
                return DataService.GetPlatformName(Context.Index, false, "Invalid-");
            }
        }

        public PlatformPowerStatus PowerStatus
        {
            get
            {
                return DataService.GetPlatformPowerStatus(Context.Index, false);
            }
        }

        // Platform Select

        public DataServicePlatformItem[] PlatformList { get; private set; }

        /// <summary>
        /// While true, the PlatformMultiplexValue getter returns null. See _UpdatePlatformList.
        /// </summary>
        private bool _isUpdatingPlatformList;
        public DataServicePlatformItem PlatformMultiplexValue
        {
            get
            {
                if (_isUpdatingPlatformList)
                {
                    return null;
                }

                // When no item matches the context's index, the first platform is used instead.
                // The result is null only when the list is empty.
                return DataService.PlatformList.FirstOrDefault(item => item.PlatformIdx == Context.PlatformMultiplexIndex) ?? DataService.PlatformList.FirstOrDefault();
            }
            set
            {
                // A null written back during the list swap is dropped, so the context keeps its
                // index.
                if (value == null)
                {
                    return;
                }

                Context.PlatformMultiplexIndex = value.PlatformIdx;
            }
        }

        /// <summary>
        /// The selection is announced as null, then the list is swapped, then the real selection is
        /// announced again. A selector bound to both properties therefore never holds the old
        /// selected item while the new list is being set.
        /// </summary>
        private void _UpdatePlatformList()
        {
            _isUpdatingPlatformList = true;

            OnPropertyChanged(nameof(PlatformMultiplexValue));

            PlatformList = DataService.PlatformList;
            OnPropertyChanged(nameof(PlatformList));

            _isUpdatingPlatformList = false;

            OnPropertyChanged(nameof(PlatformMultiplexValue));
        }

        /// <summary>
        /// Hidden only when the context is listed and the mode is multi-platform. With IsListed
        /// true and a multi-platform mode the result is false; in every other combination it is
        /// true.
        /// </summary>
        public bool IsShowPlatformSelect { get { return !IsListed || !AppState.Mode.IsMultiPlatform(); } }

        private void _SelectSequence()
        {
            // Opens the sequence manager for this context's index as an overlay.
            NavigateService.OverlayViewModel = new SequenceManageViewModel(Context.Index, null, false);
        }
	}
}
