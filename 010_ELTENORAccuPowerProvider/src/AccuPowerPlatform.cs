/*
 * Drives a serial force platform that reports one or two sides of twelve channels. It probes a
 * port for the device, switches baud rate and sampling frequency with single command bytes that
 * the device echoes, tares the channels, and turns streamed frames into force samples. Bytes
 * arrive on the serial port's event thread in DataReceived, are queued under _readBufferLock, and
 * are handed on with Monitor.Pulse either to PopReadBuffer, which waits for command replies, or to
 * the parser thread started by StartData. The parser resynchronises on frames of 24 or 48 bytes,
 * checks their nibble tags and decodes each into a RawDataPoint. During a tare the points are
 * averaged into _offsets; otherwise they are weighted by calibration coefficients and raised
 * through SampleReceived. Initialize leaves the port open for SetSamplingFrequency, Autozero and
 * StartData/StopData, which all act on _platformComPort.
 */
using System;
using System.Linq;

using System.IO;
using System.IO.Ports;
using System.Collections.Generic;
using System.Globalization;
using System.Timers;
using Trace = System.Diagnostics.Trace;
using System.Threading;
using System.Text;
using System.Threading.Tasks;
using ELTENOR.Library;
using ELTENOR.Platform;
using ELTENOR.Sample;

namespace ELTENOR.AccuPowerProvider
{
	/// <summary>
	/// Class AccuPowerPlatform
	/// </summary>
	internal sealed class AccuPowerPlatform : IDisposable
	{
		#region Private classes
        /// <summary>
        /// Class StatisticsCounters
        /// </summary>
        private class StatisticsCounters
        {
            /// <summary>
            /// These fields are static, so every instance shares them. BytesRead, DatasetsRead and
            /// ValidationErrors are never reset here; ClearBuffers zeroes the two InSession fields.
            /// </summary>
            public static int BytesRead;
            public static int BytesReadInSession;
            public static int DatasetsRead;
            public static int DatasetsReadInSession;
            public static int ValidationErrors;
        }
        #endregion
        #region Private types
		/// <summary>
		/// Struct Commands
		/// </summary>
		private struct Commands
        {
	        /// <summary>
	        /// Each command is written to the port as one byte. The device answers the baud-rate
	        /// commands by echoing the same byte, which TryComPort and SetBaudRate check for. The
	        /// rates named in each constant are what CommandToBaudRate and CommandToFrequency map
	        /// it to.
	        /// </summary>
	        public const byte StartData = 0x51; // Q
	        public const byte StopData = 0x52; // R
	        public const byte Autozero = 0x53; // S
	        public const byte SetBaudRate_57600_DataRate_50Hz = 0x72; // r
	        public const byte SetBaudRate_115200_DataRate_100Hz = 0x66; // f
	        public const byte SetBaudRate_115200_DataRate_200Hz = 0x76; // v
	        public const byte SetBaudRate_230400_DataRate_400Hz = 0x75; // u
	        public const byte SetBaudRate_460000_DataRate_400Hz = 0x61; // a
	        public const byte SetBaudRate_460000_DataRate_500Hz = 0x62; // b
	        public const byte SetBaudRate_460000_DataRate_600Hz = 0x63; // c
	        public const byte SetBaudRate_460000_DataRate_1000Hz = 0x64; // d
	        public const byte SetBaudRate_460000_DataRate_1200Hz = 0x65; // e
	        public const byte SerialNumber = 0x58; // X
        };

	    /// <summary>
	    /// Milliseconds to pause between repeated writes and before reading a reply in TryComPort
	    /// and SetBaudRate.
	    /// </summary>
	    private const int SleepTime = 300;
	    /// <summary>
	    /// Milliseconds that PopReadBuffer waits for a reply to a command.
	    /// </summary>
	    private const int WaitResponseTime = 3000;

		/// <summary>
		/// Struct Acks
		/// </summary>
		private struct Acks
        {
	        /// <summary>
	        /// Reply bytes. The start and autozero replies come in a single and a dual form, and
	        /// the form received sets IsDualDetected.
	        /// </summary>
	        public const byte StartDataSingle = 0x55; // U
	        public const byte StartDataDual = 0x56; // V
	        public const byte AutozeroSingle = 0x54; // T
	        public const byte AutozeroDual = 0x64; // d
	        public const byte SerialNumber = 0x78; // x
	        public const byte SerialNumberDualSeparator = 0x79; // y
        };
        #endregion

        #region Private fields
        /// <summary>
        /// The current open port, or null. Most users copy it to a local before use, and
        /// CloseComPort nulls it before closing so that a late DataReceived finds null and returns.
        /// </summary>
        private SerialPort _platformComPort;
        #endregion

        /// <summary>
        /// Class RawDataPointSide
        /// </summary>
        private class RawDataPointSide
		{
			/// <summary>
			/// Twelve channel values for one side, stored by Interpret as raw 12-bit readings
			/// shifted to be centred on zero.
			/// </summary>
			public readonly double[] Data;
			/// <summary>
			/// Set to 1 when the tag nibble of the frame's first word reads 0xF, else 0; Interpret
			/// copies the same value to both sides.
			/// </summary>
			public sbyte Trigger;

			public RawDataPointSide()
			{
				Data = new double[12];
			}
		}

		/// <summary>
		/// Class RawDataPoint
		/// </summary>
		private class RawDataPoint
		{
			/// <summary>
			/// Seconds since the last counter reset, computed as Counter times the sampling period.
			/// </summary>
			public double Time;
			public RawDataPointSide[] Side;
			/// <summary>
			/// Index of this point since the last ClearBuffers or completed tare.
			/// </summary>
			public int Counter;
			/// <summary>
			/// A single-side point gets one RawDataPointSide and a dual point gets two; IsSingle
			/// and IsDual read this back from Side.Length.
			/// </summary>
			public RawDataPoint(bool single)
			{
				Side = new RawDataPointSide[single ? 1 : 2];
				Side[0] = new RawDataPointSide();
				if( !single ) Side[1] = new RawDataPointSide();
			}
			public bool IsSingle
			{
				get { return Side.Length == 1; }
			}
			public bool IsDual
			{
				get { return Side.Length == 2; }
			}
		}

        /// <summary>
        /// Called with false when Autozero fails or the tare collected nothing, and with true once
        /// the offsets are set. Calls from SoftwareAutozeroElapsed come from a System.Timers.Timer
        /// callback thread.
        /// </summary>
        public Action<bool> Zeroed { get; set; }

