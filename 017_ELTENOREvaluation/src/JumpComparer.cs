/*
 * Checks a test jump against a gold jump, passing each difference to onMismatch as message, trial
 * number (1-based, 0 for jump-level checks), field key, gold value and test value; returns true
 * only if none was reported.
 */
using System;

namespace ELTENOR.Evaluation
{
	public static class JumpComparer
	{
		public static bool CompareResults(ELTENOR.Model.Jump testJump, ELTENOR.Model.Jump goldJump, Action<string, int, string, object, object> onMismatch)
		{
			int errorCount = 0;

			if (testJump.JumpTypeId != goldJump.JumpTypeId)
			{
				onMismatch("Test Type mismatch", 0, "TEST_TYPE", goldJump.JumpTypeId, testJump.JumpTypeId);
				errorCount++;
			}

			if (testJump.Trials.Count != goldJump.Trials.Count)
			{
				onMismatch("Trial Count mismatch", 0, "TRIAL_COUNT", goldJump.Trials.Count, testJump.Trials.Count);
				errorCount++;
			}

			// Trials are matched by index below, so differing counts would misalign or overrun
			// them; stop after the jump-level checks.
			if (errorCount > 0)
				return false;

			for (int trialNumber = 0; trialNumber < goldJump.Trials.Count; trialNumber++)
			{
				if (testJump.Trials[trialNumber].Limb != goldJump.Trials[trialNumber].Limb)
				{
					onMismatch($"Trial {trialNumber + 1} Limb mismatch", trialNumber + 1, "TRIAL_LIMB", goldJump.Trials[trialNumber].Limb, testJump.Trials[trialNumber].Limb);
					errorCount++;
				}

				foreach (var goldResult in goldJump.Trials[trialNumber].ResultContainer.Results)
				{
					// When FindResult returns null, that gold result is not reported; results
					// present only in the test trial are never visited.
					var testResult = testJump.Trials[trialNumber].ResultContainer.FindResult(goldResult.Result, goldResult.ResultLimb, goldResult.ResultRepeat);

					if (testResult != null)
					{
						if (double.IsNaN(testResult.ResultValue))
						{
							if (!double.IsNaN(goldResult.ResultValue))
							{
								onMismatch($"Trial {trialNumber + 1} result {goldResult.ReferenceId} NaN mismatch", trialNumber + 1, goldResult.ReferenceId, goldResult.ResultValue, testResult.ResultValue);
								errorCount++;
							}
						}
						else
						{
							// Values are compared by their string form; the percentage is relative
							// to the test value, e.g. gold 10.5 and test 10.0 give rawDiff 0.5 and
							// 5%.
							if (testResult.ResultValueString != goldResult.ResultValueString)
							{
								var rawDiff = goldResult.ResultValue - testResult.ResultValue;
								var percentDiff = Math.Round(((100 * rawDiff) / testResult.ResultValue), 2);

								onMismatch($"Trial {trialNumber + 1} result {goldResult.ReferenceId} mismatch by {percentDiff}% ({rawDiff})", trialNumber + 1, goldResult.ReferenceId, goldResult.ResultValue, testResult.ResultValue);
								errorCount++;
							}
						}
					}
				}
			}

			return errorCount == 0;
		}
	}

}
