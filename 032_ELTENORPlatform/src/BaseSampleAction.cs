using ELTENOR.Sample;

namespace ELTENOR.Platform
{
    /// <summary>
    /// Base of the actions raised on a sample stream; an action is neither a start, stop, first
    /// nor last unless a derived class says so.
    /// </summary>
    public abstract class BaseSampleAction : ISampleAction
    {
        protected BaseSampleAction(double time)
        {
            Time = time;
        }

        public double Time { get; }

        public abstract string Name { get; }

        public virtual bool IsStart => false;

        public virtual bool IsStop => false;

        public virtual bool IsFirst => false;

        public virtual bool IsLast => false;

        public override string ToString()
        {
            return $"{Name} @ {Time:F3}";
        }
    }

    /// <summary>
    /// Sampling started; the time is that of the first sample.
    /// </summary>
    public class SampleActionStarted : BaseSampleAction
    {
        public SampleActionStarted(double time) : base(time) { }

        public override string Name => "Started";
        public override bool IsStart => true;
        public override bool IsFirst => true;
    }

    /// <summary>
    /// Sampling stopped; the time is that of the last sample.
    /// </summary>
    public class SampleActionStopped : BaseSampleAction
    {
        public SampleActionStopped(double time) : base(time) { }

        public override string Name => "Stopped";
        public override bool IsStop => true;
        public override bool IsLast => true;
    }

    /// <summary>
    /// Sampling paused; the time is that of the last sample before the pause.
    /// </summary>
    public class SampleActionPaused : BaseSampleAction
    {
        public SampleActionPaused(double time) : base(time) { }

        public override string Name => "Paused";
        public override bool IsStop => true;
    }

    /// <summary>
    /// Sampling resumed; the time is that of the first sample after the pause.
    /// </summary>
    public class SampleActionUnpaused : BaseSampleAction
    {
        public SampleActionUnpaused(double time) : base(time) { }

        public override string Name => "Unpaused";
        public override bool IsStart => true;
    }
}