        /// <summary>
        /// Invoked on the parser thread for each valid frame outside a tare, but only while
        /// coefficients are available and IsPaused is false.
        /// </summary>
        public Action<AccuPowerSamplePoint> SampleReceived { get; set; }

        /// <summary>
        /// Holds bytes from DataReceived until they are consumed. Every access holds
        /// _readBufferLock, which is also the Monitor that DataReceived pulses. InternalDispose
        /// sets the queue to null.
        /// </summary>
        private Queue<byte> _readBuffer = new Queue<byte>();
        private readonly Object _readBufferLock = new Object();

        private bool _disposed;

        /// <summary>
        /// Raw points gathered during a tare. The list exists from StartData(isZeroing: true) until
        /// SoftwareAutozeroElapsed takes it, and ClearBuffers drops it.
        /// </summary>
        private List<RawDataPoint> _tareData;

        /// <summary>
        /// The tare mean for each side and channel, subtracted from each raw reading in
        /// extractValues. Autozero zeroes it and SoftwareAutozeroElapsed fills it.
        /// </summary>
        private readonly double[,] _offsets = new double[2, 12];
        /// <summary>
        /// Indexed as [plate, output row, channel]. Each plate has six output rows of twelve
        /// channel weights, read from COEFFROW1 to COEFFROW6 of its calibration file.
        /// </summary>
        private readonly double[,,] _coefficients = new double[2, 6, 12];


        /// <summary>
        /// Counts frames to number points and give them their time. It is reset by ClearBuffers and
        /// after a tare.
        /// </summary>
        private int _rawDataCounter;

        private Thread _parserThread;

        private bool   _coefficientsAvailable;
        /// <summary>
        /// Seconds per sample, the reciprocal of SamplingFrequency, or 0 before a rate is set, so
        /// Time stays 0 until then.
        /// </summary>
        private double _samplingPeriod;
        /// <summary>
        /// The parser thread reads this once when it starts, so it must be set before that thread
        /// is created.
        /// </summary>
        private bool   _isZeroing;

        public AccuPowerPlatform()
        {
        }

        /// <summary>
        /// Finalizer path: passing false leaves the port and parser thread alone and only drops
        /// references.
        /// </summary>
        ~AccuPowerPlatform()
        {
            InternalDispose(false);
        }

        public void Dispose()
        {
            InternalDispose(true);
            GC.SuppressFinalize(this);
        }

        public String SerialPortName { get; private set; }

        public int BaudRate { get; private set; }

        public int SamplingFrequency { get; private set; }

        public bool IsConnected { get; private set; }

        /// <summary>
        /// True only when a port was found and the last calibration read succeeded.
        /// </summary>
        public bool IsInitialized => IsConnected && _coefficientsAvailable;

        public bool IsRecording { get; private set; }

        /// <summary>
        /// While true, ProcessData still validates frames but skips Interpret outside a tare. No
        /// samples are raised and _rawDataCounter does not advance, so sample times continue from
        /// the paused value after resuming.
        /// </summary>
        public bool IsPaused { get; set; }

        public String SerialNumber { get; private set; }

        /// <summary>
        /// Set from the device's replies in TryComPort, Autozero and StartData. It picks the frame
        /// length and forbids 1000 and 1200 Hz.
        /// </summary>
        public bool IsDualDetected { get; private set; }

        /// <summary>
        /// Set from Initialize's second calibration file or from Detect's argument; frame decoding
        /// goes by IsDualDetected instead.
        /// </summary>
        public bool IsDualMode { get; private set; }

        /// <summary>
        /// Decides in ConvertRawDataPoint which device side becomes the left force.
        /// </summary>
        public AccuPowerLeftRightEnum Assignment { get; private set; }

        /// <summary>
        /// Passed to DecodeSamplePoint to add custom components from output rows 4 to 6.
        /// </summary>
        public bool IsIncludeCustomOutput { get; set; }

        /// <summary>
        /// A fixed set of flags, whatever the mode or IsIncludeCustomOutput.
        /// </summary>
        public ELTENOR.Sample.RecordingOutput PlatformOutput
        {
            get { return ELTENOR.Sample.RecordingOutputs.AllForces | ELTENOR.Sample.RecordingOutput.CustomComponents | ELTENOR.Sample.RecordingOutput.CentreOfPressureX | ELTENOR.Sample.RecordingOutput.CentreOfPressureY; }
        }

        /// <summary>
        /// Loads the calibration for side 0, and for side 1 when a second path is given, then
        /// probes the port. On success it reopens the port at 57600 baud and leaves it open.
        /// Returns false, closing any port, when the name is empty or the probe fails.
        /// </summary>
        public async Task<bool> Initialize(String portName, AccuPowerLeftRightEnum assignment, String calibrationFilePath, String secondCalibrationFilePath = null)
        {
            SerialPortName = portName;
            Assignment = assignment;

            Trace.TraceInformation(Properties.Resources.STATUS_DETECTING_PLATFORM);

            // Coefficients count as available only if the first file loaded. IsDualMode is set only
            // when a second path is given and that file loads.
            var firstLoaded = ReadCalibrationFile(0, calibrationFilePath);
            if (!secondCalibrationFilePath.IsEmptyOrWhiteSpace())
                IsDualMode = ReadCalibrationFile(1, secondCalibrationFilePath);
            // ReadCalibrationFile resets the shared _coefficientsAvailable flag on each call, so
            // after a second read the flag reflects that read. A failed second file therefore
            // leaves coefficients unavailable even when the first loaded.
            if (!firstLoaded)
                _coefficientsAvailable = false;

            // TryComPort closes its port on its normal path, so the port is opened again below at
            // the probe's baud rate.
            if (string.IsNullOrEmpty(SerialPortName) || !await TryComPort().ConfigureAwait(false))
            {
                Trace.TraceWarning(Properties.Resources.ERROR_PLATFORM_NOT_DETECTED);
                CloseComPort();
                IsConnected = false;
                return false;
            }

            CreateSerialPort(57600);
            IsConnected = true;
            return true;
        }

        /// <summary>
        /// Probe-only variant: records the port and dual flag, runs the same handshake as
        /// Initialize, then closes the port whatever the result, so no connection is kept.
        /// </summary>
        public async Task<bool> Detect(String portName, bool isDualMode)
        {
            SerialPortName = portName;
            IsDualMode = isDualMode;

            Trace.TraceInformation(Properties.Resources.STATUS_DETECTING_PLATFORM);

            var found = !string.IsNullOrEmpty(SerialPortName) && 
                        await TryComPort().ConfigureAwait(false);

            if( !found )
            {
                Trace.TraceWarning(Properties.Resources.ERROR_PLATFORM_NOT_DETECTED);
            }

            CloseComPort();
            return found;
        }

