/*
 * Holds one or two PlateCOPViewModel children and passes its display settings on to them. Each
 * property setter stores the value and hands it to a callback, which pushes it to every existing
 * child through PlateCOPViewModels. UpdatePlateCOPViewModels chooses between one and two children
 * from IsShowLeft, IsShowRight and IsShowShared, creates or disposes the second child, and then
 * re-pushes the settings it lists. The shared, ellipse and auto-fit settings are also written back
 * into Options. Each child gets UpdateAutoFit as its AutoFitAction; for an unknown plate this can
 * widen the foot extents into AdjustedPlateInfo.
 */
using System;
using System.Windows;
using System.Windows.Input;

using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Platform;
using ELTENOR.Sample;
using ELTENOR.WPFLibrary;

namespace ELTENOR.WPFClientLibrary
{
    public partial class DualPlateCOPViewModel : BaseViewModel
    {
        #region Construction

        /// <summary>
        /// Passed to every PlateCOPViewModel this class creates; it may be null because the
        /// constructor parameter is optional.
        /// </summary>
        private IPlateVisualFactory _plateVisualFactory;

        /// <summary>
        /// Created by the constructor's call to UpdatePlateCOPViewModels and reused from then on;
        /// only Unlink clears it.
        /// </summary>
        private PlateCOPViewModel _firstPlateCOPViewModel;
        /// <summary>
        /// Non-null only while PlateCount is 2; it then shows just the right plate, and the first
        /// child shows just the left.
        /// </summary>
        private PlateCOPViewModel _secondPlateCOPViewModel;

        // Drives whether the second plate is created - see UpdatePlateCOPViewModels
        private bool _isShowLeft = true; // show
        private bool _isShowRight = true; // show

        /// <summary>
        /// When true, both feet are drawn in the first child even if both sides are shown, which
        /// makes PlateCount 1.
        /// </summary>
        private bool _isShowShared;

        private PlatformInfo _platformInfo;
        private bool _isShowPlatformInfo;
        private IPlateInfo[] _plateInfoList;
        /// <summary>
        /// The setter maps null to DefaultPlateInfo.Instance, so this is not null after any
        /// assignment through the property.
        /// </summary>
        private IPlateInfo _selectedPlateInfo = DefaultPlateInfo.Instance;
        /// <summary>
        /// Set only by UpdateAutoFit when an auto-fit area goes past the selected plate's foot
        /// extents, and cleared whenever SelectedPlateInfo changes.
        /// </summary>
        private IPlateInfo _adjustedPlateInfo;
        private ISampleList<COPPoint> _sourcePoints;
        private COPCovarianceEllipse _covarianceEllipse;
        private Timebase _timeRange;
        private Timebase _timeBase;
        private bool _isTimeBase;
        private Timebase[] _trialRanges;
        private double? _highlightTime;
        private bool _isShowEllipse;

        private bool _isShowFirstPoint = true; // show
        private bool _isShowLastPoint = true; // show
        private bool _isShowFeet;
        private bool _isShowAxis = true; // show
        private bool _isShowGrid = true; // show
        private bool _isShowHighlight = true; // show
        private int _pointLimit;
        private bool _isPointLimit;
        private bool _isPointTruncate = true; // truncate
        private bool _isAutoFit;
        private bool _isFade = true; // fade
        /// <summary>
        /// The fade fields are not pushed to the children directly; UpdateRange copies them into
        /// every PlateCOPRange.
        /// </summary>
        private int _fadeBlock = 50;
        private int _fadeGrades = 20;
        private double _minFadeOpacity = 0.2;
        private bool _isFadeBrush = true;

        public IPlateInfoService PlateInfoService { get; }
        /// <summary>
        /// Never null, because the constructor substitutes a new instance. The Update methods write
        /// current values back into it, so the object ends up holding the last-used settings.
        /// </summary>
        private DualPlateCOPViewModelOptions Options { get; }

        public DualPlateCOPViewModel(
            IPlateInfoService plateInfoService,
            DualPlateCOPViewModelOptions options,
            IPlateVisualFactory plateVisualFactory = null)
        {
            PlateInfoService = plateInfoService;

            _plateVisualFactory = plateVisualFactory;

            // Options
            Options = options ?? new DualPlateCOPViewModelOptions();
            // These seed the backing fields directly rather than going through the setters, so no
            // callbacks run before any child exists; the UpdatePlateCOPViewModels call at the end
            // pushes them.
            _isShowShared = Options.DefaultIsShowShared;
            _isShowEllipse = Options.DefaultIsShowEllipse;
            _isAutoFit = Options.DefaultIsAutoFit;

            // Commands
            ResetViewCommand = new RelayCommand(ResetView);

            // Construct plate views
            UpdatePlateCOPViewModels();
        }

