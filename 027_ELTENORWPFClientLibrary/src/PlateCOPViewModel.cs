/*
 * Builds and updates the array of plate visuals that a view draws for COP data. It covers the
 * plate image or outline, the feet, grid, axes and side labels, the covariance ellipses, the
 * cursor and highlight markers, and one trace group for each PlateCOPRange. Most setters hand a
 * callback to the base class. Flag and plate changes run UpdatePlateVisuals, which clears
 * PlateVisuals, recreates each visual from the factory, reapplies the ellipse, cursor and
 * highlight data, and publishes a new array. SourcePoints and SourcePointsChanged keep AutoFitArea
 * as the bounding box of the points. ResetView and ShowAutoFitArea turn that box, or the reset
 * values, into Zoom and Origin. Each PlateCOPRangeVisual averages and limits the points for its
 * time range and reuses a list of PlateCOPRangeSecnVisual sections, each with a path, optional end
 * circles and a fade opacity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Platform;
using ELTENOR.Sample;
using ELTENOR.WPFLibrary;
using static System.Windows.Media.Colors;
using static ELTENOR.WPFClientLibrary.PlateVisualAlignment;
using static ELTENOR.Platform.PlateInfoResourceType;
using static ELTENOR.Evaluation.COPExtensions;

namespace ELTENOR.WPFClientLibrary
{
    public partial class PlateCOPViewModel : BaseViewModel
    {
        // Constants
        private const double MarkerPointFixedRadius = 5;
        /// <summary>
        /// Fixed radius for the first and last point circles of each section; it is paired with
        /// GeneralZoomedRadius in SetCircleRadius, just as MarkerPointFixedRadius is for the
        /// highlight blob.
        /// </summary>
        private const double EndPointFixedRadius = 3;
        /// <summary>
        /// Second argument of SetCircleRadius for the marker blob and section end circles; foot
        /// circles use the FootFixedRadius and FootZoomedRadius pair instead.
        /// </summary>
        private const double GeneralZoomedRadius = 0.05;
        /// <summary>
        /// Also used as the stroke thickness of the foot rectangle, not only as a circle radius.
        /// </summary>
        private const double FootFixedRadius = 1;
        private const double FootZoomedRadius = 5;
        /// <summary>
        /// These two sizes go to SetTextOpacitySizes together with the plate's outer width and
        /// height, for each of the four side labels.
        /// </summary>
        private const double TextOpaqueSize = 240; // Px
        private const double TextTransparentSize = 170; // Px

        // Fields
        private IPlateVisual[] _plateVisuals;
        /// <summary>
        /// Only assigned by the constructor and the PlateInfo setter, both of which store
        /// DefaultPlateInfo.Instance in place of null.
        /// </summary>
        private IPlateInfo _plateInfo;
        private double _zoom = 1;
        /// <summary>
        /// The reset pair below is what ResetView and ShowAutoFitArea fall back to when auto fit is
        /// off or there is no fit area.
        /// </summary>
        private double _zoomReset = 1;
        private Point _origin;
        private Point _originReset;
        /// <summary>
        /// Starts as Size.Empty; each change of DisplaySize runs ResetView.
        /// </summary>
        private Size _displaySize = Size.Empty;
        /// <summary>
        /// ShowArea does nothing while this is empty or has a zero or negative width or height.
        /// </summary>
        private Rect _visibleArea = Rect.Empty;
        /// <summary>
        /// Bounding box of the source points in plate units; Rect.Empty means there is nothing to
        /// fit to.
        /// </summary>
        private Rect _autoFitArea = Rect.Empty;
        private Point? _currentPoint = null;
        /// <summary>
        /// Shared by every range visual, which reads it through ViewModel.SourcePoints when
        /// computing its display points.
        /// </summary>
        private ISampleList<COPPoint> _sourcePoints;
        /// <summary>
        /// True only when the list holds more than one point; a single point does not count.
        /// </summary>
        private bool _isSourcePoints;
        private COPCovarianceEllipse _covarianceEllipse;
        /// <summary>
        /// Null hides the highlight markers, because UpdateHighlightPoints then passes no point.
        /// </summary>
        private double? _highlightTime = null;
        private bool _isShowLeft;
        private bool _isShowRight;
        private bool _isShowFirstPoint = false;
        private bool _isShowLastPoint = false;
        private bool _isShowEllipse = false;
        private bool _isShowFeet;
        private bool _isShowAxis;
        private bool _isShowGrid;
        private bool _isShowHighlight = false;
        /// <summary>
        /// A value of zero or less turns the limit off even while IsPointLimit is true.
        /// </summary>
        private int _pointLimit;
        private bool _isPointLimit = true;
        private bool _isPointTruncate = true;
        /// <summary>
        /// Starts false, so the view first uses the reset Origin and Zoom.
        /// </summary>
        private bool _isAutoFit;

        // Visuals
        private IPlateVisual _image;
        /// <summary>
        /// The four foot circles sit at the corners of the FootX and FootY ranges and are null when
        /// feet are hidden.
        /// </summary>
        private ICirclePlateVisual _footTL;
        private ICirclePlateVisual _footTR;
        private ICirclePlateVisual _footBL;
        private ICirclePlateVisual _footBR;
        private IRectanglePlateVisual _footRect;
        /// <summary>
        /// Grid and axis groups are null when their flag is off; the label group is built on every
        /// rebuild.
        /// </summary>
        private IGroupPlateVisual _axisGroup;
        private IGroupPlateVisual _gridGroup;
        private IGroupPlateVisual _labelGroup;
        /// <summary>
        /// Each ellipse is null unless both its side and IsShowEllipse are shown.
        /// </summary>
        private IEllipsePlateVisual _leftEllipse;
        private IEllipsePlateVisual _rightEllipse;
        /// <summary>
        /// The cursor marker is rebuilt on every UpdatePlateVisuals; the two highlight markers
        /// exist only when highlights and their side are shown.
        /// </summary>
        private PlateCOPMarkerVisual _currentPointMarkerVisual;
        private PlateCOPMarkerVisual _leftHighlightPointMarkerVisual;
        private PlateCOPMarkerVisual _rightHighlightPointMarkerVisual;
        /// <summary>
        /// Holds one visual per range, in the order of the array given to Ranges; null when Ranges
        /// is null.
        /// </summary>
        private PlateCOPRangeVisual[] _rangeVisuals = null;

        // COP
        public PlateCOPRange[] Ranges
        {
            // Each read builds a new array from the wrapped visuals, so changing the returned
            // array does not change what is drawn.
            get => _rangeVisuals?.Select(v => v.Range).ToArray();
            // Each range gets a new PlateCOPRangeVisual, whose constructor builds its group and
            // computes its display points at once; UpdateRangeVisuals then receives the previous
            // array to move the event handlers.
            set => SetPropertyWithOldValueCallback(ref _rangeVisuals,
                value?.Select(r => new PlateCOPRangeVisual(this, r)).ToArray(),
                UpdateRangeVisuals, nameof(Ranges));
        }

        // Visuals
        private void UpdateRangeVisuals(PlateCOPRangeVisual[] oldVisuals)
        {
            // Handlers are removed from the old ranges before they are added to the new ones, so a
            // range present in both arrays ends with exactly one subscription and a dropped range
            // stops triggering updates.
            if (oldVisuals != null)
            {
                foreach (var v in oldVisuals)
                {
                    v.Range.PropertyChanged -= Range_PropertyChanged;
                }
            }
            if (_rangeVisuals != null)
            {
                foreach (var v in _rangeVisuals)
                {
                    v.Range.PropertyChanged += Range_PropertyChanged;
                }
            }
            // A full rebuild is needed so that the new range groups enter PlateVisuals.
            UpdatePlateVisuals();
        }
        private void Range_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A time range change only alters which points are shown, so only display points are
            // recomputed; brush and fade changes need the section visuals recreated. Other
            // property names are ignored.
            switch (e.PropertyName)
            {
                case nameof(PlateCOPRange.TimeRange):
                    UpdateDisplayPoints();
                    break;
                case nameof(PlateCOPRange.LeftBrush):
                case nameof(PlateCOPRange.RightBrush):
                case nameof(PlateCOPRange.IsFade):
                case nameof(PlateCOPRange.FadeBlock):
                case nameof(PlateCOPRange.FadeGrades):
                case nameof(PlateCOPRange.MinFadeOpacity):
                case nameof(PlateCOPRange.IsFadeBrush):
                case nameof(PlateCOPRange.FadeBrush):
                    UpdatePlateVisuals();
                    break;
            }
        }

        // Conversions
        private Rect ToRect(ValueRange rangeX, ValueRange rangeY)
            => new Rect(rangeX?.Lower ?? 0, rangeY?.Lower ?? 0,
                rangeX?.Range ?? 0, rangeY?.Range ?? 0);

        // Accessors
        private IPlateVisualFactory PlateVisualFactory { get; }
        public IPlateInfo PlateInfo
        {
            // A null value is replaced with DefaultPlateInfo.Instance, so the rest of the class
            // can read OuterX, FootX and the like without a null check on PlateInfo.
            get => _plateInfo; set => SetPropertyWithCallback(
                ref _plateInfo, value ?? DefaultPlateInfo.Instance, UpdatePlateInfo, nameof(PlateInfo));
        }
        /// <summary>
        /// Visuals are rebuilt before ResetView, so a refit measures against the new plate.
        /// </summary>
        private void UpdatePlateInfo()
        {
            UpdatePlateVisuals();
            ResetView();
        }
        /// <summary>
        /// Computed on each read and has no backing field, which is why UpdatePlateVisuals raises
        /// its change notification by hand.
        /// </summary>
        public Rect PlateArea => ToRect(PlateInfo.OuterX, PlateInfo.OuterY);
        public Point Origin { get => _origin; set => SetProperty(ref _origin, value, nameof(Origin)); }
        public Point OriginReset { get => _originReset; set => SetProperty(ref _originReset, value, nameof(OriginReset)); }
        public double Zoom { get => _zoom; set => SetProperty(ref _zoom, value, nameof(Zoom)); }
        public double ZoomReset { get => _zoomReset; set => SetProperty(ref _zoomReset, value, nameof(ZoomReset)); }
        public Rect VisibleArea { get => _visibleArea; set => SetProperty(ref _visibleArea, value, nameof(VisibleArea)); }
        /// <summary>
        /// Any new display size runs ResetView through UpdateDisplaySize, so the view refits or
        /// resets as the control resizes.
        /// </summary>
        public Size DisplaySize
        {
            get => _displaySize;
            set => SetPropertyWithCallback(ref _displaySize, value, UpdateDisplaySize, nameof(DisplaySize));
        }

        /// <summary>
        /// The private setter hands AutoFitAction to SetPropertyWithCallback as the callback, so a
        /// view can react each time a new fit area is stored.
        /// </summary>
        public Rect AutoFitArea
        {
            get => _autoFitArea;
            private set => SetPropertyWithCallback(ref _autoFitArea, value, AutoFitAction, nameof(AutoFitArea));
        }
        public Action AutoFitAction { get; set; }
        /// <summary>
        /// Setting the cursor moves the cursor marker through UpdateCurrentPoint.
        /// </summary>
        public Point? CurrentPoint { get => _currentPoint; 
                set => SetPropertyWithCallback(ref _currentPoint, value, UpdateCurrentPoint, nameof(CurrentPoint)); }
        /// <summary>
        /// Replacing the whole list is handled as a non-incremental change.
        /// </summary>
        public ISampleList<COPPoint> SourcePoints
        {
            get => _sourcePoints;
            set => SetPropertyWithCallback(ref _sourcePoints, value, () => UpdateSourcePoints(false), nameof(SourcePoints));
        }

        public bool IsSourcePoints
        {
            get => _isSourcePoints;
            private set => SetProperty(ref _isSourcePoints, value, nameof(IsSourcePoints));
        }

        // Auto fit
        private void UpdateSourcePoints(bool isIncremental)
        {
            // Read before the recount so the code can tell when the list goes from no usable
            // points to usable points.
            bool wasSourcePoints = IsSourcePoints;
            // A null list gives false, since the lifted comparison with null is false; a list of
            // one point also gives false.
            IsSourcePoints = SourcePoints?.Count > 1;
            if (!isIncremental)
            {
                // A full change measures the fit area over all points; an incremental change
                // leaves AutoFitArea to SourcePointsChanged.
                AutoFitArea = GetArea(SourcePoints);
            }
            // Every range visual recomputes its time window, limit and averaging from the current
            // list.
            UpdateDisplayPoints();
            // The view only refits here when points first become usable, so replacing a list that
            // already had points does not move the view.
            if (!isIncremental && !wasSourcePoints)
            {
                // Points added not incrementally - may need to refit
                if (IsSourcePoints && IsAutoFit)
                {
                    ShowAutoFitArea(true);
                }
            }
        }
        /// <summary>
        /// A null copPoints means the whole list changed. Otherwise points were added: a resetIndex
        /// of zero or more marks where the new run starts, and a negative one means the whole list
        /// is measured.
        /// </summary>
        public void SourcePointsChanged(ISampleList<COPPoint> copPoints, int resetIndex)
        {
            // Captured before the update, this tells whether earlier points already had a fit area
            // to grow from.
            bool isPointsAuto = IsSourcePoints && !AutoFitArea.IsEmpty;
            bool isIncremental = copPoints != null;
            UpdateSourcePoints(isIncremental);
            if (!isIncremental)
            {
                return;
            }
            // Clearing the old area first also refits, or resets the view, when auto fit is on.
            if (resetIndex >= 0)
            {
                ResetAutoFitArea();
            }
            // With 100 points, a resetIndex of 100 gives Rect.Empty, 40 measures points 40 to 99,
            // and -1 measures all 100.
            Rect autoFitArea = resetIndex >= copPoints.Count ? Rect.Empty :
                resetIndex >= 0 ? GetArea(copPoints.Skip(resetIndex)) : GetArea(copPoints);
            // No area means no point on a shown side was added, so the current fit stays.
            if (autoFitArea.IsEmpty)
            {
                // No points added in list
                return;
            }
            // After a reset, AutoFitArea is already empty and Rect.Union with an empty rect leaves
            // autoFitArea unchanged, so only the new run counts.
            if (isPointsAuto)
            {
                // Incremental points added to previous auto fit points
                autoFitArea.Union(AutoFitArea);
            }
            AutoFitArea = autoFitArea;
            // The view follows the grown area only while auto fit is on.
            if (IsAutoFit)
            {
                ShowAutoFitArea(!isPointsAuto);
            }
        }

        public COPCovarianceEllipse CovarianceEllipse
        {
            get => _covarianceEllipse;
            set => SetPropertyWithCallback(
                ref _covarianceEllipse, value, UpdateCovarianceEllipse, nameof(CovarianceEllipse));
        }
        /// <summary>
        /// Each change moves the highlight markers to the source point found for that time.
        /// </summary>
        public double? HighlightTime { get => _highlightTime; set => SetPropertyWithCallback(
                ref _highlightTime, value, UpdateHighlightPoints, nameof(HighlightTime)); }

        /// <summary>
        /// Besides the rebuild, IsShowLeft and IsShowRight are passed to ToArea in GetArea and pick
        /// the side label positions, ellipses and highlight markers.
        /// </summary>
        public bool IsShowLeft
        {
            get => _isShowLeft; set => SetPropertyWithCallback(
                ref _isShowLeft, value, UpdatePlateVisuals, nameof(IsShowLeft));
        }
        public bool IsShowRight
        {
            get => _isShowRight; set => SetPropertyWithCallback(
                ref _isShowRight, value, UpdatePlateVisuals, nameof(IsShowRight));
        }
        /// <summary>
        /// End point flags only take effect for sections that hold the real first or last point of
        /// their run.
        /// </summary>
        public bool IsShowFirstPoint
        {
            get => _isShowFirstPoint; set => SetPropertyWithCallback(
                ref _isShowFirstPoint, value, UpdatePlateVisuals, nameof(IsShowFirstPoint));
        }
        public bool IsShowLastPoint
        {
            get => _isShowLastPoint; set => SetPropertyWithCallback(
                ref _isShowLastPoint, value, UpdatePlateVisuals, nameof(IsShowLastPoint));
        }
        public bool IsShowEllipse
        {
            get => _isShowEllipse; set => SetPropertyWithCallback(
                ref _isShowEllipse, value, UpdatePlateVisuals, nameof(IsShowEllipse));
        }
        public bool IsShowFeet
        {
            get => _isShowFeet; set => SetPropertyWithCallback(
                ref _isShowFeet, value, UpdatePlateVisuals, nameof(IsShowFeet));
        }
        public bool IsShowAxis
        {
            get => _isShowAxis; set => SetPropertyWithCallback(
                ref _isShowAxis, value, UpdatePlateVisuals, nameof(IsShowAxis));
        }
        public bool IsShowGrid
        {
            get => _isShowGrid; set => SetPropertyWithCallback(
                ref _isShowGrid, value, UpdatePlateVisuals, nameof(IsShowGrid));
        }
        public bool IsShowHighlight
        {
            get => _isShowHighlight; set => SetPropertyWithCallback(
                ref _isShowHighlight, value, UpdatePlateVisuals, nameof(IsShowHighlight));
        }
        /// <summary>
        /// The limit only changes which points are displayed, so only display points are recomputed
        /// and the visuals are not rebuilt.
        /// </summary>
        public int PointLimit
        {
            get => _pointLimit;
            set => SetPropertyWithCallback(ref _pointLimit, value, UpdateDisplayPoints, nameof(PointLimit));
        }
        /// <summary>
        /// When this is off, CalcDisplayPoints uses every point in the window without averaging.
        /// </summary>
        public bool IsPointLimit
        {
            get => _isPointLimit;
            set => SetPropertyWithCallback(ref _isPointLimit, value, UpdateDisplayPoints, nameof(IsPointLimit));
        }
        /// <summary>
        /// When this is on and the range has no time range, the oldest points are cut off;
        /// otherwise points are averaged down.
        /// </summary>
        public bool IsPointTruncate
        {
            get => _isPointTruncate;
            set => SetPropertyWithCallback(ref _isPointTruncate, value, UpdateDisplayPoints, nameof(IsPointTruncate));
        }
        /// <summary>
        /// Each toggle runs ResetView, so turning auto fit on fits the view at once and turning it
        /// off restores the reset values.
        /// </summary>
        public bool IsAutoFit
        {
            get => _isAutoFit;
            set => SetPropertyWithCallback(ref _isAutoFit, value, UpdateIsAutoFit, nameof(IsAutoFit));
        }
        private void UpdateIsAutoFit()
        {
            ResetView();
        }
        /// <summary>
        /// The view binds to this array; it is null between clearing and rebuilding, and after
        /// Unlink.
        /// </summary>
        public IPlateVisual[] PlateVisuals { get => _plateVisuals; private set => SetProperty(ref _plateVisuals, value, nameof(PlateVisuals)); }

        // Constructor
        public PlateCOPViewModel(IPlateVisualFactory plateVisualFactory = null)
        {
            // Without a factory argument, the WPF factory instance builds every visual.
            PlateVisualFactory = plateVisualFactory ?? WPFPlateVisualFactory.Instance;
            // The field is set directly so the setter's UpdatePlateInfo does not run, which would
            // also call ResetView; one rebuild follows instead.
            _plateInfo = DefaultPlateInfo.Instance;
            UpdatePlateVisuals();
        }
        // Methods
        // Layout
        public void ResetView()
        {
            // With auto fit on, the fit area, or the reset values when there is none, decide the
            // view.
            if (IsAutoFit)
            {
                ShowAutoFitArea(true);
                return;
            }
            Origin = OriginReset;
            Zoom = ZoomReset;
        }

        // Bounding box
        public Rect GetArea(IEnumerable<COPPoint> copPoints)
        {
            // ToArea yields a nullable pair of x and y ranges; null, for example with no point on
            // a shown side, becomes Rect.Empty.
            var area = copPoints.ToArea(IsShowLeft, IsShowRight);
            return area == null ? Rect.Empty :
                new Rect(area.Value.Item1.Lower, area.Value.Item2.Lower, area.Value.Item1.Range, area.Value.Item2.Range);
        }
        public void ShowArea(Rect rect)
        {
            // A zero width or height, such as points along one vertical line, is rejected before
            // the division below.
            if (rect.IsEmpty || rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }
            var view = VisibleArea;
            if (view.IsEmpty || view.Width <= 0 || view.Height <= 0)
            {
                return;
            }
            // The new zoom is relative to the current one: with a 400 by 300 visible area, a 200
            // by 200 rect gives 2 and 1.5, so Zoom grows by the smaller factor, from 2 to 3.
            var zx = view.Width / rect.Width;
            var zy = view.Height / rect.Height;
            var z = Math.Min(zx, zy);
            Zoom = z * Zoom;
            // Origin is the rect centre times the new zoom, with x negated and y kept: a centre of
            // (10, 20) at zoom 3 gives (-30, 60).
            Origin = new Point(-0.5 * (rect.Left + rect.Right) * Zoom, 0.5 * (rect.Top + rect.Bottom) * Zoom);
        }
        public void ShowAutoFitArea(bool isShrink)
        {
            var autoFitArea = AutoFitArea;
            if (!autoFitArea.IsEmpty)
            {
                // Five units of margin on each side: a 100 by 50 box becomes 110 by 60, so edge
                // points do not touch the border.
                autoFitArea.Inflate(5, 5);
                ShowArea(autoFitArea);
            }
            else
            {
                // Without a fit area the view goes back to the stored reset origin and zoom.
                Origin = OriginReset;
                Zoom = ZoomReset;
            }
        }
        public void ResetAutoFitArea()
        {
            // An empty area is left alone, so no extra refit happens.
            if (AutoFitArea.IsEmpty)
            {
                return;
            }
            // Once the area is empty, the refit below falls back to the reset origin and zoom.
            AutoFitArea = Rect.Empty;
            if (IsAutoFit)
            {
                ShowAutoFitArea(true);
            }
        }

        // IPlateVisualViewModel
        protected override void Unlink()
        {
            // Clear plate
            PlateVisuals = null;
        }

        // Plate visuals
        private void UpdatePlateVisuals()
        {
            // Clear plate
            PlateVisuals = null;
            // PlateArea is derived from PlateInfo and has no setter, so its change is raised here
            // on each rebuild.
            OnPropertyChanged(nameof(PlateArea));
            var plateInfo = PlateInfo;
            // PlateVisuals stays null if no plate info is present.
            if (plateInfo == null)
            {
                return;
            }

            // Get plate
            if (plateInfo.ImageResourceType == Xaml)
            {
                // A XAML resource string is drawn into the rect given by ImageX and ImageY.
                _image = PlateVisualFactory?.
                    CreateXaml(plateInfo.ImageResource as string, ToRect(plateInfo.ImageX, plateInfo.ImageY));
            }
            else if (!plateInfo.IsUnknown)
            {
                // A known plate without XAML gets a rectangle over its outer ranges with a faint
                // black fill, alpha 0x0A, and a border in the axis brush at thickness 5.
                _image = PlateVisualFactory?.
                    CreateRectangle()?.
                    SetRectanglePosition(plateInfo.OuterX.Lower, plateInfo.OuterY.Lower, plateInfo.OuterX.Range, plateInfo.OuterY.Range)?.
                    SetFill(new Color() { A = 0x0A, R= 0x00, G= 0x00, B= 0x00 })?.
                    SetStroke("GraphAxisBrush", 5.0);
            }
            else
            {
                // Unknown plates get no image; the null stays as an entry in the visuals list.
                _image = null; // Unknown
            }

            // Feet
            if (IsShowFeet)
            {
                // Half transparent colour shared by all four foot circles.
                Color feetColor = Color.FromArgb(0x80, 0x40, 0x80, 0x40);
                // The foot rectangle covers FootX by FootY, and the circles below sit at each
                // Lower and Upper combination of those ranges.
                _footRect = PlateVisualFactory?.
                    CreateRectangle()?.
                    SetRectanglePosition(plateInfo.FootX.Lower, plateInfo.FootY.Lower, plateInfo.FootX.Range, plateInfo.FootY.Range)?.
                    SetStroke("GraphGridBrush", FootFixedRadius);
                _footTL = PlateVisualFactory?.
                    CreateCircle()?.
                    SetCirclePosition(plateInfo.FootX.Lower, plateInfo.FootY.Lower)?.
                    SetCircleRadius(FootFixedRadius, FootZoomedRadius)?.
                    SetFill(feetColor)?.
                    SetStroke(White, 1);
                _footTR = PlateVisualFactory?.
                    CreateCircle()?.
                    SetCirclePosition(plateInfo.FootX.Upper, plateInfo.FootY.Lower)?.
                    SetCircleRadius(FootFixedRadius, FootZoomedRadius)?.
                    SetFill(feetColor)?.
                    SetStroke(White, 1);
                _footBL = PlateVisualFactory?.
                    CreateCircle()?.
                    SetCirclePosition(plateInfo.FootX.Lower, plateInfo.FootY.Upper)?.
                    SetCircleRadius(FootFixedRadius, FootZoomedRadius)?.
                    SetFill(feetColor)?.
                    SetStroke(White, 1);
                _footBR = PlateVisualFactory?.
                    CreateCircle()?.
                    SetCirclePosition(plateInfo.FootX.Upper, plateInfo.FootY.Upper)?.
                    SetCircleRadius(FootFixedRadius, FootZoomedRadius)?.
                    SetFill(feetColor)?.
                    SetStroke(White, 1);
            }
            else
            {
                // Cleared so foot visuals from an earlier rebuild do not stay in the list.
                _footRect = null;
                _footTL = _footTR = _footBL = _footBR = null;
            }

            // Gridlines
            _gridGroup = IsShowGrid ? PlateVisualFactory.CreateGroup()?.SetInvert(false, true)?.SetGroupPosition(0, 0)?.
                SetGroupChildren(
                    PlateVisualFactory?.CreateAxisTicks(true)?.SetBrush("GraphGridBrush")?.SetTickThickness(0.5)? // Minor x
                        .SetZoomedLength(plateInfo.OuterX)?.SetAxisRange(plateInfo.OuterY)?.SetAxisSpacing(10),
                    PlateVisualFactory?.CreateAxisTicks(false)?.SetBrush("GraphGridBrush")?.SetTickThickness(0.5)? // Minor y
                        .SetZoomedLength(plateInfo.OuterY)?.SetAxisRange(plateInfo.OuterX)?.SetAxisSpacing(10),
                    PlateVisualFactory?.CreateAxisTicks(true)?.SetBrush("GraphGridBrush")?.SetTickThickness(1.0)? // Major x
                        .SetZoomedLength(plateInfo.OuterX)?.SetAxisRange(plateInfo.OuterY)?.SetAxisSpacing(100)?.SetShowZero(true),
                    PlateVisualFactory?.CreateAxisTicks(false)?.SetBrush("GraphGridBrush")?.SetTickThickness(1.0)? // Major y
                        .SetZoomedLength(plateInfo.OuterY)?.SetAxisRange(plateInfo.OuterX)?.SetAxisSpacing(100)?.SetShowZero(true)) : null;

            // Axes
            _axisGroup = IsShowAxis ? PlateVisualFactory.CreateGroup()?.SetInvert(false, true)?.SetGroupPosition(0, 0)?.
                SetGroupChildren(
                    PlateVisualFactory.CreateLinePath(0, plateInfo.OuterY.Lower, 0, plateInfo.OuterY.Upper)?.
                        SetStroke("GraphAxisBrush", 1), // Axis x
                    PlateVisualFactory.CreateLinePath(plateInfo.OuterX.Lower, 0, plateInfo.OuterX.Upper, 0)?.
                        SetStroke("GraphAxisBrush", 1), // Axis y
                    PlateVisualFactory?.CreateAxisTicks(true)?.SetBrush("GraphAxisBrush")?.SetTickThickness(0.8)? // Minor x
                        .SetFixedLength(-5, 5)?.SetAxisRange(plateInfo.OuterY)?.SetAxisSpacing(10),
                    PlateVisualFactory?.CreateAxisTicks(false)?.SetBrush("GraphAxisBrush")?.SetTickThickness(0.8)? // Minor y
                        .SetFixedLength(-5, 5)?.SetAxisRange(plateInfo.OuterX)?.SetAxisSpacing(10),
                    PlateVisualFactory?.CreateAxisTicks(true)?.SetBrush("GraphAxisBrush")?.SetTickThickness(1.6)? // Major x
                        .SetFixedLength(-8, 8)?.SetAxisRange(plateInfo.OuterY)?.SetAxisSpacing(100),
                    PlateVisualFactory?.CreateAxisTicks(false)?.SetBrush("GraphAxisBrush")?.SetTickThickness(1.6)? // Major y
                        .SetFixedLength(-8, 8)?.SetAxisRange(plateInfo.OuterX)?.SetAxisSpacing(100),
                    PlateVisualFactory?.CreateAxisText(true, false, true)?.SetStyleResourceKey("COPAxisTextBlockStyle")? // Middle x
                        .SetFixedLength(-2, 2)?.SetAxisRange(plateInfo.OuterY)?.SetAxisSpacing(10),
                    PlateVisualFactory?.CreateAxisText(false, false, true)?.SetStyleResourceKey("COPAxisTextBlockStyle")? // Middle y
                        .SetFixedLength(-2, 2)?.SetAxisRange(plateInfo.OuterX)?.SetAxisSpacing(10)
                    ) : null;

            // Labels are placed by side. With IsShowLeft, Lateral sits at the lower x edge and
            // Medial at the upper one and the rotated labels turn by -90 degrees. Otherwise the x
            // positions swap and the rotation is 90 degrees.
            _labelGroup = PlateVisualFactory.CreateGroup()?.SetInvert(false, true)?.SetGroupPosition(0, 0)?.
                SetGroupChildren(
                    // Lateral
                    PlateVisualFactory.CreateText()?.SetText("Lateral")?.
                        SetTextBorderStyleResourceKey("COPLabelBorderStyle")?.SetTextStyleResourceKey("COPLabelTextBlockStyle")?.
                        SetTextOpacitySizes(TextOpaqueSize, TextTransparentSize, plateInfo.OuterX.Range, plateInfo.OuterY.Range)?.
                        SetTextPosition(IsShowLeft ? plateInfo.OuterX.Lower : plateInfo.OuterX.Upper, plateInfo.OuterY.Lower)?.
                        SetTextAlignment(IsShowLeft ? Above : Below, Below), // Bottom Left, Right
                    // Medial
                    PlateVisualFactory.CreateText()?.SetText("Medial")?.
                        SetTextBorderStyleResourceKey("COPLabelBorderStyle")?.SetTextStyleResourceKey("COPLabelTextBlockStyle")?.
                        SetTextOpacitySizes(TextOpaqueSize, TextTransparentSize, plateInfo.OuterX.Range, plateInfo.OuterY.Range)?.
                        SetTextPosition(IsShowLeft ? plateInfo.OuterX.Upper : plateInfo.OuterX.Lower, plateInfo.OuterY.Lower)?.
                        SetTextAlignment(IsShowLeft ? Below : Above, Below), // Bottom Right, Left
                    // Anterior
                    PlateVisualFactory.CreateText()?.SetText("Anterior")?.
                        SetTextBorderStyleResourceKey("COPLabelRotatedBorderStyle")?.SetTextStyleResourceKey("COPLabelTextBlockStyle")?.
                        SetTextOpacitySizes(TextOpaqueSize, TextTransparentSize, plateInfo.OuterX.Range, plateInfo.OuterY.Range)?.
                        SetTextPosition(IsShowLeft ? plateInfo.OuterX.Lower : plateInfo.OuterX.Upper, plateInfo.OuterY.Upper)?.
                        SetTextAlignment(IsShowLeft ? Below : Above, Below)?. // Top Right, Left
                        SetTextAngle(IsShowLeft ? -90 : 90),
                    // Posterior
                    PlateVisualFactory.CreateText()?.SetText("Posterior")?.
                        SetTextBorderStyleResourceKey("COPLabelRotatedBorderStyle")?.SetTextStyleResourceKey("COPLabelTextBlockStyle")?.
                        SetTextOpacitySizes(TextOpaqueSize, TextTransparentSize, plateInfo.OuterX.Range, plateInfo.OuterY.Range)?.
                        SetTextPosition(IsShowLeft ? plateInfo.OuterX.Lower : plateInfo.OuterX.Upper, plateInfo.OuterY.Lower)?.
                        SetTextAlignment(IsShowLeft ? Below : Above, Above)?. // Bottom Right, Left
                        SetTextAngle(IsShowLeft ? -90 : 90) // Bottom Right, Left
                    );
            // Ellipses are created empty here; UpdateCovarianceEllipse gives them position and
            // visibility.
            _leftEllipse = IsShowLeft && IsShowEllipse ? 
                PlateVisualFactory.CreateEllipse()?.
                SetFill("GraphZLeftFillBrush")?.SetStroke("GraphZLeftBrush", 1)?.SetInvert(false, true) : null;
            _rightEllipse = IsShowRight && IsShowEllipse ? 
                PlateVisualFactory.CreateEllipse()?.
                SetFill("GraphZRightFillBrush")?.SetStroke("GraphZRightBrush", 1)?.SetInvert(false, true) : null;
            // The cursor marker has crosshair lines and both text labels but no blob; highlight
            // markers below add the blob.
            _currentPointMarkerVisual = new PlateCOPMarkerVisual(this, false, true, true);
            _leftHighlightPointMarkerVisual = IsShowHighlight && IsShowLeft ? new PlateCOPMarkerVisual(this, true, true, true) : null;
            _rightHighlightPointMarkerVisual = IsShowHighlight && IsShowRight ? new PlateCOPMarkerVisual(this, true, true, true) : null;

            // Visual data
            UpdateCovarianceEllipse();
            // The marker and ellipse visuals were just replaced, so the cursor, highlight and
            // ellipse data are applied to them again before they are published.
            UpdateCurrentPoint();
            UpdateHighlightPoints();

            // Visual points
            if (_rangeVisuals != null)
            {
                // Each range clears its group and restarts section reuse before its points are
                // redrawn.
                foreach (var r in _rangeVisuals)
                {
                    r.UpdateVisuals();
                }
            }
            // Points are pushed to the range visuals after their groups are rebuilt.
            UpdateVisualPoints();

            // New visuals
            List<IPlateVisual> visuals = new List<IPlateVisual>
            {
                _image, _gridGroup, _footRect, _footTL, _footTR, _footBL, _footBR,
                _rightEllipse, _leftEllipse, _labelGroup, _axisGroup
            };
            // Range trace groups come after the plate pieces in the list, followed by the cursor
            // marker and any highlight markers.
            if (_rangeVisuals != null)
            {
                visuals.AddRange(_rangeVisuals.SelectMany(r => r.Visuals));
            }
            // The cursor marker always contributes its three slots, which can include nulls.
            visuals.AddRange(_currentPointMarkerVisual.Visuals);
            if (_leftHighlightPointMarkerVisual != null)
            {
                visuals.AddRange(_leftHighlightPointMarkerVisual.Visuals);
            }
            if (_rightHighlightPointMarkerVisual != null)
            {
                visuals.AddRange(_rightHighlightPointMarkerVisual.Visuals);
            }

            // Update visuals
            PlateVisuals = visuals.ToArray();
        }
        // UpdateVisualPoints
        private void UpdateDisplayPoints()
        {
            // Each range recomputes its window and averaging from the current source list.
            if (_rangeVisuals != null)
            {
                foreach (var v in _rangeVisuals)
                {
                    v.UpdateDisplayPoints();
                }
            }
        }
        private void UpdateVisualPoints()
        {
            // Each range visual redraws from the points it already holds, without recomputing
            // them.
            if (_rangeVisuals != null)
            {
                foreach (var v in _rangeVisuals)
                {
                    v.PointsChanged();
                }
            }
        }
        private void UpdateCovarianceEllipse()
        {
            // An ellipse is visible only while data exists for its side; the angle is turned from
            // radians to degrees, so π/2 becomes 90, and the minor radius is passed before the
            // major.
            var ellipseLeft = CovarianceEllipse?.EllipseLeft;
            if (_leftEllipse != null)
            {
                _leftEllipse.SetVisible(ellipseLeft != null);
            }
            if (ellipseLeft != null)
            {
                _leftEllipse?.SetEllipsePosition(ellipseLeft.CentreX, ellipseLeft.CentreY,
                    ellipseLeft.Angle * 180 / Math.PI, ellipseLeft.MinorRadius, ellipseLeft.MajorRadius);
            }
            var ellipseRight = CovarianceEllipse?.EllipseRight;
            if (_rightEllipse != null)
            {
                _rightEllipse.SetVisible(ellipseRight != null);
            }
            if (ellipseRight != null)
            {
                _rightEllipse?.SetEllipsePosition(ellipseRight.CentreX, ellipseRight.CentreY,
                    ellipseRight.Angle * 180 / Math.PI, ellipseRight.MinorRadius, ellipseRight.MajorRadius);
            }
        }
        /// <summary>
        /// Any new display size refits or resets the view.
        /// </summary>
        private void UpdateDisplaySize()
        {
            ResetView();
        }
        private void UpdateCurrentPoint()
        {
            // The cursor's Y is negated before it reaches the marker: (12, 30) is set as (12,
            // -30).
            _currentPointMarkerVisual?.SetPoint(CurrentPoint != null ?
                new Point(CurrentPoint.Value.X, 0 - CurrentPoint.Value.Y) : null as Point?);
        }
        private void UpdateHighlightPoints()
        {
            // With no highlight marker there is nothing to place, so the time lookup is skipped.
            if (_leftHighlightPointMarkerVisual == null && _rightHighlightPointMarkerVisual == null)
            {
                return;
            }
            // A null time gives no point, which hides both markers; otherwise AtTime picks the
            // source point for that time.
            COPPoint point = HighlightTime == null ? null : SourcePoints?.AtTime(HighlightTime.Value);
            // Each side takes its own COP data, so a side with no data hides only its marker.
            _leftHighlightPointMarkerVisual?.SetPoint(point?.COPLeft?.ToPoint());
            _rightHighlightPointMarkerVisual?.SetPoint(point?.COPRight?.ToPoint());
        }

        // PlateCOPMarkerVisual
        private class PlateCOPMarkerVisual
        {
            /// <summary>
            /// Group holding the crosshair lines and the optional blob, moved as a whole to the
            /// marker point.
            /// </summary>
            private readonly IGroupPlateVisual _pointVisual;
            private readonly ITextPlateVisual _xTextVisual;
            private readonly ITextPlateVisual _yTextVisual;
            private PlateCOPViewModel ViewModel { get; }
            private Point? _point = null;
            /// <summary>
            /// The point last given to SetPoint, or null while the marker is hidden.
            /// </summary>
            public Point? Point => _point;
            public void SetPoint(Point? point)
            {
                // Nullable equality also treats two nulls as equal, so repeated hides or identical
                // points do no work.
                if (point == _point)
                {
                    return;
                }
                _point = point;
                UpdatePoint();
            }
            /// <summary>
            /// Tuple overload that converts to a Point, or to null, and reuses the Point logic.
            /// </summary>
            public void SetPoint(ValueTuple<double, double>? point) =>
                SetPoint(point != null ? new Point(point.Value.Item1, point.Value.Item2) as Point? : null);
            public IPlateVisual[] Visuals { get; private set; }

            // Constructors
            public PlateCOPMarkerVisual(PlateCOPViewModel viewModel, bool isBlob, bool isX, bool isY)
            {
                // The X label is placed automatically along x and below the edge along y; the Y
                // label mirrors this.
                ViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
                _xTextVisual = isX ? viewModel.PlateVisualFactory.CreateText()?.
                    SetInvert(false, true)?.SetTextAlignment(PlateVisualAlignment.Auto, Below | PlateVisualAlignment.Edge)?.
                    SetTextBorderStyleResourceKey("COPMarkerBorderStyle")?.SetTextStyleResourceKey("COPMarkerTextBlockStyle") : null;
                _yTextVisual = isY ? viewModel.PlateVisualFactory.CreateText()?.
                    SetInvert(false, true)?.SetTextAlignment(Below | PlateVisualAlignment.Edge, PlateVisualAlignment.Auto)?.
                    SetTextBorderStyleResourceKey("COPMarkerBorderStyle")?.SetTextStyleResourceKey("COPMarkerTextBlockStyle") : null;
                // Lines from -1000 to 1000 cross the group's origin, so moving the group to the
                // point draws a crosshair through it; parts that are switched off are passed as
                // null children.
                _pointVisual = viewModel.PlateVisualFactory.CreateGroup()?.SetInvert(false, true)?.
                    SetGroupChildren(
                    isX ? viewModel.PlateVisualFactory.CreateLinePath(0, -1000, 0, 1000)?.SetStroke(Colors.DarkGray, 2)?.SetStrokeDashArray(3, 3) : null,
                    isY ? viewModel.PlateVisualFactory.CreateLinePath(-1000, 0, 1000, 0)?.SetStroke(Colors.DarkGray, 2)?.SetStrokeDashArray(3, 3) : null,
                    isBlob ? viewModel.PlateVisualFactory.CreateCircle()?.SetFill(Colors.White)?.SetStroke(Colors.Black, 1)?.
                        SetCircleRadius(MarkerPointFixedRadius, GeneralZoomedRadius) : null);
                // The array keeps three slots even when a part was not created, so it can contain
                // nulls.
                Visuals = new IPlateVisual[] { _pointVisual, _xTextVisual, _yTextVisual };
                // Hides every part at the start, since no point has been set yet.
                UpdatePoint();
            }

            // Methods
            private void UpdatePoint()
            {
                // Visibility is set first; when the point is null the method returns and the
                // hidden parts keep their last position and text.
                Point? point = Point;
                var isVisible = point != null;
                if (_pointVisual != null)
                {
                    _pointVisual.SetVisible(isVisible);
                }
                if (_xTextVisual != null)
                {
                    _xTextVisual.SetVisible(isVisible);
                }
                if (_yTextVisual != null)
                {
                    _yTextVisual.SetVisible(isVisible);
                }
                if (!isVisible)
                {
                    return;
                }
                _pointVisual?.SetGroupPosition(point.Value.X, point.Value.Y);
                _xTextVisual?.SetTextPosition(point.Value.X, point.Value.Y);
                // Labels show the coordinate passed through RoundTo with 0 digits.
                _xTextVisual?.SetText(point.Value.X.RoundTo(0).ToString());
                _yTextVisual?.SetTextPosition(point.Value.X, point.Value.Y);
                _yTextVisual?.SetText(point.Value.Y.RoundTo(0).ToString());
            }
        }

        // PlateCOPRangeSecnVisual
        private class PlateCOPRangeSecnVisual
        {
            // Fields
            private IPathPlateVisual _copPath;
            /// <summary>
            /// End circles are null unless this section holds the real end of its run and the
            /// matching view model flag is on.
            /// </summary>
            private ICirclePlateVisual _lastPoint;
            private ICirclePlateVisual _firstPoint;
            /// <summary>
            /// Indices into _displayPoints for this section's window; both are -1 until
            /// UpdateDisplayPoints first runs.
            /// </summary>
            private int _displayFirstIndex = -1;
            private int _displayLastIndex = -1;
            private ISampleList<COPPoint> _displayPoints;
            /// <summary>
            /// Grade 0 is drawn fully opaque and higher grades fainter: with 4 grades and
            /// MinFadeOpacity 0.2, grade 3 gets 0.8 × 1 / 4 + 0.2 = 0.4.
            /// </summary>
            private int _fadeGrade = -1;
            private bool _isLeft;
            private int _displayCount;
            private bool _isFirstPoint;
            private bool _isLastPoint;
            private PlateCOPViewModel ViewModel { get; }
            public PlateCOPRange Range { get; }

            // IPlateVisual
            private IPlateVisual[] Visuals { get; set; }

            // Constructor
            public PlateCOPRangeSecnVisual(PlateCOPViewModel viewModel, PlateCOPRange range) 
            {
                ViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
                Range = range ?? throw new ArgumentNullException(nameof(range));
            }

            // COP Path
            private IPathPlateVisual CreatePath(int fadeGrades, string brush) => 
                ViewModel.PlateVisualFactory.CreatePath(GetPoints, false, false, true)?.SetFill(Gray)?.
                    SetStroke(brush, 2)?.SetOpacity(Math.Max(0, Math.Min(1, (1 - Range.MinFadeOpacity) * (fadeGrades - _fadeGrade) / fadeGrades + Range.MinFadeOpacity)))?.SetInvert(false, true);

            // Visuals
            private void UpdateVisuals()
            {
                var viewModel = ViewModel;
                var range = Range;
                // With fading off there is a single grade.
                var fadeGrades = range.IsFade ? range.FadeGrades : 1;
                // FadeBrush replaces the side brush only on the last grade, and only when there
                // are at least two grades.
                string fadeBrush = range.IsFadeBrush && fadeGrades > 1 && _fadeGrade == fadeGrades - 1 ? range.FadeBrush : null;
                string actualBrush = fadeBrush ?? (_isLeft ? range.LeftBrush : range.RightBrush);
                // The path reads its points lazily through GetPoints, so later PointsChanged calls
                // redraw it from the current window.
                _copPath = CreatePath(fadeGrades, actualBrush);
                // The first point circle appears only when this section holds its run's real first
                // point and first points are shown.
                _firstPoint = _isFirstPoint && viewModel.IsShowFirstPoint ?
                    viewModel.PlateVisualFactory.CreateCircle()?.
                        SetFill(actualBrush)?.SetStroke("GraphAxisBrush", 1)?.
                        SetCircleRadius(EndPointFixedRadius, GeneralZoomedRadius)?.
                        SetInvert(false, true) : null;
                _lastPoint = _isLastPoint && viewModel.IsShowLastPoint ?
                    viewModel.PlateVisualFactory.CreateCircle()?.
                        SetFill(actualBrush)?.SetStroke("GraphAxisBrush", 1)?.
                        SetCircleRadius(EndPointFixedRadius, GeneralZoomedRadius)?.
                        SetInvert(false, true) : null;
                // Parts that were not created are dropped, so a section contributes one to three
                // visuals.
                Visuals = new IPlateVisual[] { _copPath, _firstPoint, _lastPoint }.Where(v => v != null).ToArray();
            }
            /// <summary>
            /// Stores the window and its flags, recreates the visuals and positions them, and
            /// returns the new array for the parent group.
            /// </summary>
            public IPlateVisual[] UpdateDisplayPoints(ISampleList<COPPoint> copPoints, int fadeGrade,
                int displayIndex, int displayCount, bool isFirstPoint, bool isLastPoint, bool isLeft)
            {
                _displayPoints = copPoints;
                _fadeGrade = fadeGrade;
                _displayFirstIndex = displayIndex;
                // The last index is inclusive: a window starting at 10 with 5 points ends at 14.
                _displayLastIndex = displayIndex + displayCount - 1;
                _displayCount = displayCount;
                _isFirstPoint = isFirstPoint;
                _isLastPoint = isLastPoint;
                _isLeft = isLeft;
                UpdateVisuals();
                PointsChanged();
                return Visuals;
            }

            // Methods
            private void PointsChanged()
            {
                // The path redraws from the current window, then each end circle moves to its
                // point or hides.
                _copPath?.PointsChanged();
                UpdateCirclePoint(_lastPoint, _displayPoints?.ElementAtOrDefault(_displayLastIndex));
                UpdateCirclePoint(_firstPoint, _displayPoints?.ElementAtOrDefault(_displayFirstIndex));

                // Fade
                var range = Range;
                var fadeGrades = range.IsFade ? range.FadeGrades : 1;
                var fadeGrade = _fadeGrade;
                // A grade past the last is treated as the last one: grade 5 with 3 grades behaves
                // as grade 2.
                if (fadeGrade >= fadeGrades)
                {
                    fadeGrade = fadeGrades - 1;
                }
                var minFadeOpacity = range.MinFadeOpacity;
                // Fewer than two grades means full opacity; with 2 grades and MinFadeOpacity 0.5,
                // grade 1 gets 0.5 × 1 / 2 + 0.5 = 0.75.
                var opacity = fadeGrades < 2 ? 1 : Math.Max(0, Math.Min(1, (1 - minFadeOpacity) * (fadeGrades - fadeGrade) / fadeGrades + minFadeOpacity));
                string fadeBrush = range.IsFadeBrush && fadeGrades > 1 && fadeGrade == fadeGrades - 1 ? range.FadeBrush : null;
                string actualBrush = fadeBrush ?? (_isLeft ? range.LeftBrush : range.RightBrush);
                // End circles follow the path's opacity and brush, so a faded section's end points
                // fade with it.
                _firstPoint?.SetOpacity(opacity);
                _firstPoint?.SetFill(actualBrush);
                _lastPoint?.SetOpacity(opacity);
                _lastPoint?.SetFill(actualBrush);
            }

            // Utilities
            private void UpdateCirclePoint(ICirclePlateVisual circlePlateVisual, COPPoint point)
            {
                // The side chooses COPLeft or COPRight; a missing point is placed at (0, 0) and
                // hidden.
                if (_isLeft)
                {
                    circlePlateVisual?.SetCirclePosition(point?.COPLeft.X ?? 0, point?.COPLeft.Y ?? 0);
                    circlePlateVisual?.SetVisible(point != null);
                    return;
                }
                circlePlateVisual?.SetCirclePosition(point?.COPRight.X ?? 0, point?.COPRight.Y ?? 0);
                circlePlateVisual?.SetVisible(point != null);
            }
            private IEnumerable<COPPoint> GetCOPPoints()
            {
                var points = _displayPoints;
                var count = points?.Count ?? 0;
                // A list or window of fewer than two points gives no points, so no line is drawn.
                if (count < 2 || _displayCount < 2)
                {
                    return null;
                }
                // A window over the whole list passes the list itself; any other window goes
                // through Slice with its first index and count.
                return _displayFirstIndex == 0 && _displayCount == count ? (IEnumerable<COPPoint>)points :
                    points.Slice(_displayFirstIndex, _displayCount);
            }
            private IEnumerable<Point> GetPoints() => _isLeft ? GetLeftPoints() : GetRightPoints();
            private IEnumerable<Point> GetLeftPoints() => GetCOPPoints()?.Select(p => new Point(p.COPLeft.X, p.COPLeft.Y));
            private IEnumerable<Point> GetRightPoints() => GetCOPPoints()?.Select(p => new Point(p.COPRight.X, p.COPRight.Y));
        }

        // PlateCOPRangeVisual
        private partial class PlateCOPRangeVisual
        {
            /// <summary>
            /// Created once and then reused: later rebuilds only clear its children, so Visuals
            /// keeps the same group.
            /// </summary>
            private IGroupPlateVisual _groupVisual;
            /// <summary>
            /// Pool of sections reused across rebuilds; CreateSecn hands them out in order.
            /// </summary>
            private readonly List<PlateCOPRangeSecnVisual> Secns = new List<PlateCOPRangeSecnVisual>();
            private ISampleList<COPPoint> _displayPoints;
            /// <summary>
            /// Index of the last section handed out in the current pass; -1 means none yet.
            /// </summary>
            private int _secnIndex = -1;
            private PlateCOPViewModel ViewModel { get; }
            public PlateCOPRange Range { get; }

            // IPlateVisual
            public IPlateVisual[] Visuals { get; private set; }

            // Constructor
            public PlateCOPRangeVisual(PlateCOPViewModel viewModel, PlateCOPRange range) 
            {
                ViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
                Range = range ?? throw new ArgumentNullException(nameof(range));
                UpdateVisuals();
                UpdateDisplayPoints();
            }

            // Visuals
            public void UpdateVisuals()
            {
                // Children are cleared first, and section reuse restarts from index 0 before the
                // group is created or kept.
                _groupVisual?.SetGroupChildren();
                ReuseSecns();
                if (_groupVisual != null)
                {
                    return;
                }
                _groupVisual = ViewModel.PlateVisualFactory.CreateGroup()?.SetInvert(false, true)?.SetGroupPosition(0, 0);
                Visuals = new IPlateVisual[] { _groupVisual };
            }
            public void UpdateDisplayPoints()
            {
                // The window and averaging are computed first, then the sections are redrawn from
                // them.
                _displayPoints = CalcDisplayPoints();
                PointsChanged();
            }

            // Visual reuse
            private void ReuseSecns()
            {
                _secnIndex = -1;
            }
            private PlateCOPRangeSecnVisual CreateSecn()
            {
                // With two sections pooled and _secnIndex at 1, this asks for index 2 and adds one
                // new section.
                int i = ++_secnIndex;
                while (i >= Secns.Count)
                {
                    Secns.Add(new PlateCOPRangeSecnVisual(ViewModel, Range));
                }
                return Secns[i];
            }
            private void PurgeUnusedSecns()
            {
                // After a pass that used three sections, so _secnIndex is 2, every pooled section
                // past index 2 is removed.
                int len = _secnIndex + 1;
                if (Secns.Count > len)
                {
                    Secns.RemoveRange(len, Secns.Count - len);
                }
            }

            // False data removers
            private static COPData LeftData(COPPoint point) => point.COPLeft;
            private static COPData RightData(COPPoint point) => point.COPRight;
            /// <summary>
            /// Splits a window into runs of points whose side data is set. Runs shorter than two
            /// points are dropped. Each tuple holds start, length, whether the run starts at a real
            /// first point, and whether it ends at a real last point.
            /// </summary>
            private List<ValueTuple<int, int, bool, bool>> ExtractRanges(int first, int count, Func<COPPoint, COPData> getData, bool isFirstPoint, bool isLastPoint)
            {
                var list = new List<ValueTuple<int, int, bool, bool>>();
                var points = _displayPoints;
                var end = first + count;
                var start = -1;
                for (var i = first; i < end; i++)
                {
                    // The pattern match also treats null side data as a gap.
                    if (getData(points[i]) is COPData data && data.IsSet)
                    {
                        if (start < 0)
                        {
                            start = i;
                        }
                    }
                    else if (start >= 0)
                    {
                        var len = i - start;
                        if (len >= 2)
                        {
                            // A run cut by a gap ends at a real last point; it starts at a real
                            // first point if it begins after a gap, or if the caller said the
                            // window starts at one. For a set, set, unset, set, set, set pattern
                            // over 0 to 5, the first run is (0, 2, isFirstPoint, true).
                            list.Add((start, len, isFirstPoint || start != first, true));
                        }
                        start = -1;
                    }
                }
                // A run reaching the window's end takes the caller's isLastPoint; in the same
                // example that gives (3, 3, true, isLastPoint).
                if (start >= 0)
                {
                    var len = end - start;
                    if (len >= 2)
                    {
                        list.Add((start, len, isFirstPoint || start != first, isLastPoint));
                    }
                }
                return list;
            }

            // Display Points
            private ISampleList<COPPoint> CalcDisplayPoints()
            {
                var sourcePoints = ViewModel.SourcePoints;
                // No source points means no display points, so sections get nothing to draw.
                if (sourcePoints == null || sourcePoints.Count == 0)
                {
                    return null;
                }

                var timeRange = Range.TimeRange;
                int start, end;
                var isTimeRange = timeRange != null;
                if (isTimeRange)
                {
                    // Both ends come from IndexByTime; a range whose start is not before its end,
                    // or that starts past the list, shows nothing.
                    start = sourcePoints.IndexByTime(timeRange.TimeMin);
                    end = sourcePoints.IndexByTime(timeRange.TimeMax);
                    if (start >= end || start >= sourcePoints.Count)
                        return null;
                }
                else
                {
                    start = 0;
                    end = sourcePoints.Count;
                }

                // Power of two exponent for averaging: 0 keeps every point, 2 averages groups of
                // 4.
                var exception = 0;
                if (ViewModel.IsPointLimit)
                {
                    var count = end - start;
                    var limit = ViewModel.PointLimit;
                    if (limit > 0)
                    {
                        // Without a time range, truncation keeps the newest points: 1000 points
                        // with a limit of 300 start at index 700.
                        if (ViewModel.IsPointTruncate && !isTimeRange)
                        {
                            if (count > limit)
                            {
                                start = end - limit;
                            }
                        }
                        else
                        {
                            // Otherwise the count is halved until it fits: 1000 with a limit of
                            // 300 goes to 500 and then 250, so the exponent is 2.
                            while (count > limit)
                            {
                                exception++;
                                count >>= 1;
                            }
                        }
                    }
                }

                // ToAveraged receives the group size 1 << exception, such as 4, along with start
                // and end - 1.
                return sourcePoints.ToAveraged(1 << exception, start, end - 1);
            }
            /// <summary>
            /// Returns the list, the first index, the point count of a fade block and the total
            /// count. A negative blockIndex returns the whole list, and no points or a FadeBlock
            /// below 1 return no list.
            /// </summary>
            private ValueTuple<ISampleList<COPPoint>, int, int, int> GetCOPPoints(int blockIndex, bool isLastGrade)
            {
                var points = _displayPoints;
                var count = points?.Count ?? 0;
                if (count < 2)
                {
                    return (null, -1, 0, count);
                }
                if (blockIndex < 0)
                {
                    return (points, 0, count, count);
                }

                var fadeBlock = Range.FadeBlock;
                if (fadeBlock < 1)
                {
                    return (null, -1, 0, count);
                }

                // One extra point per block makes neighbouring blocks share an end point, so their
                // paths join.
                var blockCount = fadeBlock + 1;

                // Blocks count back from the newest point: with 100 points and FadeBlock 20, block
                // 0 covers 79 to 99 and block 1 covers 59 to 79.
                var first = count - blockCount - blockIndex * fadeBlock;
                if (first < 0)
                {
                    // A block past the start is cut: block 4 starts at -1, so it keeps 20 points
                    // from 0; block 5 would keep none and returns no list.
                    var shortfall = 0 - first;
                    blockCount -= shortfall;
                    if (blockCount < 2)
                    {
                        return (null, -1, 0, count);
                    }
                    first = 0;
                }
                else if (isLastGrade && first != 0)
                {
                    // The last grade stretches back to index 0: block 1 as the last grade becomes
                    // 80 points, 0 to 79.
                    blockCount += first;
                    first = 0;
                }
                return (points, first, blockCount, count);
            }
        }
    }
}