        /// <summary>
        /// Maps a supported rate to its command byte; 400 Hz maps to the 230400 baud command. Any
        /// other rate throws, and so do 1000 and 1200 Hz once the device has reported two sides.
        /// </summary>
        private byte FrequencyToCommand(int frequency)
        {
            switch( frequency )
            {
            case 1200:
                if(IsDualDetected)
                {
                    throw new AccuPowerException(string.Format("Unsupported dual-mode sampling frequency - {0}Hz", frequency));
                }
                return Commands.SetBaudRate_460000_DataRate_1200Hz;
            case 1000:
                if( IsDualDetected )
                {
                    throw new AccuPowerException(string.Format("Unsupported dual-mode sampling frequency - {0}Hz", frequency));
                }
                return Commands.SetBaudRate_460000_DataRate_1000Hz;
            case 600:
                return Commands.SetBaudRate_460000_DataRate_600Hz;
            case 500:
                return Commands.SetBaudRate_460000_DataRate_500Hz;
            case 400:
                return Commands.SetBaudRate_230400_DataRate_400Hz;
            case 200:
                return Commands.SetBaudRate_115200_DataRate_200Hz;
            case 100:
                return Commands.SetBaudRate_115200_DataRate_100Hz;
            case 50:
                return Commands.SetBaudRate_57600_DataRate_50Hz;
            default:
                throw new AccuPowerException(string.Format("Unsupported sampling frequency - {0}Hz", frequency));
            }
        }

        /// <summary>
        /// Reverse of FrequencyToCommand. Both 400 Hz commands give 400, and an unknown byte gives
        /// 0.
        /// </summary>
        private int CommandToFrequency(byte command)
        {
            switch(command)
            {
            case Commands.SetBaudRate_460000_DataRate_1200Hz:
                return 1200;
            case Commands.SetBaudRate_460000_DataRate_1000Hz:
                return 1000;
            case Commands.SetBaudRate_460000_DataRate_600Hz:
                return 600;
            case Commands.SetBaudRate_460000_DataRate_500Hz:
                return 500;
            case Commands.SetBaudRate_230400_DataRate_400Hz:
            case Commands.SetBaudRate_460000_DataRate_400Hz:
                return 400;
            case Commands.SetBaudRate_115200_DataRate_200Hz:
                return 200;
            case Commands.SetBaudRate_115200_DataRate_100Hz:
                return 100;
            case Commands.SetBaudRate_57600_DataRate_50Hz:
                return 50;
            default:
                return 0;
            }
        }

        /// <summary>
        /// The baud rate the port must switch to after the device acknowledges a command; unknown
        /// bytes give 0.
        /// </summary>
        private int CommandToBaudRate(byte command)
        {
            switch (command)
            {
            case Commands.SetBaudRate_57600_DataRate_50Hz:
                return 57600;
            case Commands.SetBaudRate_115200_DataRate_200Hz:
            case Commands.SetBaudRate_115200_DataRate_100Hz:
                return 115200;
            case Commands.SetBaudRate_230400_DataRate_400Hz:
                return 230400;
            case Commands.SetBaudRate_460000_DataRate_400Hz:
            case Commands.SetBaudRate_460000_DataRate_500Hz:
            case Commands.SetBaudRate_460000_DataRate_600Hz:
            case Commands.SetBaudRate_460000_DataRate_1000Hz:
            case Commands.SetBaudRate_460000_DataRate_1200Hz:
                return 460000;
            default:
                return 0;
            }
        }

        /// <summary>
        /// Returns false without contacting the device when the rate is already set. Otherwise the
        /// rate and period are recorded before SetBaudRate runs, and they stay recorded even if the
        /// device never echoes, since SetBaudRate only traces failures. Example: 200 gives a period
        /// of 0.005 s and a port reopened at 115200 baud.
        /// </summary>
        public async Task<bool> SetSamplingFrequency(int frequency)
        {
            if( SamplingFrequency == frequency ) return false;

            Trace.TraceInformation(string.Format(Properties.Resources.STATUS_CMD_SAMPLING_FREQUENCY_1, frequency));

            // Throws for an unsupported rate before any state changes.
            var command = FrequencyToCommand(frequency);

            SamplingFrequency = CommandToFrequency(command);
            _samplingPeriod = SamplingFrequency == 0 ? 0 : 1.0/SamplingFrequency;

            await SetBaudRate(command).ConfigureAwait(false);

            return true;
        }

        /// <summary>
        /// Returns false when no port is open or when closing throws.
        /// </summary>
        public bool CloseComPort()
        {
            try
            {
                var comPort = _platformComPort;
                if(comPort == null) return false;

                Trace.TraceInformation(Properties.Resources.STATUS_CLOSING_COMPORT_1, comPort.PortName);

                // Cleared before closing so that DataReceived, which reads the field, ignores
                // events raised while the port shuts down.
                _platformComPort = null;

                comPort.DataReceived -= DataReceived;
                if (comPort.IsOpen)
                    comPort.Close();
                comPort.Dispose();

                return true;
            }
            catch (Exception e)
            {
                Trace.TraceError(string.Format(Properties.Resources.ERROR_PLATFORM_2, SerialPortName, e.Message));
                return false;
            }
        }

        /// <summary>
        /// Ends the parser loop through the ThreadAbortException it catches. Returns false when no
        /// thread exists.
        /// </summary>
        private bool CloseParserThread()
        {
            try
            {
                if (_parserThread == null) return false;

                _parserThread.Abort();
                _parserThread = null;
                return true;
            }
            catch (Exception e)
            {
                Trace.TraceError(string.Format(Properties.Resources.ERROR_PLATFORM_2, SerialPortName, e.Message));
                return false;
            }
        }

        /// <summary>
        /// The _disposed flag makes repeat calls do nothing. The port and parser thread are
        /// released only on the Dispose path. Both paths null the read queue under its lock, after
        /// which the null checks in DataReceived and ClearBuffers skip it.
        /// </summary>
        private void InternalDispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    /* Release managed resources here */
                    CloseComPort();

                    CloseParserThread();
                }

                /* Release unmanaged resources here */
                lock (_readBufferLock)
                {
                    _readBuffer = null;
                }

