/*
 * Describes a live sample feed: its platform count, read-only sampling frequency and
 * property-change notification, with events for recording start and stop, sampling actions and
 * arriving samples.
 */
using System;
using System.ComponentModel;
using ELTENOR.Sample;

namespace ELTENOR.Model
{
	public interface ILiveSampleSource : INotifyPropertyChanged
	{
		int PlatformCount { get; }
		int SamplingFrequency { get; }

		event EventHandler StartedRecording;
		event EventHandler StoppedRecording;
		event EventHandler<SamplingActionEventArgs> SamplingAction;
		event EventHandler<LiveSamplesReceivedEventArgs> LiveSamplesReceived;
	}
}
