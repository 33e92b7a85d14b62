namespace LorreTra.IxtaLinProvider
{
	using System;

	/// <summary>
	/// Raised for IxtaLin provider failures; the message is formatted with args when any are given.
	/// </summary>
	public class IxtaLinException : Exception
	{
		public IxtaLinException(string message, params object[] args)
			: base(FormatMessage(message, args))
		{
		}

		public IxtaLinException(Exception innerException, string message, params object[] args)
			: base(FormatMessage(message, args), innerException)
		{
		}

		static string FormatMessage(string message, object[] args)
		{
			return args == null || args.Length == 0 ? message : String.Format(message, args);
		}
	}
}
