/*
 * Exception for calibration failures. One constructor formats the message with its arguments
 * itself; the other passes the inner exception, message and arguments to the base.
 */
namespace LorreTra.IxtaLinProvider
{
	using System;

	public class IxtaLinCalibrationException : IxtaLinException
	{
		public IxtaLinCalibrationException(string message, params object[] args)
			: base(String.Format(message, args))
		{
		}

		public IxtaLinCalibrationException(Exception innerException, string message, params object[] args)
			: base(innerException, message, args)
		{
		}
	}
}
