// Stand-in for a force device: one LorreTra Max plate with four force channels on USB, reached
// through the SDK's device IO interface (IDeviceIO) instead of a serial port, since no device
// can be had here. It reads the packets the SDK writes and answers them as the device's
// firmware does: identity (version, serial number, unique id, platform table), power status,
// start measuring (it then streams a sample per period of the sampling frequency, taken from
// Signal), stop (Stopped), tare (ZeroCal: later samples are relative to the load at that
// moment), sampling frequency and the power LED. Other commands get a Nack. It knows no licence.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Prirarel.ForceDevice.Sdk;
using Prirarel.ForceDevice.Sdk.Exceptions;

namespace ForceDeviceStandIn
{
    public class StandInForceDevice : IDeviceIO
    {
        public const string VersionString = "FDV2-240315-FW3R0-HW1R0";
        public const int ChannelCount = 4;
        /// <summary>
        /// Newtons per raw unit of the force values it streams.
        /// </summary>
        public const double ForceScale = 0.25;
        private static readonly int[] SamplingFrequencies = { 125, 250, 500, 1000 };
        private const short BatteryVoltage = 400;
        private const byte BatteryPercent = 80;
        private const ushort NackUnknownCommand = 0x0001;

        private readonly object sync = new object();
        private readonly List<byte> toHost = new List<byte>();
        private readonly List<byte> fromHost = new List<byte>();
        private readonly short[] tare = new short[ChannelCount];
        private int samplingFrequency = 1000;
        private Timer streamTimer;
        private Stopwatch streamClock;
        private long samplesSent;
        private MeasureMode streamMode;
        private DeviceCommand streamCommand;

        public IDeviceProperties DeviceProperties { get; } = new DeviceProperties
        {
            ConnectionType = ConnectionType.USB,
            ConnectionPort = "STANDIN",
            DeviceName = "Stand-in force plate",
            DevicePath = @"USB\VID_2524&PID_0003\STANDIN"
        };

        public int ReadTimeout { get; set; } = 2000;

        public event EventHandler Disconnected;

        public bool IsOpen { get; private set; }

        /// <summary>
        /// Force in newtons on every channel for the n-th sample of a measurement.
        /// </summary>
        public Func<long, double> Signal { get; set; } = n => 500 + 100 * Math.Sin(2 * Math.PI * n / 100);

        /// <summary>
        /// Answers nothing, as a device that has stopped responding.
        /// </summary>
        public bool Silent { get; set; }

        /// <summary>
        /// Answers with a wrong checksum, as on a noisy line.
        /// </summary>
        public bool CorruptReplies { get; set; }

        public bool IsMeasuring => streamTimer != null;

        public int BytesAvailable { get { lock (sync) return toHost.Count; } }

        public byte PeekNextByte { get { lock (sync) return toHost.Count > 0 ? toHost[0] : (byte)0; } }

        public Task OpenAsync()
        {
            IsOpen = true;
            return Task.CompletedTask;
        }

        public Task CloseAsync()
        {
            IsOpen = false;
            lock (sync)
                toHost.Clear();
            return Task.CompletedTask;
        }

        public void SetDtrEnable(bool enable) { }

        public Task FlushAsync(bool read = true, bool write = true)
        {
            if (read)
                lock (sync)
                    toHost.Clear();
            return Task.CompletedTask;
        }

        public Task WriteAsync(byte[] data, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (!IsOpen)
                throw new InvalidOperationException("Stand-in device is not open");
            lock (sync)
            {
                fromHost.AddRange(data);
                // A packet is complete once its declared length has arrived; bytes before an STX
                // are line noise and skipped.
                while (fromHost.Count > 0)
                {
                    if (fromHost[0] != DevicePacket.STX)
                    {
                        fromHost.RemoveAt(0);
                        continue;
                    }
                    if (fromHost.Count < DevicePacket.MIN_PACKET_LENGTH || fromHost.Count < DevicePacket.MIN_PACKET_LENGTH + fromHost[3])
                        break;
                    var packet = fromHost.Take(DevicePacket.MIN_PACKET_LENGTH + fromHost[3]).ToArray();
                    fromHost.RemoveRange(0, packet.Length);
                    DeviceResponse command;
                    try
                    {
                        command = DeviceResponse.FromReponsePacket(packet);
                    }
                    catch (DevicePacketException)
                    {
                        Reply(DeviceCommand.Nack, packet[1] >> 2, LitteEndian.GetBytes(NackUnknownCommand));
                        continue;
                    }
                    if (!Silent)
                        Handle(command);
                }
            }
            return Task.CompletedTask;
        }

