/*
 * Funnels every call into the AMTI force-plate driver through one shared lock and tracks the
 * driver's state in static flags. A caller initialises with InitWait, configures with Setup and
 * SetSampleFrequency, lists the hardware with GetDevices, calls Start, polls GetData and ends with
 * ShutDownWait. The configuration calls stop acquisition first through StopIfRunning. Most driver
 * failures are traced and rethrown as AMTIException. GetData also watches for a start that yields
 * no data and, depending on IsStartFix, IsStopStart and IsStartDataCheck, restarts acquisition,
 * counts the attempt or throws, while a counter limits how many reads are logged after each start
 * or stop.
 */
using System;
using System.Collections.Generic;
using System.Text;


using ELTENOR.Library;
using ELTENOR.Platform;

namespace ELTENOR.AMTIProvider
{
    internal static class AMTIAccess
    {
        /// <summary>
        /// Guards every flag and driver call. Start and GetData release it around sleeps and
        /// restarts so that another thread can run Stop meanwhile.
        /// </summary>
        private static object _locker = new object();
        /// <summary>
        /// Set by the first Init whether or not it succeeded; together with _exists it separates
        /// "never initialised" from "driver DLL missing".
        /// </summary>
        private static bool _init = false;
        /// <summary>
        /// Becomes false only when Init hits DllNotFoundException; most public methods throw at
        /// once while it is false.
        /// </summary>
        private static bool _exists = false;
        /// <summary>
        /// Set by a successful Start and cleared by Stop; GetData returns 0 without touching the
        /// driver while it is false.
        /// </summary>
        private static bool _running = false;
        /// <summary>
        /// Raised by Stop and StopIfRunning and cleared at the beginning of Start, so only a stop
        /// that arrives during the start delay cancels that start.
        /// </summary>
        private static bool _stop = false;
        /// <summary>
        /// When a start yields no data for START_RETRY_PACKET_COUNT reads, GetData restarts
        /// acquisition instead of only counting the attempt.
        /// </summary>
        public static bool IsStartFix { get; set; } = true;// 2021-06-11
        /// <summary>
        /// During such a restart, GetData stops acquisition first and lets the retry honour
        /// StartDelay.
        /// </summary>
        public static bool IsStopStart { get; set; } = true;
        /// <summary>
        /// Makes GetData throw once START_RETRY_ATTEMPT_COUNT attempts have passed without data.
        /// </summary>
        public static bool IsStartDataCheck { get; set; } = true;
        /// <summary>
        /// One-shot flag so that the first read after each Start logs the packet sizes.
        /// </summary>
        private static bool _firstData = false;
        /// <summary>
        /// Number of reads logged since the last reset; 0 means a fresh window, and -1 marks that
        /// the next read opens a new window with a "..." prefix.
        /// </summary>
        private static int _traceData = 0;
        private const int START_RETRY_PACKET_COUNT = 10;
        private const int START_RETRY_ATTEMPT_COUNT = 20;
        private const int TRACE_DATA_COUNT = 30;
        /// <summary>
        /// Countdown of empty reads left before a start counts as failed; -1 disables the check.
        /// Start sets it to 10, and each empty read lowers it until it reaches 0.
        /// </summary>
        private static int _starter = -1;
        /// <summary>
        /// Failed start attempts since the last Start that was not a retry; it is compared with
        /// START_RETRY_ATTEMPT_COUNT.
        /// </summary>
        private static int _startAttempt = 0;
        public static bool IsTraceAllData { get; set; } = false;
        /// <summary>
        /// Milliseconds that Start sleeps before it broadcasts start, when the caller allows a
        /// delay.
        /// </summary>
        public static int StartDelay { get; set; } = 0;
        public static bool IsMetric { get; set; } = false; // 06-663: false = Pounds and INCHES

        public static AMTIScaleEnum Scale { get; set; } = AMTIScaleEnum.Newtons;

        #region private methods

