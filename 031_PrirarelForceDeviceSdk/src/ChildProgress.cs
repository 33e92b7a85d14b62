/*
 * Maps one stage's progress into that stage's share of the parent's 0–100 progress and forwards it
 * to the parent.
 */
using System;

namespace Prirarel.ForceDevice.Sdk
{
    public class ChildProgress : IProgress<int>
    {
        IProgress<int> outerProgress;
        int progressBase;
        double stageProgressScale;

        public ChildProgress(int stageNumber, int stageSpan, int totalStages, IProgress<int> parentProgress)
        {
            this.outerProgress = parentProgress;
            this.progressBase = (int)(100.0 * stageNumber / totalStages);
            this.stageProgressScale = (double)stageSpan / totalStages;
        }

        public void Report(int value)
        {
            // Example: stage 1 of 4 with span 1 gives base 25 and scale 0.25, so an inner report
            // of 60 reaches the parent as 25 + 15 = 40.
            int outerValue = this.progressBase + (int)(value * this.stageProgressScale);
            this.outerProgress?.Report(outerValue);
        }
    }
}