        /// <summary>
        /// Assigning null through the properties runs DisposeOf on each old child, so both children
        /// are disposed and PlateCOPViewModels becomes null.
        /// </summary>
        protected override void Unlink()
        {
            SecondPlateCOPViewModel = null;
            FirstPlateCOPViewModel = null;
        }

        #endregion
        #region Dependent properties

        public PlateCOPViewModel FirstPlateCOPViewModel
        {
            get => _firstPlateCOPViewModel;
            // The replaced child is passed to DisposeOf, so swapping or clearing a child disposes
            // the old one.
            set => SetPropertyWithOldValueCallback(ref _firstPlateCOPViewModel, value, DisposeOf);
        }

        public PlateCOPViewModel SecondPlateCOPViewModel
        {
            get => _secondPlateCOPViewModel;
            set => SetPropertyWithOldValueCallback(ref _secondPlateCOPViewModel, value, DisposeOf);
        }

        /// <summary>
        /// Order is first then second. It is null once no child exists, which is why every caller
        /// uses ?.
        /// </summary>
        private PlateCOPViewModel[] PlateCOPViewModels =>
            SecondPlateCOPViewModel != null ? new[] { FirstPlateCOPViewModel, SecondPlateCOPViewModel }
            : FirstPlateCOPViewModel != null ? new[] { FirstPlateCOPViewModel }
            : null;

        private void DisposeOf(PlateCOPViewModel plateCOPViewModel)
        {
            plateCOPViewModel?.Dispose();
        }

        #endregion

        #region Plate props

        // Left/Right plate show properties
        public bool IsShowLeft
        {
            get => _isShowLeft;
            set => SetPropertyWithCallback(ref _isShowLeft, value, UpdatePlateCOPViewModels);
        }

        public bool IsShowRight
        {
            get => _isShowRight;
            set => SetPropertyWithCallback(ref _isShowRight, value, UpdatePlateCOPViewModels);
        }

        // Left & Right plates done in a single view
        public bool IsShowShared
        {
            get => _isShowShared;
            set => SetPropertyWithCallback(ref _isShowShared, value, UpdatePlateCOPViewModels);
        }

        public bool IsShowBoth => IsShowLeft && IsShowRight;

        /// <summary>
        /// For example, left and right both on with shared off gives 2; turning shared on gives 1;
        /// showing only one side gives 1.
        /// </summary>
        public int PlateCount => (!IsShowBoth || IsShowShared) ? 1 : 2;

        /// <summary>
        /// Runs from the constructor and whenever IsShowLeft, IsShowRight or IsShowShared changes.
        /// It raises change notices for the derived properties first, then rebuilds the layout.
        /// </summary>
        private void UpdatePlateCOPViewModels()
        {
            // Update Options
            Options.DefaultIsShowShared = IsShowShared;

            // IsShowBoth
            OnPropertyChanged(nameof(IsShowBoth));

            // PlateCount
            OnPropertyChanged(nameof(PlateCount));

            // Evaluate whether we need to have one or two plates
            FirstPlateCOPViewModel ??= new PlateCOPViewModel(_plateVisualFactory) { AutoFitAction = UpdateAutoFit };

            // Example: IsShowLeft false, IsShowRight true gives PlateCount 1, so the first child
            // shows the right foot only and any second child is disposed.
            bool showBoth = PlateCount == 2;
            FirstPlateCOPViewModel.IsShowLeft = IsShowLeft;
            FirstPlateCOPViewModel.IsShowRight = !showBoth && IsShowRight;

            if (showBoth)
            {
                SecondPlateCOPViewModel ??= new PlateCOPViewModel(_plateVisualFactory) { AutoFitAction = UpdateAutoFit };
                SecondPlateCOPViewModel.IsShowLeft = false;
                SecondPlateCOPViewModel.IsShowRight = IsShowRight;
            }
            else if (SecondPlateCOPViewModel != null)
            {
                // Assigning null through the property disposes the second child.
                SecondPlateCOPViewModel = null;
            }

            // Synchronise rest of properties
            UpdatePlateInfo();
            // These re-pushes bring a newly created second child in line with the current
            // settings; plate info comes first so later updates act on the right plate.
            UpdateSourcePoints();
            UpdateCovarianceEllipse();
            UpdateRanges();
            UpdateIsShowLastPoint();
            UpdateIsShowFirstPoint();
            UpdateIsShowEllipse();
            UpdateIsShowFeet();
            UpdateIsShowGrid();
            UpdateIsShowAxis();
            UpdateIsShowHighlight();
            UpdateIsPointLimit();
            UpdateIsPointTruncate();
            UpdatePointLimit();
            UpdateIsAutoFit();
        }

