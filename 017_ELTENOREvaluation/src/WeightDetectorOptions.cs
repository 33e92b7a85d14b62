using System;
using ELTENOR.Library;


namespace ELTENOR.Evaluation
{
    /// <summary>
    /// Options for a weight detector.
    /// </summary>
    public class WeightDetectorOptions : BindableBase
    {
        /// <summary>
        /// Defaults apply until a caller sets the properties or copies from another options object.
        /// </summary>
        private double _LoadedWeight = 10.0;            // the load mass
        private double _TargetStdDev = 1.2;             // target std dev of the static force signal (when loaded)
        private double _TargetRange = 0.1;
        private double _SteadyRange = 3.0;              // width of the smoothing window
        private double _BlockRange = 0.1;               // minimum change in force to force a reevaluation
        private bool _IsSnappedToDelta = true;          // whether to snap weight evaluation to nearest delta
        private bool _IsActiveIndexUsed = true;         // whether to use the active force index to infer weighing status

        /// <summary>
        /// Weight Detector default constructor.
        /// </summary>
        public WeightDetectorOptions()
        {
        }

        /// <summary>
        /// Weight Detector copy constructor.
        /// </summary>
        /// <param name="source"></param>
        public WeightDetectorOptions(WeightDetectorOptions source)
        {
            // The copy goes through the public setters, so each copied value raises its own change
            // notification.
            CopyFrom(source);
        }

        public double LoadedWeight
        {
            get { return _LoadedWeight; }
            set { SetProperty(ref _LoadedWeight, value); }
        }

        public double TargetStdDev
        {
            get { return _TargetStdDev; }
            set { SetProperty(ref _TargetStdDev, value); }
        }

        public double TargetRange
        {
            get { return _TargetRange; }
            set { SetProperty(ref _TargetRange, value); }
        }

        public double SteadyRange
        {
            get { return _SteadyRange; }
            set { SetProperty(ref _SteadyRange, value); }
        }

        public double BlockRange
        {
            get { return _BlockRange; }
            set { SetProperty(ref _BlockRange, value); }
        }

        public bool IsSnappedToDelta
        {
            get { return _IsSnappedToDelta; }
            set { SetProperty(ref _IsSnappedToDelta, value); }
        }

        public bool IsActiveIndexUsed
        {
            get { return _IsActiveIndexUsed; }
            set { SetProperty(ref _IsActiveIndexUsed, value); }
        }

        /// <summary>
        /// Copies the values from another options object.
        /// </summary>
        /// <param name="source">Object to copy from.</param>
        public void CopyFrom(WeightDetectorOptions source)
        {
            // Copying onto itself is skipped; otherwise every setter would run with the value it
            // already holds.
            if (this == source)
                return;

            // Every option field must be listed here and in IsSame, or copies and comparisons
            // silently ignore it.
            LoadedWeight = source.LoadedWeight;
            TargetStdDev = source.TargetStdDev;
            TargetRange = source.TargetRange;
            SteadyRange = source.SteadyRange;
            BlockRange = source.BlockRange;
            IsSnappedToDelta = source.IsSnappedToDelta;
            IsActiveIndexUsed = source.IsActiveIndexUsed;
        }

        /// <summary>
        /// Compares this object for equality with another.
        /// </summary>
        /// <param name="other">The comparison object.</param>
        /// <returns></returns>
        public bool IsSame(WeightDetectorOptions other)
        {
            // The same instance is always equal; a null other fails on the member reads below.
            if (ReferenceEquals(this, other))
                return true;

            // Exact floating-point equality: a value that passed through arithmetic may differ in
            // its last bits and compare unequal.
            return LoadedWeight == other.LoadedWeight &&
                TargetStdDev == other.TargetStdDev &&
                TargetRange == other.TargetRange &&
                SteadyRange == other.SteadyRange &&
                BlockRange == other.BlockRange &&
                IsSnappedToDelta == other.IsSnappedToDelta &&
                IsActiveIndexUsed == other.IsActiveIndexUsed;
        }
    }
}
