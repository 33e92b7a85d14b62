/*
 * Read-only view of one athlete's history for a jump type and result. It holds the raw values and
 * the chart items, result and trial counts, and evaluated summary figures from worst and best to
 * average and standard deviation bands.
 */
using System;
using System.Collections.Generic;
using ELTENOR.Model;
using ELTENOR.WebClient;


namespace JumpDemoPlus.Model
{
	public interface IHistoryResult
	{
		Guid AthleteId { get; }

		string JumpTypeId { get; }

		Result Result { get; }

		ResultLimb ResultLimb { get; }

		ResultLimb TrialLimb { get; }

		List<double> HistoryResults { get; }
		List<ChartDataHistoryItem> HistoryItems { get; }

		int HistoryResultCount { get; }

		int HistoryTrialCount { get; }

		EvaluationResult Worst { get; }

		EvaluationResult Best { get; }

		EvaluationResult Lower { get; }

		EvaluationResult Upper { get; }

		EvaluationResult Middle { get; }

		EvaluationResult Average { get; }

		// standard deviation
		EvaluationResult StdDev { get; }

		// lower standard deviation
		EvaluationResult LowerStdDev { get; }

		// upper standard deviation
		EvaluationResult UpperStdDev { get; }

		/// <summary>
		/// These two quality figures are nullable, unlike the EvaluationResult members above.
		/// </summary>
		double? LowerStdDevQuality { get; }

		double? UpperStdDevQuality { get; }

		bool IsStdDev { get; }

		bool IsComplete { get; }
	}
}