        #endregion
        #region Platform Info

        public PlatformInfo PlatformInfo
        {
            get => _platformInfo;
            set => SetPropertyWithCallback(ref _platformInfo, value, UpdatePlatformInfo);
        }

        /// <summary>
        /// Picks the platform's first plate if it has any. Otherwise it asks the service by
        /// DataSource. A null platform (or a null service result) gives null, which the
        /// SelectedPlateInfo setter turns into the default plate.
        /// </summary>
        private void UpdatePlatformInfo()
        {
            // Update SelectedPlateInfo if found
            SelectedPlateInfo =
                PlatformInfo?.PlateCount > 0
                ? PlatformInfo.Plates[0]
                : PlatformInfo != null ? PlateInfoService?.GetPlateInfo(PlatformInfo.DataSource) : null;
        }

        public void SelectPlateInfo(string search)
        {
            // An unmatched search or a missing service yields null, so the selection falls back to
            // DefaultPlateInfo.Instance.
            SelectedPlateInfo = PlateInfoService?.GetPlateInfo(search);
        }

        public bool IsShowPlatformInfo
        {
            get => _isShowPlatformInfo;
            set => SetProperty(ref _isShowPlatformInfo, value);
        }

        public IPlateInfo[] PlateInfoList
        {
            get => _plateInfoList;
            // An empty array is stored as null so that IsShowPlateInfoList reads false; the
            // dependant name raises its change notice.
            private set => SetPropertyWithDependants(ref _plateInfoList, (value?.Length > 0 ? value : null), nameof(IsShowPlateInfoList));
        }

        public bool IsShowPlateInfoList
        {
            get => _plateInfoList != null;
            // Setting true loads the service's list, but this can still read false afterwards if
            // the service has no plates.
            set => PlateInfoList = value ? PlateInfoService?.PlateInfoList : null;
        }

        public IPlateInfo SelectedPlateInfo
        {
            get => _selectedPlateInfo;
            set => SetPropertyWithCallback(ref _selectedPlateInfo, value ?? DefaultPlateInfo.Instance, UpdateSelectedPlateInfo);
        }

        private void UpdateSelectedPlateInfo()
        {
            // Reset AdjustedPlateInfo
            _adjustedPlateInfo = null;

            // The field is cleared without its setter first, so a stale adjustment does not
            // outlive the plate change. UpdateAutoFit may then set a fresh one, and
            // UpdatePlateInfo is called explicitly because the cleared field skipped the setter
            // callback.
            UpdateAutoFit();
            UpdatePlateInfo();
        }

        public IPlateInfo AdjustedPlateInfo
        {
            get => _adjustedPlateInfo;
            private set => SetPropertyWithCallback(ref _adjustedPlateInfo, value, UpdatePlateInfo);
        }

        /// <summary>
        /// The widened plate from auto-fit takes precedence over the user's selection when it
        /// exists.
        /// </summary>
        public IPlateInfo DisplayedPlateInfo => AdjustedPlateInfo ?? SelectedPlateInfo;

        #endregion
        #region Source Points 

        public ISampleList<COPPoint> SourcePoints
        {
            get => _sourcePoints;
            set => SetPropertyWithCallback(ref _sourcePoints, value, UpdateSourcePoints);
        }

        /// <summary>
        /// Also raises CanExecuteChanged on ResetViewCommand, since a new source can change whether
        /// a reset is possible.
        /// </summary>
        private void UpdateSourcePoints()
        {
            PlateCOPViewModels?.ForEach(vm => vm.SourcePoints = SourcePoints);
            UpdateCommands();
        }

