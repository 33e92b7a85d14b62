// Stand-in for Kistler's COM server DataServerLib.DataServer (the data acquisition server of Kistler
// force plates), holding only the members that ELTENOR.KistlerProvider calls. CreateDaqObject reads
// the device names from the DeviceConfiguration.xml file it is given (the Name of each Device) and
// makes one plate for each. Once started the acquisition counts scans at the given rate from the
// time since the start; every plate reads, for each scan of any range, the value of each channel
// (Fz, Fx, Fy, Ax, Ay, Mx ... Fz1 to Fz4) set in DataServer.Readings (0 when not set), as float
// arrays indexed by scan number. No device is opened and no licence is involved.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;

namespace DataServerLib
{
    public class DataServer : IDataServer
    {
        /// <summary>
        /// The reading of every plate, by channel name.
        /// </summary>
        public static Dictionary<string, float> Readings { get; } = new Dictionary<string, float>();

        public object CreateDaqObject(string config_filename, BoardType board_type, int board_nbr)
        {
            var document = new XmlDocument();
            document.Load(config_filename);
            var names = document.SelectNodes("/Devices/Device/Name").Cast<XmlNode>().Select(n => n.InnerText);
            return new DaqControl(names);
        }
    }

    internal class DaqControl : IDaqControl
    {
        private readonly DeviceCollection _devices;
        private readonly Stopwatch _clock = new Stopwatch();
        private int _rate;

        public DaqControl(IEnumerable<string> deviceNames)
        {
            _devices = new DeviceCollection(deviceNames);
        }

        public void MeasureOn() { }

        public void MeasureOff() { }

        public void Start(int rate_per_chan, int samples_per_chan, TriggerType trigger, RangeType range)
        {
            _rate = rate_per_chan;
            _clock.Restart();
        }

        public void Stop() => _clock.Stop();

        /// <summary>
        /// Gets the last scan made since the start, -1 when none.
        /// </summary>
        public int LastAvailableScan => (int)(_clock.ElapsedTicks * _rate / Stopwatch.Frequency) - 1;

        public object GetDeviceCollection() => _devices;

        public void ReadOffsets(RangeType range) { }
    }

    internal class DeviceCollection : IDeviceCollection
    {
        private readonly Dictionary<string, Plate> _plates;

        public DeviceCollection(IEnumerable<string> names)
        {
            _plates = names.Distinct().ToDictionary(n => n, n => new Plate());
        }

        public int Count => _plates.Count;

        public object get_DeviceByName(string str_name) => _plates.TryGetValue(str_name, out var plate) ? plate : null;

        public IEnumerator GetEnumerator() => _plates.Values.GetEnumerator();
    }

    internal class Plate : IKistlerPlate
    {
        private static Array Read(string channel, int scanStart, int scanEnd)
        {
            DataServer.Readings.TryGetValue(channel, out float value);
            var array = Array.CreateInstance(typeof(float), new[] { scanEnd - scanStart + 1 }, new[] { scanStart });
            for (int scan = scanStart; scan <= scanEnd; scan++)
                array.SetValue(value, scan);
            return array;
        }

        public Array arrFx(int scan_start, int scan_end) => Read("Fx", scan_start, scan_end);
        public Array arrFy(int scan_start, int scan_end) => Read("Fy", scan_start, scan_end);
        public Array arrFz(int scan_start, int scan_end) => Read("Fz", scan_start, scan_end);
        public Array arrMx(int scan_start, int scan_end) => Read("Mx", scan_start, scan_end);
        public Array arrMy(int scan_start, int scan_end) => Read("My", scan_start, scan_end);
        public Array arrMz(int scan_start, int scan_end) => Read("Mz", scan_start, scan_end);
        public Array arrTz(int scan_start, int scan_end) => Read("Tz", scan_start, scan_end);
        public Array arrAx(int scan_start, int scan_end) => Read("Ax", scan_start, scan_end);
        public Array arrAy(int scan_start, int scan_end) => Read("Ay", scan_start, scan_end);
        public Array arrFt(int scan_start, int scan_end) => Read("Ft", scan_start, scan_end);
        public Array arrCOFx(int scan_start, int scan_end) => Read("COFx", scan_start, scan_end);
        public Array arrCOFy(int scan_start, int scan_end) => Read("COFy", scan_start, scan_end);
        public Array arrCOFxy(int scan_start, int scan_end) => Read("COFxy", scan_start, scan_end);
        public Array arrFx12(int scan_start, int scan_end) => Read("Fx12", scan_start, scan_end);
        public Array arrFx34(int scan_start, int scan_end) => Read("Fx34", scan_start, scan_end);
        public Array arrFy14(int scan_start, int scan_end) => Read("Fy14", scan_start, scan_end);
        public Array arrFy23(int scan_start, int scan_end) => Read("Fy23", scan_start, scan_end);
        public Array arrFz1(int scan_start, int scan_end) => Read("Fz1", scan_start, scan_end);
        public Array arrFz2(int scan_start, int scan_end) => Read("Fz2", scan_start, scan_end);
        public Array arrFz3(int scan_start, int scan_end) => Read("Fz3", scan_start, scan_end);
        public Array arrFz4(int scan_start, int scan_end) => Read("Fz4", scan_start, scan_end);
    }
}
