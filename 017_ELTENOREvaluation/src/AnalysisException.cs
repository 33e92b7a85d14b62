/*
 * Defines a message-only analysis exception and one subtype that derives from it.
 */
using System;

namespace ELTENOR.Evaluation
{
	public class AnalysisException : Exception
	{
		public AnalysisException(string message) : base(message) { }
	}

	public class NoTrialsFoundException : AnalysisException
	{
		public NoTrialsFoundException(string message) : base(message) { }
	}
}