                _tareData = null;
                _disposed = true;
            }
        }

        /// <summary>
        /// Dequeues up to four bytes and decodes them as ASCII; bytes that are not there stay zero.
        /// Callers hold _readBufferLock.
        /// </summary>
        private String extractSerialNumber()
        {
            var serialNum = new byte[4];
            for( var index = 0; index < 4;++index ) 
                if( _readBuffer.Count > 0 )
                serialNum[index] = _readBuffer.Dequeue();

            return new ASCIIEncoding().GetString(serialNum);
        }

        /// <summary>
        /// Handshake shared by Initialize and Detect. It opens the port at 57600 baud, writes the
        /// 50 Hz command five times 300 ms apart, and requires the first queued byte to echo it. It
        /// then asks for the serial number and accepts a reply byte followed by exactly 4 bytes for
        /// one side or at least 9 for two. Returns true only when each serial number read is not
        /// blank.
        /// </summary>
        private async Task<bool> TryComPort()
        {
            var found = false;
            var portName = SerialPortName;
            try
            {
                // Yields once, so the rest continues on a pool thread instead of running
                // synchronously inside the caller.
                await Task.Delay(1).ConfigureAwait(false);

                Trace.TraceInformation(string.Format(Properties.Resources.STATUS_PLATFORM_TRYING_PORT_1, portName));

                var port = CreateSerialPort(57600);
                var command = Commands.SetBaudRate_57600_DataRate_50Hz;
                for (int i = 0; i < 5; ++i)
                {
                    port.Write(new byte[] { command }, 0, 1);
                    await Task.Delay(SleepTime).ConfigureAwait(false);
                }

                byte b = 0;
                lock (_readBufferLock)
                {
                     // Queue.Dequeue throws on an empty queue, so a port that sent nothing ends in
                     // the catch below and returns false.
                     b  = _readBuffer.Dequeue();
                }

                if ( b == command)
                {
                    // Clears the echoes left over from the five writes so the serial-number reply
                    // is the first byte queued.
                    ClearBuffers();
                    port.Write(new[] { Commands.SerialNumber }, 0, 1);
                    await Task.Delay(SleepTime).ConfigureAwait(false);
                    lock (_readBufferLock)
                    {
                        if (_readBuffer.Dequeue() == Acks.SerialNumber &&
                            (_readBuffer.Count == 4 || _readBuffer.Count >= 9))
                        {
                            Trace.TraceInformation(string.Format(Properties.Resources.STATUS_PLATFORM_DETECTED_1, portName));

                            IsDualDetected = _readBuffer.Count >= 9;
                            SerialNumber = extractSerialNumber();
                            found = !SerialNumber.IsEmptyOrWhiteSpace();

                            if( found && IsDualDetected )
                            {
                                // A missing separator marks the second serial as unknown and fails
                                // detection.
                                if( _readBuffer.Dequeue() == Acks.SerialNumberDualSeparator )
                                {
                                    var sn = extractSerialNumber();
                                    found = !sn.IsEmptyOrWhiteSpace();
                                    SerialNumber = SerialNumber + "," + sn;
                                }
                                else
                                {
                                    SerialNumber += ",Unknown";
                                    found = false;
                                }
                            }
                            // Keeps the dual flag only when the reply was read completely.
                            if( !found ) IsDualDetected = false;
                        }
                    }
                }
                else
                {
                    Trace.TraceWarning(string.Format(Properties.Resources.ERROR_PLATFORM_CONNECTION_2, portName, Properties.Resources.ERROR_INVALID_RESPONSE_FROM_PLATFORM));
                }
                // Closes the probe port on the normal path; Initialize then opens a new one.
                CloseComPort();
            }
            catch (Exception e)
            {
                Trace.TraceWarning(string.Format(Properties.Resources.ERROR_PLATFORM_CONNECTION_2, portName, e.Message));
            }

            return found;
        }

        /// <summary>
        /// Closes any current port first, then opens an 8N1 port with no handshake and 500 ms
        /// timeouts. The handler is attached before Open, but events before _platformComPort is
        /// assigned find the field null and return. ClearBuffers then discards anything received
        /// during the switch.
        /// </summary>
        private SerialPort CreateSerialPort(int baudRate)
        {
            CloseComPort();

            var port = new SerialPort(SerialPortName, baudRate, Parity.None, 8, StopBits.One)
            {
                Handshake = Handshake.None,
                ReadTimeout = 500,
                WriteTimeout = 500
            };
            port.DataReceived += DataReceived;

            BaudRate = baudRate;

            if (!port.IsOpen)
                port.Open();

            _platformComPort = port;

            ClearBuffers();
            return port;
        }

        /// <summary>
        /// Empties both the managed queue and the driver's input buffer, drops tare data, and
        /// restarts the frame counter and session counters. StartData calls this before creating
        /// the tare list, so that order matters there.
        /// </summary>
        private void ClearBuffers()
        {
            lock (_readBufferLock)
            {
                _readBuffer?.Clear();
            }
            _platformComPort?.DiscardInBuffer();

            _tareData = null;
            _rawDataCounter = 0;
            StatisticsCounters.BytesReadInSession = 0;
            StatisticsCounters.DatasetsReadInSession = 0;
        }

        /// <summary>
        /// Runs on the serial port's event thread. It copies everything available into the queue
        /// and pulses one waiter, either PopReadBuffer or the parser thread.
        /// </summary>
        private void DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            var comPort = _platformComPort;
            if (comPort == null) return;

            var bytesToRead = comPort.BytesToRead;
            if (bytesToRead <= 0) return;

            var buffer = new byte[bytesToRead];
            comPort.Read(buffer, 0, bytesToRead);

            lock (_readBufferLock)
            {
                foreach (var b in buffer)
                    _readBuffer?.Enqueue(b);

                Monitor.Pulse(_readBufferLock);
            }
        }

        /// <summary>
        /// Blocks until count bytes are collected or waitMS passes, and returns null on timeout.
        /// Bytes taken before a timeout are consumed and lost. Example: count 12 and waitMS 3000
        /// with 8 bytes queued takes those 8, then waits for the remaining time for a pulse that
        /// brings 4 more.
        /// </summary>
        private byte[] PopReadBuffer(int count, int waitMS)
        {
            var buffer = new byte[count];
            var numberOfBytesPopped = 0;

            var tik = new TickTimer();
            lock (_readBufferLock)
            {
                while (true)
                {
                    while( numberOfBytesPopped < count && _readBuffer.Count > 0 )
                        buffer[numberOfBytesPopped++] = _readBuffer.Dequeue();

                    if (numberOfBytesPopped == count)
                        return buffer;

                    // TickTimer measures from the call, so repeated waits share one time budget
                    // instead of each getting the full waitMS.
                    var msLeft = waitMS - (int)(tik.DiffSeconds * 1000);
                    if (msLeft <= 0)
                    {
                        if( numberOfBytesPopped == 0 )
                        {
                            Trace.TraceError(Properties.Resources.ERROR_PLATFORM_DIDNT_RESPOND);
                        }
                        else
                        {
                            Trace.TraceError(Properties.Resources.ERROR_INVALID_RESPONSE_FROM_PLATFORM);
                        }
                        return null;
                    }

                    // Monitor.Wait releases the lock so DataReceived can enqueue, and returns
                    // false when no pulse arrives within msLeft.
                    if( !Monitor.Wait(_readBufferLock, msLeft) )
                    {
                        Trace.TraceError(Properties.Resources.ERROR_PLATFORM_DIDNT_RESPOND);
                        return null;
                    }

                    // A pulse that leaves nothing queued is reported and ends the wait with null.
                    if( _readBuffer.Count != 0 )
                        continue;

                    Trace.TraceError(Properties.Resources.ERROR_READ_BUFFER_EMPTY);

                    return null;
                }
            }
        }

        /// <summary>
        /// Returns the single byte, or null on timeout.
        /// </summary>
        private byte? PopReadBufferByte(int waitMS)
        {
            var bytes = PopReadBuffer(1, waitMS);
            return bytes?.ElementAt(0);
        }

        /// <summary>
        /// Tries up to five times; each attempt clears buffers, writes the command and waits up to
        /// WaitResponseTime for the echo. On the echo the port is reopened at the rate from
        /// CommandToBaudRate. After five misses the port stays at its old rate and failures are
        /// only traced; that worst case takes about 5 × 3.3 s = 16.5 s.
        /// </summary>
        private async Task SetBaudRate(byte baudRateCommand)
        {
            try
            {
                var port = _platformComPort;
                if( port == null ) return;

                await Task.Delay(1).ConfigureAwait(false);
                if (!port.IsOpen)
                    port.Open();

                for(var i = 0; i < 5; ++i)
                {
                    ClearBuffers();
                    port.Write(new byte[] { baudRateCommand }, 0, 1);
                    if (PopReadBufferByte(WaitResponseTime) == baudRateCommand)
                    {
                        Trace.TraceInformation(Properties.Resources.STATUS_ACK_BAUD_RATE);

                        // The device has switched, so the port must follow; CreateSerialPort
                        // closes the old port.
                        port = CreateSerialPort(CommandToBaudRate(baudRateCommand));
                        break;
                    }
                    await Task.Delay(SleepTime).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                Trace.TraceError(string.Format(Properties.Resources.ERROR_PLATFORM_2, SerialPortName, e.Message));
            }
        }

        /// <summary>
        /// Starts a tare: asks the device to autozero, reads its reply and the 12 or 24 bytes that
        /// follow, then streams for three seconds into _tareData. Returns true as soon as streaming
        /// starts; the result comes later through Zeroed. A null port throws here and the catch
        /// reports false.
        /// </summary>
        public bool Autozero()
        {
            var success = false;

            try
            {
                Trace.TraceInformation(Properties.Resources.STATUS_CMD_AUTOZERO);

                if (!_platformComPort.IsOpen)
                    _platformComPort.Open();

                ClearBuffers();
                // Offsets are zeroed first so the tare averages start from zero, and a single-side
                // tare leaves side 1 at zero.
                for( var side = 0; side < 2; ++side )
                    for(var i = 0; i < 12; ++i)
                        _offsets[side, i] = 0.0;


                _platformComPort.Write(new[] { Commands.Autozero }, 0, 1);
                var ack = PopReadBufferByte(WaitResponseTime);
                if( ack != null && (ack == Acks.AutozeroSingle || ack == Acks.AutozeroDual) )
                {
                    IsDualDetected = ack == Acks.AutozeroDual;
                    Trace.TraceInformation(Properties.Resources.STATUS_ACK_AUTOZERO);
                    // The bytes after the reply are read only to remove them from the queue; their
                    // values are not used.
                    if( PopReadBuffer(IsDualDetected ? 24 : 12, WaitResponseTime) != null )
                    {
                        StartData(isZeroing: true);

                        // A one-shot timer: with AutoReset false, SoftwareAutozeroElapsed fires
                        // once after the collection window.
                        var timer = new System.Timers.Timer();
                        timer.Elapsed += SoftwareAutozeroElapsed;
                        timer.AutoReset = false;
                        timer.Interval = 3000; // 3 seconds
                        timer.Start();

                        success = true;
                    }
                    else
                    {
                        Trace.TraceError(Properties.Resources.ERROR_INVALID_RESPONSE_FROM_PLATFORM);
                    }
                }
                else
                {
                    Trace.TraceError(Properties.Resources.ERROR_INVALID_RESPONSE_FROM_PLATFORM);
                }
            }
            catch (Exception e)
            {
                Trace.TraceError(string.Format(Properties.Resources.ERROR_PLATFORM_2, SerialPortName, e.Message));
                success = false;
            }

            // On failure, tare data is dropped and false is reported at once.
            if (!success)
            {
                _tareData = null;
                if (Zeroed != null)
                    Zeroed(false);
            }
            return success;
        }

        /// <summary>
        /// Runs on a timer thread. Stops streaming, takes the collected points and averages them
        /// per side and channel into _offsets. Example: 150 points whose channel 3 sums to 300 give
        /// an offset of 2. Resets the frame counter so recorded time starts at zero after the tare.
        /// </summary>
        private void SoftwareAutozeroElapsed(object sender, ElapsedEventArgs e)
        {
            StopData();

            // Nulling the field makes Interpret's null-conditional Add stop adding to the list
            // being averaged.
            var tareData = _tareData;
            _tareData = null;

            if( tareData == null || tareData.Count == 0 )
            {
                Trace.TraceError(Properties.Resources.ERROR_AUTOZERO_FAILED);
                if( Zeroed != null )
                    Zeroed(false);
            }
            else
            {
                Trace.TraceInformation(string.Format(Properties.Resources.STATUS_AUTOZERO_COMPLETE_1, tareData.Count));
                foreach( var rawPoint in tareData )
                for (var side = 0; side < rawPoint.Side.Length; ++side)
                    for (var i = 0; i < 12; ++i)
                        _offsets[side, i] += rawPoint.Side[side].Data[i];


                // Both sides are divided; side 1 of a single-side tare stays zero because its sum
                // is zero.
                for (var side = 0; side < 2; ++side)
                    for (var i = 0; i < 12; ++i)
                        _offsets[side, i] /= tareData.Count;

                _rawDataCounter = 0;
                if( Zeroed != null )
                    Zeroed(true);

            }
        }

        /// <summary>
        /// Restarts streaming: stops any old parser, clears buffers, writes the start command and
        /// requires a start reply within WaitResponseTime. The reply sets IsDualDetected before the
        /// parser thread is created, because the parser sizes its frame buffer from it. The reply
        /// byte is consumed here, so it never enters the frame stream. Any failure is traced and
        /// returns false.
        /// </summary>
        public bool StartData(bool isZeroing = false)
        {
            try
            {
                var port = _platformComPort;
                if( port == null ) return false;

                Trace.TraceInformation(Properties.Resources.STATUS_CMD_START_TRANSMISSION);
                IsRecording = true;

                CloseParserThread();
                ClearBuffers();
                _isZeroing = isZeroing;

                if (!port.IsOpen) port.Open();

                port.Write(new[] {Commands.StartData}, 0, 1);

                var ack = PopReadBufferByte(WaitResponseTime);
                if( !(ack == Acks.StartDataSingle ||
                     ack == Acks.StartDataDual) )
                {
                    throw new AccuPowerException(Properties.Resources.ERROR_PLATFORM_DIDNT_START);
                }
                IsDualDetected = ack == Acks.StartDataDual;

                if( isZeroing )
                {
                    _tareData = new List<RawDataPoint>();
                }
                _parserThread = new Thread(ParserThreadFunct);
                _parserThread.Start();

                return true;
            }
            catch (Exception e)
            {
                Trace.TraceError(string.Format(Properties.Resources.ERROR_PLATFORM_2, SerialPortName, e.Message));
                return false;
            }
        }

        /// <summary>
        /// Sends the stop command, clears IsRecording and ends the parser thread. Bytes still
        /// queued stay there until the next ClearBuffers.
        /// </summary>
        public void StopData()
        {
            try
            {
                var port = _platformComPort;
                if (port == null) return;

                Trace.TraceInformation(Properties.Resources.STATUS_CMD_STOP_TRANSMISSION);

                if (!port.IsOpen)
                    port.Open();

                port.Write(new[] {Commands.StopData}, 0, 1);

                IsRecording = false;

                CloseParserThread();
            }
            catch (Exception e)
            {
                Trace.TraceError(string.Format(Properties.Resources.ERROR_PLATFORM_2, SerialPortName, e.Message));
            }
        }

        /// <summary>
        /// Parser loop. It captures the zeroing flag and the frame length (48 for two sides, else
        /// 24) once at start. Each pass drains the whole queue under the lock or waits up to a
        /// second for a pulse, then parses outside the lock. A third consecutive idle check, with
        /// at least a second since the last data, throws and stops streaming.
        /// </summary>
        private void ParserThreadFunct()
        {
            var tik = new TickTimer();
            var isZeroing = _isZeroing;
            var ringBuffer = new RingBuffer<byte>(IsDualDetected ? 48 : 24);
            var errorCount = 0;

            while (true)
            {
                try
                {
                    byte[] buf = null;
                    lock (_readBufferLock)
                    {
                        if (_readBuffer.Count > 0)
                        {
                            var count = _readBuffer.Count;
                            buf = new byte[count];
                            for (var i = 0; i < count; ++i)
                                buf[i] = _readBuffer.Dequeue();
                        }
                        else
                            Monitor.Wait(_readBufferLock, 1000);
                    }

                    if (buf != null)
                    {
                        StatisticsCounters.BytesRead += buf.Length;
                        StatisticsCounters.BytesReadInSession += buf.Length;
                        ProcessData(ringBuffer, buf, isZeroing);
                        tik.Reset();
                        errorCount = 0;
                    }
                    else if (tik.DiffSeconds >= 1)
                    {
                        if (++errorCount >= 3) // platform isn't responding 
                            throw new AccuPowerException(Properties.Resources.ERROR_PLATFORM_DIDNT_RESPOND);
                    }
                }
                catch( ThreadAbortException )
                {
                    // Raised when CloseParserThread aborts this thread; the loop ends quietly.
                    break;
                }
                catch (Exception e)
                {
                    // Any other error, including the no-data timeout, ends recording.
                    Trace.TraceWarning(e.Message);
                    IsRecording = false;
                    StopData();
                    break;
                }
            }
        }

        /// <summary>
        /// Slides bytes through a ring buffer one frame long. When it is full, a valid frame is
        /// interpreted (during a tare always, otherwise only when not paused), counted and cleared.
        /// An invalid window drops its oldest byte so the next byte is tried as a frame boundary. A
        /// stream joined mid-frame thus shifts one byte at a time until a window validates.
        /// </summary>
        private void ProcessData(RingBuffer<byte> sentenceBuffer, IEnumerable<byte> buffer, bool isZeroing)
        {
            foreach (var b in buffer)
            {
                sentenceBuffer.Put(b);

                if (!sentenceBuffer.IsFull()) continue;

                if (Validate(sentenceBuffer))
                {
                    if (isZeroing || !IsPaused)
                    {
                        Interpret(sentenceBuffer, isZeroing);
                    }
                    ++StatisticsCounters.DatasetsRead;
                    ++StatisticsCounters.DatasetsReadInSession;
                    sentenceBuffer.Clear();
                }
                else
                {
                    // shift one byte and start again
                    sentenceBuffer.Get();
                    ++StatisticsCounters.ValidationErrors;
                }
            }
        }

        /// <summary>
        /// Checks the tag in the high nibble of each word's second byte. In a 24-byte frame, word n
        /// (bytes 2n and 2n+1) must carry tag n. In a 48-byte frame the second half counts down, so
        /// the word at byte 24 is tagged 11 and the one at byte 46 is tagged 0. Tag 0 may also read
        /// 0xF, which Interpret takes as the trigger. Other lengths throw.
        /// </summary>
        private static bool Validate(RingBuffer<byte> sentence)
        {
            if (sentence == null) throw new ArgumentNullException(nameof(sentence));

            var sentenceLength = sentence.Count;
            switch( sentenceLength )
            {
            case 24:
            case 48:
                for( byte i = 0; i < sentenceLength; i += 2 )
                {
                    // Example: i = 6 expects 3, and i = 30 expects (46 - 30) >> 1 = 8.
                    var expected = (byte)(i >= 24 ? ((46 - i) >> 1) : (i >> 1));

                    var value = (byte)((sentence[i + 1] & 0xF0) >> 4);
                    if( expected == 0 )
                    {
                        if( value != 0x0 && value != 0xF )
                            return false;
                    }
                    else if( value != expected )
                        return false;
                }
                return true;
            default:
                throw new ArgumentException(Properties.Resources.ERROR_PLATFORM_SENTENCE_LENGTH, nameof(sentence));
            }
        }

        /// <summary>
        /// Decodes each two-byte word into a 12-bit value: the first byte is the low byte, the
        /// second byte's low nibble is the high part, and 2048 is subtracted to centre the range.
        /// Words 0 to 11 fill side 0 and words 12 to 23 fill side 1, in arrival order. During a
        /// tare, points go to the tare list; otherwise they are converted and raised.
        /// </summary>
        private void Interpret(RingBuffer<byte> sentence, bool isZeroing)
        {
            // A size of 24 yields a single-side point; any other size yields two sides.
            var sentenceLength = sentence.Size; 
            var rawPoint = new RawDataPoint(sentenceLength == 24)
            {
                Time = _rawDataCounter * _samplingPeriod,
                Counter = _rawDataCounter
            };

            ++_rawDataCounter;

            for (byte i = 0; i < sentenceLength; i += 2)
            {
                var b1 = sentence[i];
                var b2 = sentence[i + 1];
                b2 = (byte)(b2 & 0x0F);

                // Example: bytes 0x34 and 0x58 keep 0x08 as the high part, giving 0x0834 = 2100
                // and a stored value of 52. BitConverter follows the machine's byte order, which
                // puts b1 low on little-endian systems.
                var intDat = (short)(BitConverter.ToUInt16(new byte[] { b1, b2 }, 0) - 2048);

                if( i < 24 )
                {
                    rawPoint.Side[0].Data[i >> 1] = intDat;
                }
                else 
                {
                    rawPoint.Side[1].Data[(i - 24) >> 1] = intDat;
                }
            }

            // The trigger comes only from word 0 of side 0 and is shared with side 1.
            var trigger = (sbyte)((sentence[1] & 0xF0) == 0xF0 ? 1 : 0);

            rawPoint.Side[0].Trigger = trigger;
            if (rawPoint.IsDual) rawPoint.Side[1].Trigger = trigger;

            if (isZeroing) _tareData?.Add(rawPoint);

            // Without coefficients, frames still advance the counter but produce no samples.
            if (!isZeroing && _coefficientsAvailable)
                SampleReceived?.Invoke(ConvertRawDataPoint(rawPoint));
        }

        /// <summary>
        /// With two sides, MasterLeftSlaveRight makes side 0 left and side 1 right, and any other
        /// assignment swaps them. A single side is passed as left only.
        /// </summary>
        private AccuPowerSamplePoint ConvertRawDataPoint(RawDataPoint point)
        {
            if (point.IsDual)
            {
                return Assignment == AccuPowerLeftRightEnum.MasterLeftSlaveRight ?
                    DecodeSamplePoint(point, extractValues(point, 0), extractValues(point, 1), IsIncludeCustomOutput) :
                    DecodeSamplePoint(point, extractValues(point, 1), extractValues(point, 0), IsIncludeCustomOutput);
            }
            return DecodeSamplePoint(point, extractValues(point, 0), null, IsIncludeCustomOutput);
        }

        /// <summary>
        /// Turns one side's twelve channels into six outputs; each output is that plate's
        /// coefficient row applied to the tared channels, scaled by 4.44822162. Example: if only
        /// channel 0 is nonzero, reading 52 with offset 2 and weight 0.1, the output is 4.44822162
        /// × 0.1 × 50 ≈ 22.24. Outputs 0 to 2 become force components and 3 to 5 custom components.
        /// </summary>
        private double[] extractValues(RawDataPoint point, int sideIndex)
        {
            var side = point.Side[sideIndex];
            var d = new double[6];
            for( var i = 0; i < 6; ++i )
            {
                d[i] = 4.44822162 * // N to lbf
                       ( _coefficients[sideIndex, i, 0]  * (side.Data[0]  - _offsets[sideIndex, 0]) + 
                         _coefficients[sideIndex, i, 1]  * (side.Data[1]  - _offsets[sideIndex, 1]) + 
                         _coefficients[sideIndex, i, 2]  * (side.Data[2]  - _offsets[sideIndex, 2]) + 
                         _coefficients[sideIndex, i, 3]  * (side.Data[3]  - _offsets[sideIndex, 3]) + 
                         _coefficients[sideIndex, i, 4]  * (side.Data[4]  - _offsets[sideIndex, 4]) +
                         _coefficients[sideIndex, i, 5]  * (side.Data[5]  - _offsets[sideIndex, 5]) + 
                         _coefficients[sideIndex, i, 6]  * (side.Data[6]  - _offsets[sideIndex, 6]) + 
                         _coefficients[sideIndex, i, 7]  * (side.Data[7]  - _offsets[sideIndex, 7]) + 
                         _coefficients[sideIndex, i, 8]  * (side.Data[8]  - _offsets[sideIndex, 8]) + 
                         _coefficients[sideIndex, i, 9]  * (side.Data[9]  - _offsets[sideIndex, 9]) + 
                         _coefficients[sideIndex, i, 10] * (side.Data[10] - _offsets[sideIndex, 10]) + 
                         _coefficients[sideIndex, i, 11] * (side.Data[11] - _offsets[sideIndex, 11]));
            }
            return d;
        }

        /// <summary>
        /// Maps outputs 0, 1 and 2 to Fx, Fy and Fz.
        /// </summary>
        private Force DecodeSamplePointData(double[] finalValues)
        {
            var f = new Force
            {
                Fx = finalValues[0],
                Fy = finalValues[1],
                Fz = finalValues[2]
            };
            return f;
        }

        /// <summary>
        /// Maps outputs 3 to 5 to custom X, Y and Z, together with the frame's trigger and counter.
        /// </summary>
        private AccuPowerCustomComponents DecodeSamplePointCustomComponents(double[] finalValues, sbyte trigger, int counter)
        {
            var c = new AccuPowerCustomComponents(
                customX: finalValues[3],
                customY: finalValues[4],
                customZ: finalValues[5],
                trigger: trigger,
                counter: counter);
            return c;
        }

        /// <summary>
        /// With one side, the left Fz is halved and the right force is set from the left, so both
        /// sides report the same values; Fx and Fy are not halved. Custom components are split the
        /// same way, using the type's own division operator.
        /// </summary>
        private AccuPowerSamplePoint DecodeSamplePoint(RawDataPoint point, double[] leftValues, double[] rightValues, bool includeCustom)
        {
            var sp = new AccuPowerSamplePoint(point.Time, includeCustom)
            {
                ForceLeft = DecodeSamplePointData(leftValues)
            };

            if (rightValues != null)
            {
                sp.ForceRight = DecodeSamplePointData(rightValues);
            }
            else
            {
                sp.ForceLeft.Fz /= 2; // only the whole body Z force is relevant
                sp.ForceRight = sp.ForceLeft; // split the overall force down the middle for dual plate response
            }

            if (includeCustom)
            {
                var leftCustom = DecodeSamplePointCustomComponents(leftValues, point.Side[0].Trigger, point.Counter);
                if (rightValues != null)
                {
                    sp.CustomLeft = leftCustom;
                    sp.CustomRight = DecodeSamplePointCustomComponents(rightValues, point.Side[1].Trigger, point.Counter);
                }
                else // split down the middle for custom values as well
                {
                    sp.CustomLeft = leftCustom/2;
                    sp.CustomRight = sp.CustomLeft;
                }
            }

            return sp;
        }

        /// <summary>
        /// Reads one line, splits it on ':' and ',', and requires the first token to equal rowName.
        /// The next twelve tokens are parsed with '.' as the decimal separator whatever the current
        /// culture, and extra tokens are ignored. Example: "COEFFROW1:0.5,…" puts 0.5 into
        /// _coefficients[plateIndex, 0, 0]. A missing line, too few values or a bad number is
        /// caught and returns false, keeping any values already written.
        /// </summary>
        private bool ReadCoefficientsRow(int plateIndex, TextReader tr, string rowName, int coeffIndex)
        {
            var delimiters = new[] { ':', ',' };
            var nfi = new NumberFormatInfo { NumberDecimalSeparator = "." };

            try
            {
                var values = tr.ReadLine().Split(delimiters);
                if (values[0] != rowName)
                {
                    Trace.TraceError(string.Format(Properties.Resources.ERROR_COEFF_ROW_EXPECTED_1, rowName));
                    return false;
                }

                for (var i = 0; i < 12; ++i)
                    _coefficients[plateIndex, coeffIndex, i] = double.Parse(values[i + 1], nfi);
            }
            catch (Exception e)
            {
                Trace.TraceError(string.Format(Properties.Resources.ERROR_READING_COEFF_ROW_2, rowName, e.Message));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads eight header lines whose labels are only checked and warned about, their values
        /// ignored, then six coefficient rows that must all parse in order. It clears
        /// _coefficientsAvailable first, sets it only after the sixth row, and returns it. A file
        /// that cannot be opened or ends early throws into the catch and returns false.
        /// </summary>
        private bool ReadCalibrationFile(int plateIndex, String calibrationFilePath)
        {
            try
            {
                Trace.TraceInformation(Properties.Resources.STATUS_READING_CALIBRATION_FILE);
                _coefficientsAvailable = false;
                var delimiters = new[] { ':', ',' };
                using (var fr = new StreamReader(calibrationFilePath))
                {
                    var values = fr.ReadLine().Split(delimiters);
                    if (values[0] != "SN")
                    {
                        Trace.TraceWarning(Properties.Resources.WARNING_CALIBRATION_FILE_ROW_SERIAL_NUMBER);
                    }

                    values = fr.ReadLine().Split(delimiters);
                    if (values[0] != "MN")
                    {
                        Trace.TraceWarning(Properties.Resources.WARNING_CALIBRATION_FILE_ROW_MODEL_NAME);
                    }

                    values = fr.ReadLine().Split(delimiters);
                    if (values[0] != "DATE")
                    {
                        Trace.TraceWarning(Properties.Resources.WARNING_CALIBRATION_FILE_ROW_DATE);
                    }

                    values = fr.ReadLine().Split(delimiters);
                    if (values[0] != "LENGTH")
                    {
                        Trace.TraceWarning(Properties.Resources.WARNING_CALIBRATION_FILE_ROW_LENGTH);
                    }

                    values = fr.ReadLine().Split(delimiters);
                    if (values[0] != "WIDTH")
                    {
                        Trace.TraceWarning(Properties.Resources.WARNING_CALIBRATION_FILE_ROW_WIDTH);
                    }

                    values = fr.ReadLine().Split(delimiters);
                    if (values[0] != "XOFFSET")
                    {
                        Trace.TraceWarning(Properties.Resources.WARNING_CALIBRATION_FILE_ROW_XOFFSET);
                    }

                    values = fr.ReadLine().Split(delimiters);
                    if (values[0] != "YOFFSET")
                    {
                        Trace.TraceWarning(Properties.Resources.WARNING_CALIBRATION_FILE_ROW_YOFFSET);
                    }

                    values = fr.ReadLine().Split(delimiters);
                    if (values[0] != "ZOFFSET")
                    {
                        Trace.TraceWarning(Properties.Resources.WARNING_CALIBRATION_FILE_ROW_ZOFFSET);
                    }

                    // Reading stops at the first failing row, leaving earlier rows for this plate
                    // filled from this file.
                    if (!ReadCoefficientsRow(plateIndex, fr, "COEFFROW1", 0)) return false;
                    if (!ReadCoefficientsRow(plateIndex, fr, "COEFFROW2", 1)) return false;
                    if (!ReadCoefficientsRow(plateIndex, fr, "COEFFROW3", 2)) return false;
                    if (!ReadCoefficientsRow(plateIndex, fr, "COEFFROW4", 3)) return false;
                    if (!ReadCoefficientsRow(plateIndex, fr, "COEFFROW5", 4)) return false;
                    if (!ReadCoefficientsRow(plateIndex, fr, "COEFFROW6", 5)) return false;
                    _coefficientsAvailable = true;
                    Trace.TraceInformation(Properties.Resources.STATUS_CALIBRATION_FILE_READ);
                }
            }
            catch (Exception e)
            {
                Trace.TraceError(string.Format(Properties.Resources.ERROR_READING_CALIBRATION_FILE_2, calibrationFilePath, e.Message));
            }

            return _coefficientsAvailable;
        }

        /// <summary>
        /// Checks a calibration file by loading it into a throwaway instance. No port is opened,
        /// and Dispose only drops references.
        /// </summary>
        public static bool TestCalibrationFile(String calibrationFilePath)
        {
            using (var platform = new AccuPowerPlatform())
            {
                return platform.ReadCalibrationFile(0, calibrationFilePath);
            }
        }
	}
}
