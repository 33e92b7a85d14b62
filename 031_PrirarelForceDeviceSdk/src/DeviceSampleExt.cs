/*
 * Extends a DeviceSample with an array of sample markers. The constructor takes over each field of
 * an existing sample, and ToString appends a marker summary to the base text.
 */
using System;
using System.Linq;
using Prirarel.ForceDevice.Core;

namespace Prirarel.ForceDevice.Sdk
{
    public class DeviceSampleExt : DeviceSample
    {
        /// <summary>
        /// Not set by the constructor, so it stays null until assigned; ToString treats null and
        /// empty alike.
        /// </summary>
        public SampleMarker[] SampleMarkers { get; set; }

        public DeviceSampleExt(DeviceSample deviceSample)
        {
            if (deviceSample == null)
            {
                throw new ArgumentNullException(nameof(deviceSample));
            }

            Counter = deviceSample.Counter;
            Time = deviceSample.Time;
            Force = deviceSample.Force;
            IMUQuaternions9DoF = deviceSample.IMUQuaternions9DoF;
            IMUQuaternions6DoF = deviceSample.IMUQuaternions6DoF;
            IMUAcceleration = deviceSample.IMUAcceleration;
            IMULinearAcceleration = deviceSample.IMULinearAcceleration;

            IsDeltaSample = deviceSample.IsDeltaSample;
            RawData = deviceSample.RawData;
        }

        public override string ToString()
        {
            // Two markers give ", 2 markers: " followed by both marker texts joined with commas,
            // while a single marker uses the singular "marker".
            return base.ToString() +
                ((SampleMarkers == null || SampleMarkers.Length == 0) ? "" :
                    ", " + SampleMarkers.Length + " marker" + (SampleMarkers.Length == 1 ? "" : "s") + ": " + string.Join(", ", SampleMarkers.Select(m => m.ToString())));
        }
    }
}
