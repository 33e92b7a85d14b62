/*
 * Holds bindable display settings for one time range: the range itself, resource key names for the
 * left and right brushes, and fade options with their own brush. Every property raises a change
 * notification through SetProperty, so bindings follow updates, and the class itself computes
 * nothing from these values.
 */
using ELTENOR.Library;

namespace ELTENOR.WPFClientLibrary
{
    public class PlateCOPRange : BindableBase
    {
        // Properties
        public Timebase TimeRange
        {
            get => _timeRange;
            set => SetProperty(ref _timeRange, value);
        }
        public string LeftBrush
        {
            get => _leftBrush;
            set => SetProperty(ref _leftBrush, value);
        }
        public string RightBrush
        {
            get => _rightBrush;
            set => SetProperty(ref _rightBrush, value);
        }
        public bool IsFade
        {
            get => _isFade;
            set => SetProperty(ref _isFade, value);
        }
        public int FadeBlock
        {
            get => _fadeBlock;
            set => SetProperty(ref _fadeBlock, value);
        }
        public int FadeGrades
        {
            get => _fadeGrades;
            set => SetProperty(ref _fadeGrades, value);
        }
        public double MinFadeOpacity
        {
            get => _minFadeOpacity;
            set => SetProperty(ref _minFadeOpacity, value);
        }
        public string FadeBrush
        {
            get => _fadeBrush;
            set => SetProperty(ref _fadeBrush, value);
        }
        public bool IsFadeBrush
        {
            get => _isFadeBrush;
            set => SetProperty(ref _isFadeBrush, value);
        }

        private Timebase _timeRange;
        /// <summary>
        /// The brush properties hold resource key strings, not brushes, and these defaults apply
        /// until a caller sets other keys.
        /// </summary>
        private string _leftBrush = "GraphZLeftBrush";
        private string _rightBrush = "GraphZRightBrush";
        /// <summary>
        /// Fade starts off: block, grades and minimum opacity are zero and IsFadeBrush is false
        /// until they are set.
        /// </summary>
        private bool _isFade;
        private int _fadeBlock;
        private int _fadeGrades;
        private double _minFadeOpacity;
        private string _fadeBrush = "GraphAxisBrush";
        private bool _isFadeBrush;

        public PlateCOPRange()
        {
        }
    }
}