        public async Task<int> ReadBytesAsync(byte[] buffer, int offset, int count, int timeoutOverride = -1, CancellationToken cancellationToken = default(CancellationToken))
        {
            var timeout = timeoutOverride > 0 ? timeoutOverride : ReadTimeout;
            var stopwatch = Stopwatch.StartNew();
            while (stopwatch.ElapsedMilliseconds < timeout)
            {
                cancellationToken.ThrowIfCancellationRequested();
                lock (sync)
                {
                    if (toHost.Count >= count)
                    {
                        toHost.CopyTo(0, buffer, offset, count);
                        toHost.RemoveRange(0, count);
                        return count;
                    }
                }
                await Task.Delay(2).ConfigureAwait(false);
            }
            throw new ReadTimeoutException("Timeout during read from stand-in device");
        }

        public void Dispose()
        {
            StopStreaming();
            IsOpen = false;
        }

        private void Handle(DeviceResponse command)
        {
            switch (command.DataType)
            {
                case DeviceCommand.Stop:
                    StopStreaming();
                    Reply(DeviceCommand.Stopped, command.PlateIndex);
                    break;
                case DeviceCommand.ReqVersion:
                    Reply(DeviceCommand.AnsVersion, command.PlateIndex, Encoding.ASCII.GetBytes(VersionString));
                    break;
                case DeviceCommand.GetSerialNo:
                    Reply(DeviceCommand.AnsSerialNo, command.PlateIndex, SerialNumber.GetBytes("1234", true));
                    break;
                case DeviceCommand.GetUniqueID:
                    Reply(DeviceCommand.AnsUniqueID, command.PlateIndex, BitConverter.GetBytes(0x0123456789ABCDEFUL));
                    break;
                case DeviceCommand.ReqPlatformTable:
                    Reply(DeviceCommand.AnsPlatformTable, command.PlateIndex, PlatformTableData());
                    break;
                case DeviceCommand.GetPowerStatus:
                    Reply(DeviceCommand.AnsPowerStatus, command.PlateIndex, BitConverter.GetBytes(BatteryVoltage)
                        .Concat(new[] { (byte)BatteryState.Good, (byte)ChargerState.Charging, (byte)ChargeSource.USB, BatteryPercent }).ToArray());
                    break;
                case DeviceCommand.ReqADC:
                    Reply(DeviceCommand.AnsADC, command.PlateIndex, BitConverter.GetBytes(BatteryVoltage));
                    break;
                case DeviceCommand.SetSampFreq when command.DataLength == 1 && command.Data[0] < SamplingFrequencies.Length:
                    samplingFrequency = SamplingFrequencies[command.Data[0]];
                    Reply(DeviceCommand.Ack, command.PlateIndex);
                    break;
                case DeviceCommand.ZeroCal:
                    var load = RawSample(samplesSent);
                    for (int c = 0; c < ChannelCount; c++)
                        tare[c] = (short)(tare[c] + load[c]);
                    Reply(DeviceCommand.Ack, command.PlateIndex);
                    break;
                case DeviceCommand.FlashPwrLED:
                    Reply(DeviceCommand.Ack, command.PlateIndex);
                    break;
                case DeviceCommand.KeepTestAlive:
                    break;
                case DeviceCommand.StartMeas:
                case DeviceCommand.StartMeasWCounter:
                case DeviceCommand.StartMeasWNegative:
                case DeviceCommand.StartMeasWCounterNegative:
                case DeviceCommand.StartMeasExt when command.DataLength == MeasureMode.NUM_DATA_BYTES:
                    Reply(DeviceCommand.Ack, command.PlateIndex);
                    StartStreaming(command);
                    break;
                default:
                    Reply(DeviceCommand.Nack, command.PlateIndex, LitteEndian.GetBytes(NackUnknownCommand));
                    break;
            }
        }

