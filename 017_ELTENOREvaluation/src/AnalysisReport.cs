/*
 * Collects the messages produced by evaluating a jump, counting all messages and, separately,
 * error messages; any error makes HasErrors true. A report is either filled one message at a time
 * through AddMessage and AddErrorMessage, which skip null or blank text, or built in one step by
 * GenerateReport from evaluation result containers.
 */
using ELTENOR.Model;
using System.Collections.Generic;
using System.Linq;

namespace ELTENOR.Evaluation
{
	public class AnalysisReport
	{
		public JumpType JumpType { get; private set; }
		public JumpMetadata JumpMetadata { get; private set; }
		public int MessageCount { get; private set; }
		public int ErrorMessageCount { get; private set; }
		public List<string> Messages { get; private set; }

		public bool HasMessages => MessageCount > 0;
		public bool HasErrors => ErrorMessageCount > 0;

		public AnalysisReport()
		{
			MessageCount = 0;
			ErrorMessageCount = 0;
			Messages = new List<string>();
		}

		public void AddMessage(string message)
		{
			if (string.IsNullOrWhiteSpace(message))
			{
				return;
			}

			MessageCount++;

			Messages.Add(message);
		}

		public void AddErrorMessage(string message)
		{
			if (string.IsNullOrWhiteSpace(message))
			{
				return;
			}

			MessageCount++;
			ErrorMessageCount++;

			Messages.Add(message);
		}

		public void SetJump(Jump jump)
		{
			if (jump == null)
			{
				return;
			}

			JumpType = jump.JumpType;
			JumpMetadata = jump.Metadata;
		}

		public static AnalysisReport GenerateReport(IEnumerable<EvaluationResultContainer> containers)
		{
			var report = new AnalysisReport();

			// JumpType and a deep copy of the metadata come only from the first container; with no
			// containers the report stays empty and has no errors.
			if (containers.Count() > 0)
			{
				report.JumpType = containers.First().JumpType;
				report.JumpMetadata = containers.First().Metadata.DeepCopy();

				foreach (var container in containers)
				{
					// Counts are taken from each container's own figures, not recounted from the
					// strings added below.
					report.MessageCount += container.Messages.Count;
					report.ErrorMessageCount += container.ErrorMessageCount;

					foreach (var message in container.Messages)
					{
						report.Messages.Add(message.ToString());
					}
				}
			}

			return report;
		}
	}
}
