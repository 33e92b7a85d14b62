namespace LorreTra.PascoProvider
{
  using System;

  /// <summary>
  /// Raised for Pasco provider failures; the message is formatted with args when any are given.
  /// </summary>
  public class PascoException : Exception
  {
    public PascoException(string message, params object[] args)
      : base(FormatMessage(message, args))
    {
    }

    public PascoException(Exception innerException, string message, params object[] args)
      : base(FormatMessage(message, args), innerException)
    {
    }

    static string FormatMessage(string message, object[] args)
    {
      return args == null || args.Length == 0 ? message : String.Format(message, args);
    }
  }
}