        private void Reply(DeviceCommand command, int plateIndex, byte[] data = null)
        {
            var packet = DevicePacket.CreateCommandPacket(command, plateIndex, data);
            if (CorruptReplies)
                packet[packet.Length - 2] ^= 0xFF;
            Send(packet);
        }

        /// <summary>
        /// Bytes sent while the host has the connection closed are lost.
        /// </summary>
        private void Send(byte[] packet)
        {
            lock (sync)
            {
                if (IsOpen)
                    toHost.AddRange(packet);
            }
        }

        /// <summary>
        /// One plate of 41 bytes: serial, unique id, caps (battery type 1), index, mode, type,
        /// size, versions, accessories, lock state, counter and channel.
        /// </summary>
        private static byte[] PlatformTableData()
        {
            var data = new List<byte> { 1 };
            data.AddRange(SerialNumber.GetBytes("1234", true));
            data.AddRange(BitConverter.GetBytes(0x0123456789ABCDEFUL));
            data.AddRange(BitConverter.GetBytes(1u));
            data.AddRange(new byte[] { 0, (byte)PlateMode.PrimaryOnly, (byte)PlateType.FDMax });
            data.AddRange(BitConverter.GetBytes((ushort)600));
            data.AddRange(BitConverter.GetBytes((ushort)400));
            data.AddRange(new byte[] { 0x10, 0x10, 0x30, 0x10 });
            data.AddRange(new byte[14]);
            return data.ToArray();
        }

        private void StartStreaming(DeviceResponse command)
        {
            StopStreaming();
            streamCommand = command.DataType == DeviceCommand.StartMeasExt ? DeviceCommand.StreamDataExt
                : command.DataType == DeviceCommand.StartMeasWCounter || command.DataType == DeviceCommand.StartMeasWCounterNegative ? DeviceCommand.StreamWCounter
                : DeviceCommand.Stream;
            streamMode = command.DataType == DeviceCommand.StartMeasExt ? command.Data.ToMeasureMode() : MeasureMode.DefaultForCommand(command.DataType, DeviceType.LorreTra);
            samplesSent = 0;
            streamClock = Stopwatch.StartNew();
            streamTimer = new Timer(_ => StreamDueSamples(), null, 10, 10);
        }

        private void StopStreaming()
        {
            lock (sync)
            {
                streamTimer?.Dispose();
                streamTimer = null;
            }
        }

        private void StreamDueSamples()
        {
            lock (sync)
            {
                if (streamTimer == null)
                    return;
                var rate = streamMode.SampleRate > 0 && streamMode.SampleRate < 0xFFFF ? streamMode.SampleRate : samplingFrequency;
                var due = streamClock.ElapsedMilliseconds * rate / 1000;
                for (; samplesSent < due; samplesSent++)
                    Send(DevicePacket.CreateCommandPacket(streamCommand, SampleData(samplesSent)));
            }
        }

        private short[] RawSample(long n)
        {
            var raw = (short)Math.Round(Signal(n) / ForceScale);
            return tare.Select(t => (short)(raw - t)).ToArray();
        }

        private byte[] SampleData(long n)
        {
            var data = new List<byte>();
            switch (streamMode.SequenceCounter)
            {
                case SequenceCounter.EightBit: data.Add((byte)n); break;
                case SequenceCounter.SixteenBit: data.AddRange(BitConverter.GetBytes((ushort)n)); break;
                case SequenceCounter.ThirtyTwoBit: data.AddRange(BitConverter.GetBytes((uint)n)); break;
            }
            var raw = RawSample(n);
            if (streamMode.SampleFormat.HasFlag(SampleFormat.SampleAveragePerPlate))
                data.AddRange(BitConverter.GetBytes((short)raw.Average(v => v)));
            else
                foreach (var value in raw)
                    data.AddRange(BitConverter.GetBytes(value));
            return data.ToArray();
        }
    }
}
