/*
 * Exception for driver failures. It carries either a caller's message or an FT_STATUS value, which
 * StatusMessage turns into the enum's name.
 */
using System;
using ELTENOR.Library;

namespace LorreTra.DorriNor.FTD2XX
{
  public class FTD2XXException : Exception
  {
    public FTD2XXException(string message) : base(message) { }
    public FTD2XXException(FTD2XX_NET.FTDI.FT_STATUS status) : base(StatusMessage(status)) { }
    public FTD2XXException(FTD2XX_NET.FTDI.FT_STATUS status, Exception innerException) : base(StatusMessage(status), innerException) { }

    protected static string StatusMessage(FTD2XX_NET.FTDI.FT_STATUS status)
    {
      return status.ToEnumName();
    }
  }
}