        /// <summary>
        /// Treats the buffer as zero-terminated and decodes the bytes before the first 0 with the
        /// default code page; if no 0 is present, the whole buffer is decoded. For example, three
        /// non-zero bytes followed by 0 give a three-character string.
        /// </summary>
        private static string _ConvertAMTIString(byte[] buffer)
        {
            int index;
            // The empty loop body only advances index to the first zero byte or to the end of the
            // buffer.
            for (index = 0; index < buffer.Length && buffer[index] != 0; index++) ;
            if (index < 1)
            {
                return "";
            }
            return Encoding.Default.GetString(buffer, 0, index);
        }
        #endregion

        #region error handling and tracing

        /// <summary>
        /// All tracing goes to the shared platform trace source; each helper below prefixes the
        /// managed thread id so that interleaved calls from several threads can be told apart.
        /// </summary>
        public static TraceSource Trace { get { return PlatformTrace.Source; } }
        internal static int ThreadID { get { return System.Threading.Thread.CurrentThread.ManagedThreadId; } }
        private static void TracePre(string msg) { Trace.TraceVerbose(string.Format("AMTI Access ({0}): {1}", ThreadID, msg)); }

        private static void TraceMethod(string fn, string val = "")
        {
            Trace.TraceVerbose(string.Format("AMTI Method ({0}): {1}({2})", ThreadID, fn, val));
        }

        private static void TraceResult(string fn, string val)
        {
            Trace.TraceVerbose(string.Format("AMTI Result ({0}): {1} = {2}", ThreadID, fn, val));
        }

        internal static void TraceException(string msg, Exception ex)
        {
            Trace.TraceVerbose(string.Format("AMTI Exception ({0}): {1} - ", ThreadID, msg) + ex.Message);
        }
        #endregion

        #region AMTI access methods

