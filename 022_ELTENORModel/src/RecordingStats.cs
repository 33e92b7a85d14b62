/*
 * Summarises a recording from its sample count and up to three points (first, second, last). It
 * derives period, frequency, start, end and duration the way RecordingData does, without keeping
 * every sample.
 */
namespace ELTENOR.Model {
	using System;
	using System.Collections.Generic;
	using ELTENOR.Library;
	using ELTENOR.Sample;

	/// <summary>
	/// Sample count with the first, second and last points
	/// </summary>
	public class RecordingStats {

		public RecordingType RecordingType { get; }

		public RecordingOutput RecordingOutput { get; }

		/// <summary>
		/// Validity depends on the stored count, not on how many points were supplied.
		/// </summary>
		public bool IsValid => this.Count > 1;

		public int Count { get; }

		private List<SamplePoint> Points { get; }

		/// <summary>
		/// Null points are skipped, so if one is missing the later ones move up. The period then
		/// comes from whichever two points were supplied first.
		/// </summary>
		public double SamplingPeriod => (this.Points.Count > 1 ? this.Points[1].Time - this.Points[0].Time : 0.0);

		public int SamplingFrequency => (int)Math.Round((this.SamplingPeriod > 0.0 ? 1.0 / this.SamplingPeriod : 0.0), 0);

		public double StartTime => (this.Points.Count > 0 ? this.Points[0].Time : -1.0);

		/// <summary>
		/// This uses the last point added, which is the second point when last is null.
		/// </summary>
		public double EndTime => (this.Points.Count > 0 ? this.Points[this.Points.Count - 1].Time : -1.0);

		public double Duration => this.EndTime - this.StartTime;

		public RecordingStats(RecordingType type, RecordingOutput output, int count, SamplePoint first, SamplePoint second, SamplePoint last) {
			this.RecordingType = type;
			this.RecordingOutput = output;
			this.Count = count;
			this.Points = new List<SamplePoint>();
			if (first != null) this.Points.Add(first);
			if (second != null) this.Points.Add(second);
			if (last != null) this.Points.Add(last);
		}

		public override string ToString() {
			if (!this.IsValid) {
				return "Invalid";
			}
			return string.Format(
				"{0} samples",
				this.Count
			);
		}
	}
}
