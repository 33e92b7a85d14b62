using System;
using ELTENOR.Model;

namespace ELTENOR.Evaluation
{
	/// <summary>
 	/// Provides data for the AnalyseJumpSuccess (where Report.IsValid is true)
	/// and AnalyseJumpFailure (where Report.IsValid is false) events.
	/// </summary>
	public class JumpAnalysedEventArgs : EventArgs
	{
		public AnalysisReport Report { get; private set; }
		public Jump Jump { get; private set; }

		/// <summary>
		/// Set by a success handler to stop ReanalyseJump from returning the containers and
		/// appending report messages to the jump note.
		/// </summary>
		public bool Cancel { get; set; }

		public JumpAnalysedEventArgs(AnalysisReport report, Jump jump, bool defaultCancel = false)
		{
			Jump = jump;
			Report = report;
			Cancel = defaultCancel;
		}
	}
}
