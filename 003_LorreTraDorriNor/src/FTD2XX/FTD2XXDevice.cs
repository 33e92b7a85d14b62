/*
 * Wraps one FTDI USB serial device, addressed by its position in the driver's device list.
 * FindDevices creates one unopened instance per position, and Open must run before sending or
 * reading; Open sets up the UART, purges the buffers and raises DTR. Replies are polled:
 * WaitForResponse checks the receive count every 5 ms, and ReadResponse keeps reading until no new
 * data arrives within a short end timeout. Driver calls routed through _CheckStatus throw
 * FTD2XXException on any status other than OK, while Close and Cleanup ignore their purge and
 * close statuses.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ELTENOR.Library;

namespace LorreTra.DorriNor.FTD2XX
{
  public class FTD2XXDevice : IFTD2XXDevice
  {
    private static TraceSource Trace { get; } = TraceSource.GetCreate("LorreTra.DorriNor");

    private uint   _deviceIdx;                // Index into open devices
    private FTD2XX_NET.FTDI _ftdi;

    public bool           IsOpen => _ftdi?.IsOpen ?? false;
    public uint           ResponseWaitTimeout { get; set; } = 1000;
    public uint           ResponseReadEndTimeout { get; set; } = 20;


    public static List<FTD2XXDevice> FindDevices()
    {
      // A temporary driver object is used only to count and list devices; each returned device
      // creates its own.
      var ftdi = new FTD2XX_NET.FTDI();
      uint ftdDevCount = 0;
      _CheckStatus(ftdi.GetNumberOfDevices(ref ftdDevCount));
      var ftdDevices = new List<FTD2XXDevice>();
      if (ftdDevCount == 0)
        return ftdDevices;

      FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[] ftdDevInfo = new FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[ftdDevCount];
      _CheckStatus(ftdi.GetDeviceList(ftdDevInfo));

      Trace.TraceInformation(string.Format("Found {0} FTDI devices connected", ftdDevCount));
      for (uint i = 0; i < ftdDevCount; i++)
      {
        // Only the index i is stored and nothing is opened here, so Open later looks the device up
        // by that position.
        ftdDevices.Add(new FTD2XXDevice(i));
        Trace.TraceInformation(@"FTDI Device Index: " + i);
        Trace.TraceInformation(@"Flags: " + $"{ftdDevInfo[i].Flags:x}");
        Trace.TraceInformation(@"Type: " + ftdDevInfo[i].Type);
        Trace.TraceInformation(@"ID: " + $"{ftdDevInfo[i].ID:x}");
        Trace.TraceInformation(@"Location ID: " + $"{ftdDevInfo[i].LocId:x}");
        Trace.TraceInformation($"Serial Number ({ftdDevInfo[i].SerialNumber.Length} chars): {ftdDevInfo[i].SerialNumber}");
        Trace.TraceInformation(@"Description: " + ftdDevInfo[i].Description);
      }

      return ftdDevices;
    }

    private FTD2XXDevice(uint deviceIdx)
    {
      _ftdi = new FTD2XX_NET.FTDI();
      _deviceIdx = deviceIdx;
    }

    public void Open()
    {
      var stat = _ftdi.OpenByIndex(_deviceIdx);           // Setup device at specified index in list of open devices
      _CheckStatus(stat);

      try   // Clean up any way by closing on status failure
      {
        // Open com port at specified baud
        _CheckStatus(_ftdi.SetBaudRate(500000));
                                                                           // Setup remaining UART and packet settings
        _CheckStatus(_ftdi.SetDataCharacteristics(8, 0, 0));               // Data bits 8, Stop Bits 1, Parity None
        _CheckStatus(_ftdi.SetFlowControl(FTD2XX_NET.FTDI.FT_FLOW_CONTROL.FT_FLOW_RTS_CTS, 0, 0));       // Set RTS/CTS
        _CheckStatus(_ftdi.SetTimeouts(1000, 0));                          // Read timeout 1000ms and Write timeout 0
        _CheckStatus(_ftdi.SetLatency(16));
        _CheckStatus(_ftdi.InTransferSize(4096));                          // This is not strictly needed, but can avoid data loss

        _TraceState();

        // Purge receive and transmit buffers
        _CheckStatus(_ftdi.Purge(FTD2XX_NET.FTDI.FT_PURGE.FT_PURGE_RX | FTD2XX_NET.FTDI.FT_PURGE.FT_PURGE_TX));
        _CheckStatus(_ftdi.Purge(FTD2XX_NET.FTDI.FT_PURGE.FT_PURGE_RX | FTD2XX_NET.FTDI.FT_PURGE.FT_PURGE_TX));

        // DTR is raised only after configuration and purging have succeeded; Cleanup lowers it
        // again.
        _CheckStatus(_ftdi.SetDTR(true));
      }
      catch (Exception)
      {
        // Any failure after OpenByIndex closes the handle before rethrowing, so the device is left
        // closed. A failure in OpenByIndex itself throws before the try block, and nothing is
        // closed.
        _ftdi.Close();
        throw;
      }
    }

    private void _TraceState()
    {
      uint rxBytesWaiting = 0;
      _CheckStatus(_ftdi.GetRxBytesAvailable(ref rxBytesWaiting));
      Trace.TraceInformation(string.Format("RX bytes available: {0}", rxBytesWaiting));
    }

    public void Close()
    {
      // Close on an unopened device does nothing. The statuses returned by the purge and close
      // calls are ignored, so driver errors do not throw here.
      if (!_ftdi.IsOpen)
        return;
      // Purge receive and transmit buffers
      _ftdi.Purge(FTD2XX_NET.FTDI.FT_PURGE.FT_PURGE_RX | FTD2XX_NET.FTDI.FT_PURGE.FT_PURGE_TX);
      _ftdi.Purge(FTD2XX_NET.FTDI.FT_PURGE.FT_PURGE_RX | FTD2XX_NET.FTDI.FT_PURGE.FT_PURGE_TX);
      _ftdi.Close();
    }

    public void Cleanup()
    {
      // Opens the device if it is closed, so that it can purge and drop DTR, and then closes it
      // again. Close leaves DTR as it was.
      if (!IsOpen)
        Open();
      // Purge receive and transmit buffers
      _ftdi.Purge(FTD2XX_NET.FTDI.FT_PURGE.FT_PURGE_RX | FTD2XX_NET.FTDI.FT_PURGE.FT_PURGE_TX);
      _ftdi.Purge(FTD2XX_NET.FTDI.FT_PURGE.FT_PURGE_RX | FTD2XX_NET.FTDI.FT_PURGE.FT_PURGE_TX);
      _ftdi.SetDTR(false);
      _ftdi.Close();
    }

    public uint SendCommand(string command)
    {
      // Send command without waiting for a response or draining 
      if (string.IsNullOrWhiteSpace(command))
        throw new ArgumentNullException("command");
      uint cmdBytesWritten = 0;
      // Success requires the reported count to equal command.Length; otherwise an FTD2XXException
      // reports the shortfall, for example "3 of 5 bytes".
      _CheckStatus(_ftdi.Write(command, command.Length, ref cmdBytesWritten));
      if (cmdBytesWritten != command.Length)
        throw new FTD2XXException(string.Format("Incomplete data written {0} of {1} bytes", cmdBytesWritten, command.Length));
      return cmdBytesWritten;
    }

    public uint WaitForResponse(uint? timeout = null)
    {
      // returns number of bytes in receive buffer (or zero if timed out)
      uint maxWaitIter = (timeout ?? ResponseWaitTimeout) / 5;
      // Polls every 5 ms. A 1000 ms timeout gives 200 sleeps before the last check. A timeout of
      // zero or below 5 makes one check with no sleep and returns whatever count is present.
      do
      {
        uint rxBytesAvailable = 0;
        _CheckStatus(_ftdi.GetRxBytesAvailable(ref rxBytesAvailable));
        if (maxWaitIter == 0 || timeout == 0 || rxBytesAvailable > 0)
          return rxBytesAvailable;
        Thread.Sleep(5);
      } while (maxWaitIter-- > 0);
      return 0;
    }

    public string ReadResponse(uint maxNumBytes, uint? waitTimeout = null, uint? endTimeout = null)
    {
      string responseData = "";
      // The first wait uses waitTimeout or ResponseWaitTimeout. Later waits use the end timeout,
      // so reading stops once no data has arrived for about 20 ms by default.
      uint rxBytesAvailable = WaitForResponse(waitTimeout);
      while (rxBytesAvailable > 0)
      {
        uint bytesRead = 0;
        string rxStr = "";
        // Each read takes every byte available, and the limit is checked only after appending, so
        // the result can be longer than maxNumBytes.
        _CheckStatus(_ftdi.Read(out rxStr, rxBytesAvailable, ref bytesRead));
        if (bytesRead > 0)
          responseData += rxStr;
        if (responseData.Length >= maxNumBytes)
          break;
        rxBytesAvailable = WaitForResponse(endTimeout ?? ResponseReadEndTimeout);  // Extra timeout
      }
      return responseData;
    }

    private static void _CheckStatus(FTD2XX_NET.FTDI.FT_STATUS status)
    {
      if (status != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
        throw new FTD2XXException(status);
    }
  }
}
