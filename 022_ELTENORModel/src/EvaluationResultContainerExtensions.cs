/*
 * Adds sets of evaluation results for one Result to a container. The combined result is always
 * added. Left, right and asymmetry results follow only when the container's Limb is Both. The
 * overloads differ in where the values come from: one data point, separate points per side, raw
 * numbers with times, or indices into a point list. The index overload forwards to the raw-number
 * overload.
 */
using System;
using System.Collections.Generic;

using ELTENOR.Library;

namespace ELTENOR.Model
{
    public static class EvaluationResultContainerExtensions
    {
        /// <summary>
        /// A null point adds nothing. Otherwise every value and time comes from the same point,
        /// including its precomputed Asymmetry.
        /// </summary>
        public static void AddResultSet(this EvaluationResultContainer results, Result result, DataPoint point, Int32? resultRepeat = null)
        {
            if (point == null)
            {
                return;
            }
            results.AddResult(EvaluationResult.CombinedResult(result, point.Z, point.Time, resultRepeat), true);
            if (results.Limb == ResultLimb.Both)
            {
                results.AddResult(EvaluationResult.LeftResult(result, point.ZLeft, point.Time, resultRepeat), true);
                results.AddResult(EvaluationResult.RightResult(result, point.ZRight, point.Time, resultRepeat), true);
                results.AddResult(EvaluationResult.AsymmetryResult(result, point.Asymmetry, point.Time, resultRepeat), true);
            }
        }

        /// <summary>
        /// With a null combined point, nothing is added. If either side point is null, only the
        /// combined result is added. The asymmetry is computed from the left point's ZLeft and the
        /// right point's ZRight and is stamped with the combined time.
        /// </summary>
        public static void AddResultSet(this EvaluationResultContainer results, Result result, DataPoint pointCombined, DataPoint pointLeft, DataPoint pointRight, Int32? resultRepeat = null)
        {
            if (pointCombined == null)
            {
                return;
            }
            results.AddResult(EvaluationResult.CombinedResult(result, pointCombined.Z, pointCombined.Time, resultRepeat), true);
            if (results.Limb == ResultLimb.Both && pointLeft != null && pointRight != null)
            {
                results.AddResult(EvaluationResult.LeftResult(result, pointLeft.ZLeft, pointLeft.Time, resultRepeat), true);
                results.AddResult(EvaluationResult.RightResult(result, pointRight.ZRight, pointRight.Time, resultRepeat), true);
                results.AddResult(EvaluationResult.AsymmetryResult(result, MathHelper.Asymmetry(pointLeft.ZLeft, pointRight.ZRight), pointCombined.Time, resultRepeat), true);
            }
        }

        /// <summary>
        /// Always adds the combined result. The side values and times are used only when Limb is
        /// Both, with the asymmetry taking the combined time.
        /// </summary>
        public static void AddResultSet(this EvaluationResultContainer results, Result result, Double combined, Double combinedTime, Double left, Double leftTime, Double right, Double rightTime, Int32? resultRepeat = null)
        {
            results.AddResult(EvaluationResult.CombinedResult(result, combined, combinedTime, resultRepeat), true);
            if (results.Limb == ResultLimb.Both)
            {
                results.AddResult(EvaluationResult.LeftResult(result, left, leftTime, resultRepeat), true);
                results.AddResult(EvaluationResult.RightResult(result, right, rightTime, resultRepeat), true);
                results.AddResult(EvaluationResult.AsymmetryResult(result, MathHelper.Asymmetry(left, right), combinedTime, resultRepeat), true);
            }
        }

        /// <summary>
        /// The indices must be valid for points. When Limb is not Both, pLeft and pRight are never
        /// read, and zeros are passed on, which the called overload ignores.
        /// </summary>
        public static void AddResultSet(this EvaluationResultContainer results, Result result, Int32 pCombined, Int32 pLeft, Int32 pRight, IList<DataPoint> points, Int32? resultRepeat = null)
        {
            if (results.Limb == ResultLimb.Both)
            {
                results.AddResultSet(result, points[pCombined].Z, points[pCombined].Time, points[pLeft].ZLeft, points[pLeft].Time, points[pRight].ZRight, points[pRight].Time, resultRepeat);
            }
            else
            {
                results.AddResultSet(result, points[pCombined].Z, points[pCombined].Time, 0, 0, 0, 0, resultRepeat);
            }
        }
    }
}