        /// <summary>
        /// Forwards an in-place change to the point list, with its reset index, to each child
        /// instead of replacing SourcePoints.
        /// </summary>
        public void SourcePointsChanged(ISampleList<COPPoint> copPoints, int resetIndex)
        {
            PlateCOPViewModels?.ForEach(vm => vm.SourcePointsChanged(copPoints, resetIndex));
            UpdateCommands();
        }

        #endregion
        #region Covariance Ellipse

        public COPCovarianceEllipse CovarianceEllipse
        {
            get => _covarianceEllipse;
            set => SetPropertyWithCallback(ref _covarianceEllipse, value, UpdateCovarianceEllipse);
        }

        private void UpdateCovarianceEllipse()
        {
            PlateCOPViewModels?.ForEach(vm => vm.CovarianceEllipse = CovarianceEllipse);
        }

        #endregion
        #region Range

        // (Fixed) Trial time ranges (orange)
        // - when set overrides TimeRange and TimeBase
        public Timebase TimeRange
        {
            get => _timeRange;
            set => SetPropertyWithCallback(ref _timeRange, value, UpdateRanges);
        }

        // (Contextual) Time ranges (blue)
        public Timebase TimeBase
        {
            get => _timeBase;
            set => SetPropertyWithCallback(ref _timeBase, value, UpdateRanges);
        }

        // Whether to use the TimeBase
        public bool IsTimeBase
        {
            get => _isTimeBase;
            set => SetPropertyWithCallback(ref _isTimeBase, value, UpdateRanges);
        }

        // Additional (Fixed) Trial time ranges (orange) 
        // - when set overrides TimeRange and TimeBase
        // - for 2d graph multi-perturbation
        public Timebase[] TrialRanges
        {
            get => _trialRanges;
            set => SetPropertyWithCallback(ref _trialRanges, value, UpdateRanges);
        }

        private void UpdateRanges() 
            => PlateCOPViewModels?.ForEach(vm => UpdateRange(vm));

        /// <summary>
        /// Keeps one PlateCOPRange per trial range, or a single one. The child's existing array is
        /// reused and its objects are changed in place when the length matches; Ranges is
        /// reassigned only when a new array is built. Example: three TrialRanges on a child holding
        /// one range builds a new array of three; setting TrialRanges back to null builds a new
        /// array of one.
        /// </summary>
        private void UpdateRange(PlateCOPViewModel plateCOPViewModel)
        {
            // Dependent properties: same PlateCOPRanges

            bool isTrialRanges = TrialRanges != null && TrialRanges.Length != 0;

            int count = isTrialRanges ? TrialRanges.Length : 1;

            var ranges = plateCOPViewModel.Ranges;

            var isNewRanges = ranges == null || ranges.Length != count;

            if (isNewRanges)
            {
                ranges = new PlateCOPRange[count];
                for (int index = 0; index < count; index++) ranges[index] = new PlateCOPRange();
            }

            if (isTrialRanges)
                for (int index = 0; index < count; index++)
                {
                    var range = ranges[index];
                    range.LeftBrush = "GraphZLeftBrush";
                    range.RightBrush = "GraphZRightBrush";
                    range.FadeBlock = FadeBlock;
                    range.FadeGrades = FadeGrades;
                    range.MinFadeOpacity = MinFadeOpacity;
                    range.IsFadeBrush = IsFadeBrush;
                    range.IsFade = IsFade;
                    range.TimeRange = TrialRanges[index];
                }
            else
            {
                var range = ranges[0];
                range.LeftBrush = "GraphZLeftBrush";
                range.RightBrush = "GraphZRightBrush";
                range.FadeBlock = FadeBlock;
                range.FadeGrades = FadeGrades;
                range.MinFadeOpacity = MinFadeOpacity;
                range.IsFadeBrush = IsFadeBrush;
                range.IsFade = IsFade;
                // Precedence: the fixed TimeRange first, then TimeBase only while IsTimeBase is
                // set, otherwise no range.
                range.TimeRange = TimeRange ?? (IsTimeBase ? TimeBase : null);
            }    

            if(isNewRanges)  
                plateCOPViewModel.Ranges = ranges;
        }

        #endregion
        #region Misc

        public double? HighlightTime
        {
            get => _highlightTime;
            set => SetPropertyWithCallback(ref _highlightTime, value, UpdateHighlightTime);
        }

        /// <summary>
        /// Not among the updates that UpdatePlateCOPViewModels runs.
        /// </summary>
        private void UpdateHighlightTime() => PlateCOPViewModels?.ForEach(vm => vm.HighlightTime = HighlightTime);

