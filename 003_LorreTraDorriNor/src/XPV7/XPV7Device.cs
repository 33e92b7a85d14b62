using System;
using System.Collections.Generic;
using LorreTra.DorriNor.FTD2XX;
using ELTENOR.Library;

namespace LorreTra.DorriNor.XPV7
{
  /// <summary>
  /// Wraps one FTDI device as an XPV7 sensor: identity and calibration are read in Initialise,
  /// samples are polled by a timer and decoded on demand by PopSamples.
  /// </summary>
  public class XPV7Device
  {
    private const string CMD_GET_INFO         = "VO"; 
    private const string CMD_GET_ADC_SETTINGS = "VH";
    private const string CMD_SET_ADC_OFFSET   = "O#";
    private const string CMD_SET_ADC_GAIN     = "G#";
    private const string CMD_SET_ADC_SAMPLES  = "RA";
    private const string CMD_SET_ADC_AVE      = "AA";
    /// <summary>
    /// Two commands separated by a carriage return, sent in a single write.
    /// </summary>
    private const string CMD_START_SAMPLING   = "U2\rU1";
    private const string CMD_STOP_SAMPLING    = "U0";

    private static TraceSource Trace { get; } = TraceSource.GetCreate("LorreTra.DorriNor");


    private IFTD2XXDevice _ftdDevice;
    private System.Timers.Timer _sampleTimer;
    /// <summary>
    /// Volatile because the timer callback runs on a thread-pool thread and checks these flags
    /// without a lock.
    /// </summary>
    private volatile bool _sampleTimerActive;
    private volatile bool _readDataBufferEmpty = true;
    private string _readDataBuffer;
    private readonly object _readDataBufferLocker = new object();

    public XPV7Info       Info { get; private set; }
    public string         DeviceId => Info == null ? null : Info.ModelNo + '-' + Info.SerialNo;
    public XPV7ADCSettings Settings { get; private set; }
    public bool           IsSampling { get; private set; }

    /// <summary>
    /// Returns false when the FTDI native library cannot be loaded, so callers can test before
    /// FindDevices.
    /// </summary>
    public static bool CheckForDrivers()
    {
      try
      {
        // The following will throw DllNotFoundExceptions if the drivers can't be found
        var x = new FTD2XX_NET.FTDI();
      }
      catch (Exception)
      {
        return false;
      }
      return true;
    }

    public static List<XPV7Device> FindDevices()
    {
      var ftdDevices = FTD2XXDevice.FindDevices();
      var retDevices = new List<XPV7Device>();
      foreach (var dev in ftdDevices)
      {
        var xpv7Dev = CreateXPV7Device(dev);
        if (xpv7Dev != null)
          retDevices.Add(xpv7Dev);
      }
      return retDevices;
    }

    /// <summary>
    /// Any failure to open or parse is swallowed and reported as null, so FindDevices silently
    /// skips non-XPV7 FTDI devices.
    /// </summary>
    public static XPV7Device CreateXPV7Device(IFTD2XXDevice ftdDevice)
    {
      // Returns null if the specified ftdDevice can't be communicate with as an XPV7 device
      try
      {
        var r = new XPV7Device(ftdDevice);
        r.Initialise();
        return r;
      }
      catch (Exception)
      {
        return null;
      }
    }

    public XPV7Device(IFTD2XXDevice ftdDevice)
    {
      _ftdDevice = ftdDevice ?? throw new ArgumentNullException("ftdDevice");
    }

    /// <summary>
    /// Builds an instance from stored responses with no device attached; Initialise, StartSampling
    /// and StopSampling would fail on it.
    /// </summary>
    private XPV7Device(string voResponse, string vhResponse)
    {
      _ftdDevice = null;
      Info      = new XPV7Info(voResponse);
      Settings  = new XPV7ADCSettings(vhResponse);
    }


