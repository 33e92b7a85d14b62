/*
 * Holds optional recording details: body mass, sampling frequency, recording and analysis dates,
 * data source, info text, current zero point and athlete id. Each may be left unset.
 */
namespace ELTENOR.Model {
	using System;
	using ELTENOR.Library;
	using ELTENOR.Sample;

	public class RecordingMetadata {

		public double? BodyMass { get; set; }

		public int? SamplingFrequency { get; set; }

		public DateTime? DateOfRecording { get; set; }

		public DateTime? DateOfAnalysis { get; set; }

		public string DataSource { get; set; }

		public string RecordingInfo { get; set; }

		public SamplePoint CurrentZero { get; set; }

		public Guid? AthleteId { get; set; }

	}
}