        #endregion
        #region Show Properties

        public bool IsShowFirstPoint
        {
            get => _isShowFirstPoint;
            set => SetPropertyWithCallback(ref _isShowFirstPoint, value, UpdateIsShowFirstPoint);
        }

        private void UpdateIsShowFirstPoint() => PlateCOPViewModels?.ForEach(vm => vm.IsShowFirstPoint = IsShowFirstPoint);

        public bool IsShowLastPoint
        {
            get => _isShowLastPoint;
            set => SetPropertyWithCallback(ref _isShowLastPoint, value, UpdateIsShowLastPoint);
        }

        private void UpdateIsShowLastPoint() => PlateCOPViewModels?.ForEach(vm => vm.IsShowLastPoint = IsShowLastPoint);

        public bool IsShowEllipse
        {
            get => _isShowEllipse;
            set => SetPropertyWithCallback(ref _isShowEllipse, value, UpdateIsShowEllipse);
        }

        private void UpdateIsShowEllipse()
        {
            // Update Options
            Options.DefaultIsShowEllipse = IsShowEllipse;

            PlateCOPViewModels?.ForEach(vm => vm.IsShowEllipse = IsShowEllipse);
        }

        public bool IsShowFeet
        {
            get => _isShowFeet;
            set => SetPropertyWithCallback(ref _isShowFeet, value, UpdateIsShowFeet);
        }

        private void UpdateIsShowFeet() => PlateCOPViewModels?.ForEach(vm => vm.IsShowFeet = IsShowFeet);

        public bool IsShowAxis
        {
            get => _isShowAxis;
            set => SetPropertyWithCallback(ref _isShowAxis, value, UpdateIsShowAxis);
        }

        private void UpdateIsShowAxis() => PlateCOPViewModels?.ForEach(vm => vm.IsShowAxis = IsShowAxis);

        public bool IsShowGrid
        {
            get => _isShowGrid;
            set => SetPropertyWithCallback(ref _isShowGrid, value, UpdateIsShowGrid);
        }

        private void UpdateIsShowGrid() => PlateCOPViewModels?.ForEach(vm => vm.IsShowGrid = IsShowGrid);

        public bool IsShowHighlight
        {
            get => _isShowHighlight;
            set => SetPropertyWithCallback(ref _isShowHighlight, value, UpdateIsShowHighlight);
        }

        private void UpdateIsShowHighlight() => PlateCOPViewModels?.ForEach(vm => vm.IsShowHighlight = IsShowHighlight);

        #endregion
        #region Point Properties
        /// <summary>
        /// Forwarded as is; how the limit combines with IsPointLimit and IsPointTruncate is up to
        /// each child.
        /// </summary>
        public int PointLimit
        {
            get => _pointLimit;
            set => SetPropertyWithCallback(ref _pointLimit, value, UpdatePointLimit);
        }

        private void UpdatePointLimit() => PlateCOPViewModels?.ForEach(vm => vm.PointLimit = PointLimit);

        public bool IsPointLimit
        {
            get => _isPointLimit;
            set => SetPropertyWithCallback(ref _isPointLimit, value, UpdateIsPointLimit);
        }

        private void UpdateIsPointLimit() => PlateCOPViewModels?.ForEach(vm => vm.IsPointLimit = IsPointLimit);

        public bool IsPointTruncate
        {
            get => _isPointTruncate;
            set => SetPropertyWithCallback(ref _isPointTruncate, value, UpdateIsPointTruncate);
        }

        private void UpdateIsPointTruncate() => PlateCOPViewModels?.ForEach(vm => vm.IsPointTruncate = IsPointTruncate);

        #endregion
        #region Auto Fit

        public bool IsAutoFit
        {
            get => _isAutoFit;
            set => SetPropertyWithCallback(ref _isAutoFit, value, UpdateIsAutoFit);
        }

        private void UpdateIsAutoFit()
        {
            // Update Options
            Options.DefaultIsAutoFit = IsAutoFit;

            PlateCOPViewModels?.ForEach(vm => vm.IsAutoFit = IsAutoFit);
        }

        #endregion
        #region Fade Properties

        /// <summary>
        /// Every fade setting reruns UpdateRanges, because these values live on each PlateCOPRange
        /// rather than on the children.
        /// </summary>
        public bool IsFade
        {
            get => _isFade;
            set => SetPropertyWithCallback(ref _isFade, value, UpdateRanges);
        }