    /// <summary>Initialise the device by gathering all settings</summary>
    public void Initialise()
    {
      if (IsSampling)
        throw new InvalidOperationException("Device is currently sampling");
      try
      {
        _ftdDevice.Open();

        // The first time it is used after a power cycle the device returns the response to this command
        _ftdDevice.SendCommand(CMD_STOP_SAMPLING + '\r');
        // Discards that stale response, up to 10 KB within 300 ms, so it is not mistaken for the
        // VO reply.
        _ftdDevice.ReadResponse(10*1024, 300);

        // Cleanup drops DTR and closes the port; the device is then reopened for the real queries.
        Cleanup();
        _OpenDevice();       // Opening a second time...

        string voResponse = _SendAndReceiveCommand(CMD_GET_INFO, 250);
        Info = new XPV7Info(voResponse);

        string vhResponse = _SendAndReceiveCommand(CMD_GET_ADC_SETTINGS, 250);
        Settings = new XPV7ADCSettings(vhResponse);
      }
      catch (Exception ex)
      {
        Trace.TraceError("Unable to initialise as XPV7 device - " + ex.Message);
        throw new XPV7Exception(ex, "Unable to initialise as XPV7 device - {0}", ex.Message);
      }
      finally
      {
        // Always closes, so after Initialise the device is closed until StartSampling reopens it.
        _ftdDevice.Close();
      }
    }

    /// <summary>
    /// Start the device sampling - device is opened but not set to sample mode until start is called. 
    /// Device is left open until Stop is called.
    /// </summary>
    /// <param name="samplingFrequency">3..1000 leave zero unless supported by device</param>
    public void StartSampling(int samplingFrequency = 0)
    {
      if (IsSampling)
        return;

      // Open and change to sample mode
      Trace.TraceInformation("Opening and sending Start Command");
      _OpenDevice();
      _ftdDevice.SendCommand(CMD_START_SAMPLING + '\r');
      // Any non-empty reply counts as success unless it begins with "Err"; its content seeds the
      // frame buffer.
      string startResponse = _ftdDevice.ReadResponse(128);
      if (string.IsNullOrWhiteSpace(startResponse))
      {
        _ftdDevice.Close();
        throw new XPV7Exception("Start sampling failed - no data received");
      }

      string y;
      if (_IsResponseError(startResponse, out y))
      {
        _ftdDevice.Close();
        throw new XPV7Exception("Start sampling failed - received IxtaLin error response " + y);
      }

      // the first token in a frame starts with ---# so prepend a '-' so can locate this as the 1st frame token in the buffer
      _readDataBuffer = '-' + startResponse;
      // Marked empty so PopSamples returns nothing until the timer has appended fresh data.
      _readDataBufferEmpty = true;

      // Create the timer with a 10ms interval (sample at 100Hz)
      _sampleTimer = new System.Timers.Timer();
      _sampleTimer.Elapsed += _OnSampleTimerElapsed;
      // One-shot timer restarted at the end of each callback, so reads never overlap even when a
      // read takes longer than 10 ms.
      _sampleTimer.AutoReset = false;
      _sampleTimer.Interval = 10;
      _sampleTimerActive = true;
      _sampleTimer.Start();

      IsSampling = true;
    }

    /// <summary>Stop sampling and leave device closed</summary>
    public void StopSampling(bool cleanUp = false)
    {
      // Stop sampling
      if (!IsSampling)
        return;
      // Cleared first so a callback already running will not restart the timer after it is
      // disposed.
      _sampleTimerActive = false;
      // Same lock as the timer read, so the port is not closed in the middle of a ReadResponse.
      lock (_ftdDevice)
      {
        if (_ftdDevice.IsOpen)
        {
          Trace.TraceInformation("Sending Stop Command and closing");
          _ftdDevice.SendCommand(CMD_STOP_SAMPLING + '\r');
          if (cleanUp)
            _ftdDevice.Cleanup();
          else
            _ftdDevice.Close();
        }
      }
      _sampleTimer?.Stop();
      _sampleTimer?.Dispose();
      _sampleTimer = null;
      IsSampling = false;
    }

    public void Cleanup()
    {
      _ftdDevice?.Cleanup();
    }

    /// <summary>
    /// Detects "Err,&lt;text&gt;" and returns the text up to the first carriage return; with no
    /// usable comma the text is "unknown".
    /// </summary>
    private bool _IsResponseError(string rxData, out string errStr)
    {
      // Response error is of form "Err,<error string>"
      if (rxData.StartsWith("Err"))
      {
        int commaIdx = rxData.IndexOf(',');
        if (commaIdx > 0 && commaIdx < rxData.Length - 1)
        {
          int enterIdx = rxData.IndexOf('\r', commaIdx);
          if (enterIdx < 0)
            enterIdx = rxData.Length;
          errStr = rxData.Substring(commaIdx + 1, enterIdx - commaIdx - 1);
        }
        else
        {
          errStr = "unknown";
        }
        return true;
      }
      else
      {
        errStr = "";
      }
      return false;
    }

