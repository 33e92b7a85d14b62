/*
 * Carries a batch of DeviceSample objects as event data; the list reference is stored as given.
 */
namespace Prirarel.ForceDevice.Core
{
	using System;
	using System.Collections.Generic;

	public class DeviceSamplesReceivedEventArgs : EventArgs
	{
		public IList<DeviceSample> Samples { get; set; }

		public DeviceSamplesReceivedEventArgs(IList<DeviceSample> samples)
		{
			Samples = samples;
		}
	}
}
