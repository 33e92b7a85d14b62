using System;

namespace LorreTra.DorriNor.XPV7
{
  /// <summary>
  /// Raised when a device cannot be used as an XPV7 sensor; the message is formatted with args
  /// when any are given.
  /// </summary>
  public class XPV7Exception : Exception
  {
    public XPV7Exception(string message, params object[] args) : base(FormatMessage(message, args)) { }
    public XPV7Exception(Exception innerException, string message, params object[] args) : base(FormatMessage(message, args), innerException) { }

    protected static string FormatMessage(string message, object[] args)
    {
      return args == null || args.Length == 0 ? message : string.Format(message, args);
    }
  }
}
