/*
 * Feeds data from a live point source into the inherited COPPointSource logic, keeping only the
 * data for one platform index. SetPointSource detaches any previous source before attaching the
 * new one, so events from an old source stop arriving. Passing null only detaches and leaves
 * PlatformIdx at 0.
 */
using ELTENOR.Model;
using System;

namespace ELTENOR.Evaluation
{
	public class COPLivePointSource : COPPointSource
	{
		private IPointSource _pointSource;

		public COPLivePointSource()
		{ }
		
		public COPLivePointSource(IPointSource pointSource, int platformIdx)
		{
			if(pointSource == null)
            {
				throw new ArgumentNullException(nameof(pointSource));
			}

			SetPointSource(pointSource, platformIdx);
		}

		public void SetPointSource(IPointSource pointSource, int platformIdx)
		{
			if (_pointSource != null)
			{
				_pointSource.StartedRecording -= OnStartedRecording;
				_pointSource.PointsReceived -= OnPointsReceived;

				_pointSource = null;
				PlatformIdx = 0;
			}

			if (pointSource != null)
			{
				_pointSource = pointSource;
				PlatformIdx = platformIdx;

				_pointSource.StartedRecording += OnStartedRecording;
				_pointSource.PointsReceived += OnPointsReceived;
			}
		}

		private void OnStartedRecording(object sender, EventArgs args)
		{
			// The sampling frequency is read from the source before Reset at the start of every
			// recording.
			SamplingFrequency = _pointSource.SamplingFrequency;
			Reset();
		}

		private void OnPointsReceived(object sender, PointsReceivedEventArgs args)
		{
			if (args.PlatformIdx == PlatformIdx)
			{
				AddDataPoints(args.DataPoints);
			}
		}
	}
}
