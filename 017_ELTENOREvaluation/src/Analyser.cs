/*
 * Re-runs evaluation of one jump over its data points and reports the outcome through events.
 * ReanalyseJump checks its arguments and has EvaluatorFactory produce result containers. It then
 * stamps the jump with a re-evaluation note and condenses the containers into an AnalysisReport
 * kept in Report. An error in that report raises AnalyseJumpFailure. Otherwise AnalyseJumpSuccess
 * is raised, and any handler can reject the result by setting Cancel.
 */
using ELTENOR.Model;
using ELTENOR.Sample;
using System;
using System.Collections.ObjectModel;

namespace ELTENOR.Evaluation
{
	public class Analyser
	{
		public event EventHandler<JumpAnalysedEventArgs> AnalyseJumpSuccess;
		public event EventHandler<JumpAnalysedEventArgs> AnalyseJumpFailure;

		/// <summary>
		/// Holds the report of the latest call that passed the argument checks, including failed or
		/// cancelled ones.
		/// </summary>
		public AnalysisReport Report { get; private set; }

		public Analyser()
		{
		}

		public ObservableCollection<EvaluationResultContainer> ReanalyseJump(ISampleList<DataPoint> points, Recording recording, Jump jump)
		{
			if (points == null)
			{
				throw new ArgumentNullException(nameof(points));
			}

			if (recording == null)
			{
				throw new ArgumentNullException(nameof(recording));
			}

			if (jump == null)
			{
				throw new ArgumentNullException(nameof(jump));
			}

			var containers = EvaluatorFactory.Evaluate(points, recording, jump);

			// The note is added before the report is checked, so it stays on the jump even when
			// the result is rejected.
			jump.AppendNote(string.Format(Properties.Resources.COMMENT_REEVALUATED, DateTime.Now), true);

			Report = AnalysisReport.GenerateReport(containers);

			if (Report.HasErrors)
			{
				// Validation failed
				OnAnalyseJumpFailure(Report, jump);
				return null;
			}

			// When a handler cancels, the report messages are not appended and the caller gets
			// null.
			if (OnAnalyseJumpSuccess(Report, jump) == false)
			{
				return null;
			}

			if (Report.HasMessages)
			{
				jump.AppendNote(string.Join(Environment.NewLine, Report.Messages), true);
			}

			return containers;
		}

		protected virtual bool OnAnalyseJumpSuccess(AnalysisReport report, Jump jump)
		{
			var handler = AnalyseJumpSuccess;

			if (handler != null)
			{
				var args = new JumpAnalysedEventArgs(report, jump);
				handler(this, args);
				return !args.Cancel;
			}

			return true;
		}

		protected virtual void OnAnalyseJumpFailure(AnalysisReport report, Jump jump)
		{
			var handler = AnalyseJumpFailure;

			if (handler != null)
			{
				var args = new JumpAnalysedEventArgs(report, jump);
				handler(this, args);
			}
		}
	}
}