        /// <summary>
        /// Reads the driver version under the lock without checking _init or _exists; any failure,
        /// a missing DLL included, becomes an AMTIException.
        /// </summary>
        public static int GetVersion()
        {
            lock (_locker)
            {
                TracePre("Get Version");
                try
                {
                    TraceMethod("fmDLLGetVersionID");
                    int version = AMTIMethods.fmDLLGetVersionID();
                    TraceResult("fmDLLGetVersionID", version.ToString());
                    return version;
                }
                catch (Exception ex)
                {
                    TraceException("Version", ex);
                    throw new AMTIException(ex, "AMTI version failed - " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Resets DeviceCount so that GetDevices must run again, and stops any acquisition while
        /// ignoring its errors before it calls fmDLLInit.
        /// </summary>
        private static void Init()
        {
            lock (_locker)
            {
                TracePre("Init");
                DeviceCount = 0;
                // Once a first Init has found the DLL missing, later calls fail at once and do not
                // try to load it again.
                if (_init && !_exists)
                    throw new AMTIException("AMTI driver DLL not loaded");
                try
                {
                    StopIfRunning(true);
                    TraceMethod("fmDLLInit");
                    AMTIMethods.fmDLLInit();
                }
                catch (Exception ex)
                {
                    TraceException("Init", ex);
                    // Only a missing DLL marks the driver absent; any other exception leaves
                    // _exists true, so later calls still reach the driver.
                    _exists = !(ex is DllNotFoundException);
                    _init = true;
                    if (!_exists)
                        throw new AMTIException("AMTI driver DLL failed to load");
                    throw new AMTIException(ex, "AMTI initialisation failed - " + ex.Message);
                }
                TracePre("Init Accepted");
                // 2021-07-06: this may have "kept" another thread if called from within a lock
                if (_init)
                    return;
                _exists = true;
                _init = true;
            }
        }

        /// <summary>
        /// Reports complete when the driver was never initialised or is missing, so a poll loop
        /// does not wait on a driver that cannot answer; otherwise a positive driver result means
        /// the device init has finished.
        /// </summary>
        private static bool IsInitComplete()
        {
            lock (_locker)
            {
                if (!_init || !_exists)
                    return true;
                TraceMethod("fmDLLIsDeviceInitComplete");
                return AMTIMethods.fmDLLIsDeviceInitComplete() > 0;
            }
        }

        /// <summary>
        /// Polls up to 100 times with 100 ms sleeps, about 10 seconds in all, outside the lock so
        /// that other threads can use the driver between polls.
        /// </summary>
        public static void InitWait()
        {
            Init();
            TracePre("Init Wait");
            int max = 100;
            while (max-- > 0)
            {
                if (IsInitComplete())
                {
                    TracePre("Init Complete");
                    return;
                }
                System.Threading.Thread.Sleep(100);
            }
            TracePre("Init Timeout");
            throw new AMTIException("AMTI initialisation failed - timeout while waiting for completion");
        }

        /// <summary>
        /// Returns false when there is nothing to shut down, which tells ShutDownWait to skip
        /// waiting; otherwise it stops acquisition while ignoring errors before it calls
        /// fmDLLShutDown.
        /// </summary>
        private static bool ShutDown()
        {
            lock (_locker)
            {
                if (!_init)
                {
                    TracePre("Shutdown Not Required - Never Initialised");
                    return false;
                }
                if (!_exists)
                {
                    TracePre("Shutdown Not Required - Failed To Initialise");
                    return false;
                }
                TracePre("Shutdown");
                DeviceCount = 0;
                try
                {
                    StopIfRunning(true);
                    TraceMethod("fmDLLShutDown");
                    AMTIMethods.fmDLLShutDown();
                }
                catch (Exception ex)
                {
                    TraceException("Shutdown", ex);
                    throw new AMTIException(ex, "AMTI shutdown failed - " + ex.Message);
                }
                TracePre("Shutdown Accepted");
                return true;
            }
        }

        /// <summary>
        /// Follows IsInitComplete: reports done when the driver was never initialised or is
        /// missing, otherwise asks the driver.
        /// </summary>
        private static bool IsShutDownComplete()
        {
            lock (_locker)
            {
                if (!_init || !_exists)
                    return true;
                TraceMethod("fmIsDLLShutDown");
                return AMTIMethods.fmIsDLLShutDown() > 0;
            }
        }

        /// <summary>
        /// Waits like InitWait, up to 100 polls of 100 ms, and throws on timeout; it returns at
        /// once when ShutDown did nothing.
        /// </summary>
        public static void ShutDownWait()
        {
            if (!ShutDown())
                return;
            TracePre("Shutdown Wait");
            int max = 100;
            while (max-- > 0)
            {
                if (IsShutDownComplete())
                {
                    TracePre("Shutdown Complete");
                    return;
                }
                System.Threading.Thread.Sleep(100);
            }
            TracePre("Shutdown Timeout");
            throw new AMTIException("AMTI shutdown failed - timeout while waiting for completion");
        }

        /// <summary>
        /// Needs the driver loaded. It stops acquisition, then sends packet size, data-ready
        /// messages, data format, run mode and genlock in this order, with the run mode taken from
        /// IsMetric.
        /// </summary>
        public static void Setup()
        {
            lock (_locker)
            {
                TracePre("Setup");
                DeviceCount = 0;
                if (!_exists)
                    throw new AMTIException("AMTI setup failed - driver DLL not loaded");
                try
                {
                    StopIfRunning(true);
                    TraceMethod("fmDLLSetUSBPacketSize", "512");
                    AMTIMethods.fmDLLSetUSBPacketSize(512);
                    TraceMethod("fmDLLPostDataReadyMessages", "0");
                    AMTIMethods.fmDLLPostDataReadyMessages(0);
                    TraceMethod("fmDLLSetDataFormat", "1");
                    AMTIMethods.fmDLLSetDataFormat(1);
                    int runMode = (IsMetric ? 1 : 3);
                    TraceMethod("fmBroadcastRunMode", runMode.ToString());
                    AMTIMethods.fmBroadcastRunMode(runMode);
                    TraceMethod("fmBroadcastGenlock", "0");
                    AMTIMethods.fmBroadcastGenlock(0);
                }
                catch (Exception ex)
                {
                    TraceException("Setup", ex);
                    throw new AMTIException(ex, "AMTI setup failed - " + ex.Message);
                }
                TracePre("Setup OK");
            }
        }

        /// <summary>
        /// Set only when a GetDevices call finishes; Init, ShutDown, Setup and the start of
        /// GetDevices reset it to 0, so it stays 0 if enumeration throws.
        /// </summary>
        public static int DeviceCount { get; private set; } = 0;
        /// <summary>
        /// For each driver index the device is selected first, and every following property read
        /// applies to that selection, so the select call must come before the reads. Acquisition is
        /// not stopped here.
        /// </summary>
        public static List<AMTIDevice> GetDevices()
        {
            lock (_locker)
            {
                TracePre("Get Devices");
                DeviceCount = 0;
                if (!_exists)
                    throw new AMTIException("AMTI get devices failed - driver DLL not loaded");
                try
                {
                    TraceMethod("fmDLLGetDeviceCount");
                    int count = AMTIMethods.fmDLLGetDeviceCount();
                    List<AMTIDevice> ret = new List<AMTIDevice>();
                    // A zero or negative count returns an empty list and leaves DeviceCount at 0.
                    if (count < 1)
                    {
                        TracePre("Get Devices Complete (0)");
                        return ret;
                    }
                    for (int index = 0; index < count; index++)
                    {
                        TraceMethod("fmDLLSelectDeviceIndex", index.ToString());
                        AMTIMethods.fmDLLSelectDeviceIndex(index);

                        TraceMethod("fmGetProductType");
                        AMTIProductType productType = (AMTIProductType)AMTIMethods.fmGetProductType();
                        TraceResult("fmGetProductType", productType.ToString());

                        // Each field gets a new zero-filled buffer, so a terminator follows a
                        // shorter string and no bytes from the previous field remain.
                        byte[] buffer = new byte[16];
                        TraceMethod("fmGetAmplifierModelNumber");
                        AMTIMethods.fmGetAmplifierModelNumber(buffer);
                        string amplifierModelNumber = _ConvertAMTIString(buffer);
                        TraceResult("fmGetAmplifierModelNumber", amplifierModelNumber);

                        buffer = new byte[16];
                        TraceMethod("fmGetAmplifierSerialNumber");
                        AMTIMethods.fmGetAmplifierSerialNumber(buffer);
                        string amplifierSerialNumber = _ConvertAMTIString(buffer);
                        TraceResult("fmGetAmplifierSerialNumber", amplifierSerialNumber);

                        buffer = new byte[16];
                        TraceMethod("fmGetAmplifierFirmwareVersion");
                        AMTIMethods.fmGetAmplifierFirmwareVersion(buffer);
                        string amplifierFirmwareVersion = _ConvertAMTIString(buffer);
                        TraceResult("fmGetAmplifierFirmwareVersion", amplifierFirmwareVersion);

                        buffer = new byte[12];
                        TraceMethod("fmGetAmplifierDate");
                        AMTIMethods.fmGetAmplifierDate(buffer);
                        string amplifierDate = _ConvertAMTIString(buffer);
                        TraceResult("fmGetAmplifierDate", amplifierDate);

                        float[] sensitivities = new float[6];
                        TraceMethod("fmGetDACSensitivities");
                        AMTIMethods.fmGetDACSensitivities(sensitivities);
                        TraceResult("fmGetDACSensitivities", string.Join(", ", sensitivities));

                        buffer = new byte[28];
                        TraceMethod("fmGetPlatformModelNumber");
                        AMTIMethods.fmGetPlatformModelNumber(buffer);
                        string platformModelNumber = _ConvertAMTIString(buffer);
                        TraceResult("fmGetPlatformModelNumber", platformModelNumber);

                        buffer = new byte[16];
                        TraceMethod("fmGetPlatformSerialNumber");
                        AMTIMethods.fmGetPlatformSerialNumber(buffer);
                        string platformSerialNumber = _ConvertAMTIString(buffer);
                        TraceResult("fmGetPlatformSerialNumber", platformSerialNumber);

                        buffer = new byte[12];
                        TraceMethod("fmGetPlatformDate");
                        AMTIMethods.fmGetPlatformDate(buffer);
                        string platformDate = _ConvertAMTIString(buffer);
                        TraceResult("fmGetPlatformDate", platformDate);

                        byte[] length = new byte[16];
                        byte[] width = new byte[16];
                        TraceMethod("fmGetPlatformLengthAndWidth");
                        AMTIMethods.fmGetPlatformLengthAndWidth(length, width);
                        string platformLengthString = _ConvertAMTIString(length);
                        string platformWidthString = _ConvertAMTIString(width);
                        TraceResult("fmGetPlatformLengthAndWidth", platformLengthString + ", " + platformWidthString);
                        double platformLength, platformWidth;
                        // A length or width that does not parse under the current culture becomes
                        // 0, because TryParse sets its out value to 0 on failure.
                        double.TryParse(platformLengthString, out platformLength);
                        double.TryParse(platformWidthString, out platformWidth);

                        TraceMethod("fmGetPlatformRotation");
                        float platformRotation = AMTIMethods.fmGetPlatformRotation();
                        TraceResult("fmGetPlatformRotation", platformRotation.ToString());

                        float[] offsets = new float[3];
                        TraceMethod("fmGetPlatformXYZOffsets");
                        AMTIMethods.fmGetPlatformXYZOffsets(offsets);
                        TraceResult("fmGetPlatformXYZOffsets", string.Join(", ", offsets));
                        TracePre(string.Format("Get Devices {0}: AMPLIFIER ({1}, {2}, {3}, {4}, {5}, {6})", index, productType, amplifierModelNumber, amplifierSerialNumber, amplifierFirmwareVersion, amplifierDate, string.Join(", ", sensitivities)));
                        TracePre(string.Format("Get Devices {0}: PLATFORM ({1}, {2}, {3}, {4}, {5}, {6}, {7})", index, platformModelNumber, platformSerialNumber, platformDate, platformLength, platformWidth, platformRotation, string.Join(", ", offsets)));
                        // The driver index is stored with each device next to the values read
                        // above.
                        ret.Add(new AMTIDevice(index, productType, amplifierModelNumber, amplifierSerialNumber, amplifierFirmwareVersion, amplifierDate, sensitivities, platformModelNumber, platformSerialNumber, platformDate, platformLength, platformWidth, platformRotation, offsets));
                    }
                    DeviceCount = ret.Count;
                    TracePre(string.Format("Get Devices OK ({0})", DeviceCount));
                    return ret;
                }
                catch (Exception ex)
                {
                    TraceException("Get Devices", ex);
                    throw new AMTIException(ex, "AMTI get devices failed - " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Stops acquisition before it changes the rate and does not restart it, so the caller must
        /// call Start again.
        /// </summary>
        public static void SetSampleFrequency(int sampleFrequency)
        {
            lock (_locker)
            {
                TracePre(string.Format("Set Sample Frequency ({0})", sampleFrequency));
                if (!_exists)
                    throw new AMTIException("AMTI sample frequency failed - driver DLL not loaded");
                try
                {
                    StopIfRunning(true);
                    TraceMethod("fmBroadcastAcquisitionRate", sampleFrequency.ToString());
                    AMTIMethods.fmBroadcastAcquisitionRate(sampleFrequency);
                }
                catch (Exception ex)
                {
                    TraceException("Set Sample Frequency", ex);
                    throw new AMTIException(ex, "AMTI sample frequency failed - " + ex.Message);
                }
                TracePre(string.Format("Set Sample Frequency OK ({0})", sampleFrequency));
            }
        }

        /// <summary>
        /// Does not stop acquisition. On success TraceDataStart reopens logging, so the reads that
        /// follow the zero are visible in the trace.
        /// </summary>
        public static void Zero()
        {
            lock (_locker)
            {
                TracePre("Zero");
                if (!_exists)
                    throw new AMTIException("AMTI zero failed - driver DLL not loaded");
                try
                {
                    TraceMethod("fmBroadcastZero");
                    AMTIMethods.fmBroadcastZero();
                }
                catch (Exception ex)
                {
                    TraceException("Zero", ex);
                    throw new AMTIException(ex, "AMTI zero failed - " + ex.Message);
                }
                TracePre("Zero OK");
                TraceDataStart();
            }
        }

        /// <summary>
        /// Works in two locked sections with an optional sleep between them, so Stop can run on
        /// another thread during the delay. GetData passes isRetry=true for restarts, and
        /// allowDelay=false skips StartDelay.
        /// </summary>
        public static void Start(bool isRetry = false, bool allowDelay = true)
        { 
                lock (_locker)
                {
                    // Label only: a running or retrying start logs "ANOTHER ATTEMPT" when the
                    // countdown has reached 0, else "ALREADY STARTED".
                    TracePre(_running | isRetry ? _starter == 0 ? "Start - ANOTHER ATTEMPT" : "Start - ALREADY STARTED" : "Start");
                    if (!_exists)
                        throw new AMTIException("AMTI start failed - driver DLL not loaded");
                    _stop = false;
                }
                // The delay is read once, so a change to StartDelay during the sleep does not
                // affect this start.
                int delay = StartDelay; // 2021-07-07
                if (allowDelay && delay > 0)
                {
                    TracePre($"Start Delay Active ({delay})");
                    System.Threading.Thread.Sleep(delay);
                    TracePre($"Start Delay Complete ({delay})");
                }
                lock (_locker)
                {
                    // Stop sets _stop, and the first section cleared it, so a true value here
                    // means a stop came while this thread slept.
                    if (_stop) // deal with Stop having been called during start delay
                    {
                        TracePre("Start Cancelled - Stopped during delay");
                        return;
                    }
                    try
                    {
                        TraceMethod("fmBroadcastStart");
                        AMTIMethods.fmBroadcastStart();
                    }
                    catch (Exception ex)
                    {
                        TraceException("Start", ex);
                        throw new AMTIException(ex, "AMTI start failed - " + ex.Message);
                    }
                    _running = true;
                    _firstData = true;
                    // Resets the log window unless this is a retry whose counter is 0 or the -1
                    // marker, so the watchdog's pending "..." marker survives the restart.
                    if (!isRetry || _traceData > 0)
                        _traceData = 0;
                    // Arms the no-data countdown of 10 reads. A fresh start clears the attempt
                    // count, while a retry adds one; with both checks off the watchdog is
                    // disabled.
                    if (IsStartFix || IsStartDataCheck)
                    {
                        _starter = START_RETRY_PACKET_COUNT;
                        if (isRetry)
                            _startAttempt++;
                        else
                            _startAttempt = 0;
                    }
                    else
                    {
                        _starter = -1;
                        _startAttempt = 0;
                    }
                    TracePre("Start OK");
                }
        }

        /// <summary>
        /// Runs TraceDataStart and sets _stop even when not running, so a delayed Start in progress
        /// is cancelled. _running is cleared before the driver call, so a failed stop still leaves
        /// the state stopped.
        /// </summary>
        private static void Stop(bool isRetry = false)
        {
            lock (_locker)
            {
                TraceDataStart();
                _stop = true;// 2021-07-07 deal with Stop having been called during start delay
                if (!_running)
                {
                    TracePre("Stop Not Required - Already Stopped");
                    return;
                }
                TracePre(isRetry ? "Stop - RETRY" : "Stop");
                _running = false;
                if (!_exists)
                    throw new AMTIException("AMTI stop failed - driver DLL not loaded");
                try
                {
                    TraceMethod("fmBroadcastStop");
                    AMTIMethods.fmBroadcastStop();
                }
                catch (Exception ex)
                {
                    TraceException("Stop", ex);
                    throw new AMTIException(ex, "AMTI stop failed - " + ex.Message);
                }
                TracePre("Stop OK");
            }
        }

        // 2021-07-06
        // Stop currently runs, but possibly on a different thread....
        // If user tries to activate the app, or refreshes, tries to start the amti, trouble ensues.
        public static void StopIfRunning(bool ignoreErrors = false)
        {
            // Raises _stop under the lock first, so a Start sleeping through its delay gives up
            // even when acquisition never began; with ignoreErrors any exception from Stop is
            // dropped.
            lock (_locker) // 2021-07-07
            {
                _stop = true;
            }
            if (!_running)
                return;
            if (ignoreErrors)
            {
                try
                {
                    Stop();
                }
                catch (Exception)
                {
                }
            }
            else
                Stop(); 
        }

        // 2021-06-09 - disable the plate if data
        // stops.
        // Stop and Start
        // IsStartFix = True
        // IsStopStart = True
        // IsStartDataCheck = True
        public static int GetData(float[] packet)
        {
            // Copies up to packet.Length floats into packet and returns the driver's count n, or 0
            // while stopped. The byte size is 4 per float, so 8 floats give 32 bytes. A logged
            // read with n>0 reads indices 0 to 3 and 7, so the packet then needs at least 8
            // floats.
            lock (_locker)
            {
                if (!_exists)
                    throw new AMTIException("AMTI get data failed - driver DLL not loaded");
                if (!_running)
                    return 0;
                try
                {
                    int packetBytes = packet.Length * 4;
                    int n = AMTIMethods.fmDLLGetTheFloatDataLBVStyle(packet, packetBytes);
                    if (_firstData)
                    {
                        TracePre(string.Format("Get Data - Devices ({0}), Floats ({1}), Bytes ({2}), Size ({3})", DeviceCount, packet.Length, packet.Length * 4, packetBytes)); 
                        _firstData = false;
                    }
                    // After TraceDataStart set -1, this read steps the counter to 0 and the
                    // increment below makes it 1, so it logs with a "..." prefix and opens a new
                    // window.
                    bool startEvent = (_traceData < 0);
                    if (startEvent)
                        _traceData++;
                    // Logs every read when IsTraceAllData is set, otherwise only reads 1 to 30 of
                    // the window; the 30th ends with "..." to show the trace stops there.
                    if (IsTraceAllData || ++_traceData <= TRACE_DATA_COUNT)
                    {
                        bool stopEvent = _traceData == TRACE_DATA_COUNT;
                        if (n > 0)
                            TracePre(string.Format("{0}Get Data ({1}), Time ({2}), Trigger ({3}), X ({4}), Y ({5}), Z ({6}){7}", startEvent ? "..." : "", n, packet[0], packet[7], packet[1], packet[2], packet[3], stopEvent ? "..." : ""));
                        else
                            TracePre(string.Format("{0}Get Data ({1}){2}", startEvent ? "..." : "", n, stopEvent ? "..." : ""));
                    }
                    bool doRetry = false;
                    // Any read with data disarms the watchdog for good; each empty read before
                    // that counts down, so 10 empty reads after a start reach 0.
                    if (_starter >= 0)
                    {
                        _starter = n > 0 ? -1 : _starter - 1;
                        if (_starter == 0)
                        {
                            TraceDataStart();
                            // With START_RETRY_ATTEMPT_COUNT at 20, the 21st time the countdown
                            // runs out throws instead of retrying.
                            if (IsStartDataCheck && _startAttempt >= START_RETRY_ATTEMPT_COUNT)
                                throw new AMTIException($"No data received after {START_RETRY_PACKET_COUNT * 20} packet requests");
                            // IsStartFix asks for a real restart below; without it the countdown
                            // is only re-armed and the attempt counted.
                            if (IsStartFix)
                                doRetry = true;
                            else
                            {
                                _starter = START_RETRY_PACKET_COUNT;
                                _startAttempt++;
                            }
                                
                        }
                    }
                    if (!doRetry || n > 0)
                        return n;
                }
                catch (Exception ex)
                {
                    TraceException("Get Data", ex);
                    throw new AMTIException(ex, "AMTI get data failed - " + ex.Message);
                }
            }
            // The restart runs outside the lock because Start can sleep; its errors are passed on
            // to the caller, otherwise this read returns 0.
            try
            {
                // Stop(true) only changes the log label. The retry may sleep for StartDelay only
                // when it stopped first.
                if (IsStopStart)
                    Stop(true);
                Start(true, IsStopStart);
            }
            catch (Exception ex)
            {
                TraceException("Get Data Restart", ex);
                throw;
            }
            return 0;
        }

        #endregion

        // 2021-07-07
        // Trace all data if true
        // Else, just enough data to get
        // ...Get Data...
        public static void TraceDataStart()
        {
            // Run when a stop, zero or failed start ends a logging window. It does nothing while
            // all data is traced or before any read was logged. Fewer than 30 logged reads reset
            // the counter to 0 for a new plain window; a full window sets -1 so the next read
            // starts a new window marked "...".
            lock (_locker)
            {
                if (IsTraceAllData || _traceData <= 0)
                    return;
                if (_traceData < TRACE_DATA_COUNT) // 2021-07-10
                {
                    _traceData = 0;
                    return;
                }
                _traceData = -1;
            }
        }
    }
}