        public int FadeBlock
        {
            get => _fadeBlock;
            set => SetPropertyWithCallback(ref _fadeBlock, value, UpdateRanges);
        }

        public int FadeGrades
        {
            get => _fadeGrades;
            set => SetPropertyWithCallback(ref _fadeGrades, value, UpdateRanges);
        }

        public double MinFadeOpacity
        {
            get => _minFadeOpacity;
            set => SetPropertyWithCallback(ref _minFadeOpacity, value, UpdateRanges);
        }

        public bool IsFadeBrush
        {
            get => _isFadeBrush;
            set => SetPropertyWithCallback(ref _isFadeBrush, value, UpdateRanges);
        }

        #endregion

        #region Commands

        public ICommand ResetViewCommand { get; }

        /// <summary>
        /// The cast guards against ResetViewCommand not being a RelayCommand; in that case nothing
        /// is raised.
        /// </summary>
        private void UpdateCommands()
        {
            (ResetViewCommand as RelayCommand)?.InvokeCanExecuteChanged();
        }

        private void ResetView() => PlateCOPViewModels?.ForEach(vm => vm.ResetView());

        /// <summary>
        /// Clears each child's auto-fit area. It does not itself recalculate AdjustedPlateInfo.
        /// </summary>
        public void ResetAutoFitArea()
        {
            PlateCOPViewModels?.ForEach(vm => vm.ResetAutoFitArea());
        }

        #endregion
        #region Auto fit Area

        /// <summary>
        /// Updates AdjustedPlateInfo.
        /// </summary>
        private void UpdateAutoFit()
        {
            // Runs from UpdateSelectedPlateInfo and as each child's AutoFitAction. It only acts on
            // unknown plates while the view model is still linked.
            IPlateInfo plateInfo = this.SelectedPlateInfo;

            if (plateInfo != null && plateInfo.IsUnknown && !this.IsUnlinked)
            {
                // The outer-minus-foot margins are kept so the widened plate keeps the same border
                // around the foot area.
                double xOuterDiff = plateInfo.OuterX.Upper - plateInfo.FootX.Upper;
                double yOuterDiff = plateInfo.OuterY.Upper - plateInfo.FootY.Upper;

                double footXMax = plateInfo.FootX.Upper;
                double footYMax = plateInfo.FootY.Upper;

                this.PlateCOPViewModels?.ForEach(vm =>
                {
                    var autoFitArea = vm.AutoFitArea;

                    // A child that has no auto-fit area yet is skipped and does not affect the
                    // extents.
                    if (autoFitArea.IsEmpty) return;

                    // Uses the farthest edge from zero on each axis, so the extent is symmetric
                    // about the origin.
                    var xAbsMax = Math.Max(Math.Abs(autoFitArea.X), Math.Abs(autoFitArea.X + autoFitArea.Width));
                    var yAbsMax = Math.Max(Math.Abs(autoFitArea.Y), Math.Abs(autoFitArea.Y + autoFitArea.Height));

                    // Rounds up to the next multiple of 10. Example: area X from -230.4 to 150
                    // gives 230.4, ceiling 231, 23.1 rounded up to 24, so 240. Because the
                    // comparison is with the running value, the largest result across children
                    // wins.
                    if (xAbsMax > footXMax)
                        footXMax = Math.Ceiling(Math.Ceiling(xAbsMax) / 10.0) * 10.0;

                    if (yAbsMax > footYMax)
                        footYMax = Math.Ceiling(Math.Ceiling(yAbsMax) / 10.0) * 10.0;
                });

                // A plate is built only when some axis grew. Otherwise AdjustedPlateInfo is left
                // as it is, and its setter refreshes the children's plate info.
                if (footXMax > plateInfo.FootX.Upper || footYMax > plateInfo.FootY.Upper)
                    this.AdjustedPlateInfo = new PlateInfo(plateInfo.Id, plateInfo.Provider, plateInfo.Model, 
                                                                         footXMax + xOuterDiff, footYMax + yOuterDiff, 
                                                                         footXMax, footYMax,
                                                                         plateInfo.ImageResourceType, plateInfo.ImageResource,
                                                                         plateInfo.ImageX, plateInfo.ImageY, isAdjusted: true);
            }
        }

        #endregion
    }
}
