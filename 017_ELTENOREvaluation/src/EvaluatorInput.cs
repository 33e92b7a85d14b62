using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Evaluation
{
	/// <summary>
	/// Class to support passing input to concrete <see cref="Evaluator"/>s.
	/// </summary>
	public class EvaluatorInput
	{
		private const double COP_FILTER_CUTOFF_FREQUENCY = 10d;

		/// <summary>
		/// The <see cref="ISampleList{DataPoint}" /> underlying the <see cref="Recording" />.
		/// </summary>
		public ISampleList<DataPoint> Points { get; }

		/// <summary>
		/// Gets the <see cref="Recording" />.
		/// </summary>
		/// <value>The <see cref="Recording" />.</value>
		public Recording Recording { get; }

		/// <summary>
		/// Gets the jump.
		/// </summary>
		/// <value>The <see cref="Jump" />.</value>
		public Jump Jump { get; }

		/// <summary>
		/// Gets the trial.
		/// </summary>
		/// <value>The <see cref="Trial" />.</value>
		public Trial Trial { get; }

		/// <summary>
		/// Gets whether the <see cref="EvaluatorInput"/> has <see cref="TrialPoints"/>.
		/// </summary>
		/// <value><c>true</c> if this instance has trial points; otherwise, <c>false</c>.</value>
		public bool HasTrialPoints { get { return TrialPoints != null; } }
		/// <summary>
		/// Gets trial points.
		/// </summary>
		/// <value>The <see cref="TrialPoints"/> from the <see cref="Trial"/>'s start to end time.</value>
		public ISampleList<DataPoint> TrialPoints { get; }

		/// <summary>
		/// Gets whether the <see cref="EvaluatorInput"/> has <see cref="TrialCOPPoints"/>.
		/// </summary>
		/// <value><c>true</c> if this instance has trial center of pressure points; otherwise, <c>false</c>.</value>
		public bool HasTrialCOPPoints { get { return TrialCOPPoints != null; } }
		/// <summary>
		/// Gets center of pressure points.
		/// </summary>
		/// <value>The <see cref="TrialCOPPoints"/>.</value>
		public ISampleList<COPPoint> TrialCOPPoints { get; }

		private EvaluatorInput
		(
			ISampleList<DataPoint> points,
			Recording recording,
			Jump jump, Trial trial,
			ISampleList<DataPoint> trialPoints,
			ISampleList<COPPoint> trialCOPPoints
		)
		{
			Points = points;
			Recording = recording;
			Jump = jump;
			Trial = trial;
			TrialPoints = trialPoints;
			TrialCOPPoints = trialCOPPoints;
		}

		public static EvaluatorInput Create
		(
			ISampleList<DataPoint> points,
			Recording recording,
			Jump jump,
			Trial trial
		)
		{
			// Any missing argument yields null instead of an instance, so callers must check the
			// result.
			if(points == null || recording == null || jump == null || trial == null)
			{
				return null;
			}

			ISampleList<DataPoint> trialPoints = _TrialPoints(points, trial, recording.SamplingFrequency);
			// Centre-of-pressure points are only built when the first trial sample carries
			// centre-of-pressure values, so that sample stands in for the whole slice. The second
			// argument is the sampling frequency divided by 100 in integer division, e.g. 1000 Hz
			// gives 10 and anything below 100 Hz gives 0.
			ISampleList<COPPoint> cOPPoints =
				trialPoints != null && trialPoints.Count > 0 && trialPoints[0].HasCOPValues ?
					trialPoints.ToCOPFilteredAveragedPointList(COP_FILTER_CUTOFF_FREQUENCY, recording.SamplingFrequency / 100) :
					null;

			return new EvaluatorInput(points, recording, jump, trial, trialPoints, cOPPoints);
		}

		/// <summary>
		/// Returns null for empty input, a non-positive sampling frequency or a window that cannot
		/// be located.
		/// </summary>
		private static ISampleList<DataPoint> _TrialPoints(ISampleList<DataPoint> points, Trial trial, int samplingFrequency)
		{
			if(points == null || trial == null || points.Count == 0 || samplingFrequency <= 0)
			{
				return null;
			}

			int maxIndex = points.Count - 1;
			int si = points.IndexByTime(trial.StartTime);
			int ei = points.IndexByTime(trial.EndTime);

			if(ei > maxIndex)
			{
				ei = maxIndex;
			}

			// An end index past the last sample is clamped first, so only a start before the data
			// or an end before the start yields null.
			if(si < 0 || ei < si)
			{
				return null;
			}

			// When the trial window covers every sample, the original list itself is returned
			// rather than a slice.
			if(si == 0 && ei == maxIndex)
			{
				return points;
			}

			// drop trailing points lying more than 1.5 sample periods past the trial's end:
			double cutoffTime = 1.5 / samplingFrequency;
			// Trailing samples more than 1.5 sample periods past the trial's end are dropped, but
			// at least the start sample is kept. At 1000 Hz the tolerance is 0.0015 s.
			while(ei > si && points[ei].Time - trial.EndTime > cutoffTime)
			{
				ei--;
			}

			return points.Slice(si, ei + 1 - si);
		}
	}
}