    private void _OnSampleTimerElapsed(object source, System.Timers.ElapsedEventArgs e)
    {
      if (!_sampleTimerActive)
        return;
      try
      {
        // Read any available data
        string addRxData;
        lock (_ftdDevice)    // Ensure we don't close the device while doing a read
        {
          addRxData = _ftdDevice.ReadResponse(4096);
          // Logs every poll at error level; with a 10 ms interval this is about 100 entries per
          // second.
          Trace.TraceError(string.Format("XPV7 read {0} bytes", addRxData?.Length ?? -1));
        }
        if (addRxData?.Length > 0)
          lock (_readDataBufferLocker)
          {
            // Appended under the buffer lock because PopSamples splits and trims the same string
            // from another thread.
            _readDataBuffer += addRxData;
            _readDataBufferEmpty = false;
          }
      }
      catch (Exception ex)
      {
        Trace.TraceError("Exception during XPV7 sample read - " + ex.Message);
      }

      // Re-schedule the timer unless sample stop is requested.
      if (_sampleTimerActive)
        _sampleTimer?.Start();
    }

    /// <summary>
    /// Retrieve all available samples, consumes the read buffer as samples are retrieved.
    /// </summary>
    /// <returns>List of samples. Each sample is an ushort[] of 8 values.</returns>
    public List<ushort[]> PopSamples()
    {
      // Returns null both when no new data has arrived and when no complete frame is yet buffered.
      var frameTokens = XPV7Utils.SplitFrameData(_PopReadDataBuffer());
      if (frameTokens == null || frameTokens.Count == 0)
        return null;
      var r = new List<ushort[]>();
      foreach (var ft in frameTokens)
      {
        var fd = XPV7Utils.DecodeFrame(ft);
        if (fd != null)
          r.Add(fd);
      }
      return r;
    }
      
    /// <summary>
    /// Opens, closes and reopens, then drains up to 10 KB for 300 ms; already-open devices are left
    /// untouched.
    /// </summary>
    private void _OpenDevice()
    {
      if (_ftdDevice.IsOpen)
        return;
      _ftdDevice.Open();
      _ftdDevice.Close();
      _ftdDevice.Open();
      // Attempt to drain because some response is typically waiting when re-opened
      _ftdDevice.ReadResponse(10*1024, 300);
    }

    private string _PopReadDataBuffer()
    {
      // Read outside the lock as a cheap early exit; a race only delays samples to the next call.
      if (_readDataBufferEmpty)
        return null;
      string r;
      lock (_readDataBufferLocker)
      {
        // Drain the buffer of all but the LAST frame - this is the frame that is always in-process
        int lastFrameIdx = _readDataBuffer.LastIndexOf(XPV7Utils.FRAME_LEADER);
        // Index 0 means only the in-progress frame is held, so nothing is complete yet.
        if (lastFrameIdx <= 0)
          return null;
        r = _readDataBuffer.Remove(lastFrameIdx);
        _readDataBuffer = _readDataBuffer.Substring(lastFrameIdx);
        _readDataBufferEmpty = true;
      }
      Trace.TraceInformation("Popped frame " + r);
      return r;
    }

    private string _SendAndReceiveCommand(string cmd, uint maxBytes)
    {
      Trace.TraceInformation("Sending command " + cmd);
      string rxStr;
      int errCount = 0;
      // Retries while the reply starts with "Err", up to 6 sends in total; the last reply,
      // possibly an error, is returned.
      do
      {
        lock (_ftdDevice)
        {
          _ftdDevice.SendCommand(cmd + '\r');
          rxStr = _ftdDevice.ReadResponse(maxBytes);
        }
        Trace.TraceInformation(string.Format("Received {0} bytes response:\n{1}", rxStr.Length, rxStr));
        if (!rxStr.StartsWith("Err"))
          break;
      } while (errCount++ < 5);

      return rxStr;
    }

    public override string ToString()
    {
      return String.Format("XPV7 Device, Serial {0}, Sample Frequency {1}Hz", Info.SerialNo, Settings.SampleFrequency);
    }
  }     // Class XPV7Device
}       // Namespace LorreTra.DorriNor.XPV7
