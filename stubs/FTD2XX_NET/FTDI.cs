// Stand-in for FTDI's FTD2XX_NET wrapper of the D2XX USB driver, holding only the members that
// LorreTra.DorriNor calls. It stands for one attached XPV7 sensor: the sensor answers the ASCII
// commands VO (identity) and VH (ADC settings), starts streaming on U1 and stops on U0. While
// streaming it sends SampleFrequency frames a second, each "---#" and eight "&Hxxxx" values
// separated by commas (the format XPV7Utils.DecodeFrame reads), ending in a carriage return; the
// first frame after U1 comes one '-' short, as XPV7Device.StartSampling expects.
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace FTD2XX_NET
{
  public class FTDI
  {
    public enum FT_STATUS
    {
      FT_OK = 0,
      FT_DEVICE_NOT_FOUND = 2,
      FT_DEVICE_NOT_OPENED = 3,
    }

    public enum FT_DEVICE
    {
      FT_DEVICE_232R = 5,
    }

    public static class FT_FLOW_CONTROL
    {
      public const ushort FT_FLOW_RTS_CTS = 0x0100;
    }

    public static class FT_PURGE
    {
      public const byte FT_PURGE_RX = 0x01;
      public const byte FT_PURGE_TX = 0x02;
    }

    public class FT_DEVICE_INFO_NODE
    {
      public uint Flags;
      public FT_DEVICE Type;
      public uint ID;
      public uint LocId;
      public string SerialNumber;
      public string Description;
    }

    /// <summary>The stand-in sensor's identity (VO) and ADC settings (VH) replies.</summary>
    public const string VO_RESPONSE = "1,Stand-in,XPV7,XPV7,1.00,00001,0,0,0,0,0,0,0";
    public const string VH_RESPONSE = "0,1,0,1,0,1,0,1,1000,1";
    public const int SampleFrequency = 1000;

    /// <summary>
    /// The eight values every frame carries (channels 1 to 4 are the vertical load cells); set it
    /// to put a load on the stand-in sensor.
    /// </summary>
    public static ushort[] SensorValues { get; set; } = { 7000, 7000, 7000, 7000, 0, 0, 28000, 0 };

    private static readonly object _sensorLock = new object();
    private static readonly StringBuilder _rxBuffer = new StringBuilder();
    private static readonly Stopwatch _streamClock = new Stopwatch();
    private static bool _streaming;
    private static long _framesDue;

    private bool _open;

    public bool IsOpen => _open;

    public FT_STATUS GetNumberOfDevices(ref uint devcount)
    {
      devcount = 1;
      return FT_STATUS.FT_OK;
    }

    public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist)
    {
      if (devicelist.Length < 1)
        return FT_STATUS.FT_DEVICE_NOT_FOUND;
      devicelist[0] = new FT_DEVICE_INFO_NODE { Type = FT_DEVICE.FT_DEVICE_232R, ID = 0x04036001, LocId = 0x11, SerialNumber = "XPV700001", Description = "XPV7 (stand-in)" };
      return FT_STATUS.FT_OK;
    }

    public FT_STATUS OpenByIndex(uint index)
    {
      if (index != 0)
        return FT_STATUS.FT_DEVICE_NOT_FOUND;
      lock (_sensorLock)
      {
        // Frames are only delivered while a handle is open.
        _CatchUp(true);
        _open = true;
      }
      return FT_STATUS.FT_OK;
    }

    public FT_STATUS Close()
    {
      _open = false;
      return FT_STATUS.FT_OK;
    }

    public FT_STATUS SetBaudRate(uint baudRate) => _Status();
    public FT_STATUS SetDataCharacteristics(byte dataBits, byte stopBits, byte parity) => _Status();
    public FT_STATUS SetFlowControl(ushort flowControl, byte xon, byte xoff) => _Status();
    public FT_STATUS SetTimeouts(uint readTimeout, uint writeTimeout) => _Status();
    public FT_STATUS SetLatency(byte latency) => _Status();
    public FT_STATUS InTransferSize(uint inTransferSize) => _Status();
    public FT_STATUS SetDTR(bool enable) => _Status();

    public FT_STATUS Purge(uint purgemask)
    {
      if (!_open)
        return FT_STATUS.FT_DEVICE_NOT_OPENED;
      if ((purgemask & FT_PURGE.FT_PURGE_RX) != 0)
        lock (_sensorLock)
        {
          _CatchUp(true);
          _rxBuffer.Clear();
        }
      return FT_STATUS.FT_OK;
    }

    public FT_STATUS GetRxBytesAvailable(ref uint rxQueue)
    {
      if (!_open)
        return FT_STATUS.FT_DEVICE_NOT_OPENED;
      lock (_sensorLock)
      {
        _CatchUp(false);
        rxQueue = (uint)_rxBuffer.Length;
      }
      return FT_STATUS.FT_OK;
    }

    public FT_STATUS Write(string dataToWrite, int numBytesToWrite, ref uint numBytesWritten)
    {
      if (!_open)
        return FT_STATUS.FT_DEVICE_NOT_OPENED;
      lock (_sensorLock)
      {
        _CatchUp(false);
        foreach (var command in dataToWrite.Substring(0, numBytesToWrite).Split('\r').Where(c => c.Length > 0))
        {
          switch (command)
          {
            case "VO": _rxBuffer.Append(VO_RESPONSE + "\r"); break;
            case "VH": _rxBuffer.Append(VH_RESPONSE + "\r"); break;
            case "U2": break;                                   // ASCII frame output, the only mode here
            case "U1": _streaming = true; _framesDue = 0; _streamClock.Restart(); break;
            case "U0": _streaming = false; break;
            default: _rxBuffer.Append("Err,Unknown command " + command + "\r"); break;
          }
        }
      }
      numBytesWritten = (uint)numBytesToWrite;
      return FT_STATUS.FT_OK;
    }

    public FT_STATUS Read(out string dataBuffer, uint numBytesToRead, ref uint numBytesRead)
    {
      dataBuffer = "";
      if (!_open)
        return FT_STATUS.FT_DEVICE_NOT_OPENED;
      lock (_sensorLock)
      {
        _CatchUp(false);
        int count = (int)Math.Min(numBytesToRead, (uint)_rxBuffer.Length);
        dataBuffer = _rxBuffer.ToString(0, count);
        _rxBuffer.Remove(0, count);
        numBytesRead = (uint)count;
      }
      return FT_STATUS.FT_OK;
    }

    private FT_STATUS _Status() => _open ? FT_STATUS.FT_OK : FT_STATUS.FT_DEVICE_NOT_OPENED;

    /// <summary>Appends the frames the sensor has sent since the last call, or drops them.</summary>
    private static void _CatchUp(bool discard)
    {
      if (!_streaming)
        return;
      long due = _streamClock.ElapsedTicks * SampleFrequency / Stopwatch.Frequency;
      if (discard)
        _framesDue = due;
      var values = string.Join(",", SensorValues.Select(v => "&H" + v.ToString("X4")));
      for (; _framesDue < due; _framesDue++)
        _rxBuffer.Append(_framesDue == 0 ? "--#" : "---#").Append(values).Append('\r');
    }
  }
}
