/*
 * Holds a recording's sample points and derives timing figures from them. A static helper pads a
 * point list across a time gap by copying the points on either side of it.
 */
namespace ELTENOR.Model {
	using System;
	using System.Collections.Generic;
	using ELTENOR.Library;
	using ELTENOR.Sample;

	public class RecordingData {

		public RecordingType RecordingType { get; }

		public RecordingOutput RecordingOutput { get; }

		public ISampleList<SamplePoint> Points { get; }

		/// <summary>
		/// At least two points are needed, because the sampling period comes from the first two.
		/// </summary>
		public bool IsValid => (this.Points.Count > 1);

		public int Count => this.Points.Count;

		/// <summary>
		/// The period comes only from the spacing of the first two points, so uneven spacing later
		/// on is not seen.
		/// </summary>
		public double SamplingPeriod => (this.Points.Count > 1 ? this.Points[1].Time - this.Points[0].Time : 0.0);

		/// <summary>
		/// Example: a period of 0.001 gives 1000. With no period the result is 0.
		/// </summary>
		public int SamplingFrequency => (int)Math.Round((this.SamplingPeriod > 0.0 ? 1.0 / this.SamplingPeriod : 0.0), 0);

		/// <summary>
		/// -1 marks an empty list. Start and end are then equal, so Duration is 0.
		/// </summary>
		public double StartTime => (this.Points.Count > 0 ? this.Points[0].Time : -1.0);

		public double EndTime => (this.Points.Count > 0 ? this.Points[this.Points.Count - 1].Time : -1.0);

		public double Duration => this.EndTime - this.StartTime;

		public RecordingData(RecordingType type, RecordingOutput output, ISampleList<SamplePoint> points = null) {
			this.RecordingType = type;
			this.RecordingOutput = output;
			// A null points argument yields an empty list, so Points is never null.
			this.Points = points ?? new SampleList<SamplePoint>();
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

		/// <summary>
		/// The gap is the number of sample slots between the last point and newPoint, less one.
		/// Nothing is added when the list is empty or the gap is 2 or less. Otherwise gap / 3
		/// copies of the last point go after it and as many copies of newPoint go before newPoint,
		/// leaving the middle third empty. newPoint itself is not added. Example: period 1, last
		/// time 0 and new time 10 give gap 9 and count 3. Copies land at 1, 2, 3 and 7, 8, 9, and
		/// the method returns 6.
		/// </summary>
		public static int InfillSamplePoints(IList<SamplePoint> points, SamplePoint newPoint, double samplePeriod) {
			if (points.Count <= 0) {
				return 0;
			}
			var prev = points.LastItem();
			var gap = (int)((newPoint.Time - prev.Time) / samplePeriod) - 1;
			if (gap <= 2) {
				return 0;
			}
			var count = gap / 3;
			var time = prev.Time;
			for (int i = 0; i < count; i++) {
				time += samplePeriod;
				var p = prev.DeepCopy();
				// Rounding to six decimals keeps the error from repeated addition out of the
				// stored times.
				p.Time = Math.Round(time, 6);
				points.Add(p);
			}
			time = newPoint.Time - count * samplePeriod;
			for (int j = 0; j < count; j++) {
				var np = newPoint.DeepCopy();
				np.Time = Math.Round(time, 6);
				points.Add(np);
				time += samplePeriod;
			}
			return count * 2;
		}

	}
}
