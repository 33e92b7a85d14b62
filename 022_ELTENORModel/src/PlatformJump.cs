namespace ELTENOR.Model
{
    /// <summary>
    /// A jump and the platform (panel) index it was recorded on.
    /// </summary>
    public class PlatformJump
    {
        public int PlatformIdx { get; }
        public Jump Jump { get; }

        public PlatformJump(int platformIdx, Jump jump)
        {
            PlatformIdx = platformIdx;
            Jump = jump;
        }

        public override string ToString() => $"P{PlatformIdx + 1}: {Jump}";
    }

    /// <summary>
    /// One trial of a jump and the platform (panel) index it was recorded on.
    /// </summary>
    public class PlatformJumpTrial : PlatformJump
    {
        public Trial Trial { get; }

        public PlatformJumpTrial(int platformIdx, Jump jump, Trial trial) : base(platformIdx, jump)
        {
            Trial = trial;
        }

        public override string ToString() => $"{base.ToString()} {Trial}";
    }

    /// <summary>
    /// A recording and the platform (panel) index it was made on.
    /// </summary>
    public class PlatformRecording
    {
        public int PlatformIdx { get; }
        public Recording Recording { get; }

        public PlatformRecording(int platformIdx, Recording recording)
        {
            PlatformIdx = platformIdx;
            Recording = recording;
        }

        public override string ToString() => $"P{PlatformIdx + 1}: {Recording}";
    }

    /// <summary>
    /// A jump detected in a recording, with the platform (panel) index both belong to.
    /// </summary>
    public class PlatformRecordingJump : PlatformRecording
    {
        public Jump Jump { get; }

        public PlatformRecordingJump(int platformIdx, Recording recording, Jump jump) : base(platformIdx, recording)
        {
            Jump = jump;
        }

        public override string ToString() => $"{base.ToString()} {Jump}";
    }
}
