/*
 * Describes a point feed with a platform count and a sampling frequency, plus property-change
 * notification. Its events cover recording start, stop and pause, sampling actions and errors, and
 * arriving points.
 */
using System;
using System.ComponentModel;
using ELTENOR.Sample;

namespace ELTENOR.Model
{
	public interface IPointSource : INotifyPropertyChanged
	{
		// profile for the source
		int PlatformCount { get; }
		/// <summary>
		/// Unlike ILiveSampleSource, this frequency has a setter, so consumers can change it.
		/// </summary>
		int SamplingFrequency { get; set; }

		event EventHandler StartedRecording;
		event EventHandler StoppedRecording;
		event EventHandler<PausedRecordingEventArgs> PausedRecording;
		event EventHandler<SamplingActionEventArgs> SamplingAction;
		event EventHandler<SamplingErrorEventArgs> SamplingError;
		event EventHandler<PointsReceivedEventArgs> PointsReceived;
	}
}
