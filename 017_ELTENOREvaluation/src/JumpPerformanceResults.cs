/*
 * Computes jump performance metrics from the acceleration, velocity, power and displacement graphs
 * already held in an EvaluationResultContainer, and writes each one back into that container with
 * AddCombinedResult. The movement is split into an eccentric window, from start of movement to
 * start of the concentric phase, and a take-off window, from the concentric start to take-off.
 * Evaluate creates an instance and fills its DataPoint properties, so the container's graphs must
 * be calculated before the call. Jump height is reported two ways: from the rise in displacement
 * between take-off and the flight peak, and from take-off velocity.
 */
using System;
using System.Linq;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Evaluation
{
    public class JumpPerformanceResults
    {
        /// <summary>
        /// These properties are set only by _AddJumpPerformanceResults. Callers read the metric
        /// value from Z and the reported time from Time.
        /// </summary>
        public DataPoint MaxTakeOffAccel { get; private set; }
        public DataPoint MeanTakeOffAccel { get; private set; }
        public DataPoint MaxEccentricAccel { get; private set; }
        public DataPoint MeanEccentricAccel { get; private set; }
        public DataPoint MaxTakeOffVelocity { get; private set; }
        public DataPoint MeanTakeOffVelocity { get; private set; }
        public DataPoint MaxEccentricVelocity { get; private set; }
        public DataPoint MeanEccentricVelocity { get; private set; }
        public DataPoint MaxTakeOffPower { get; private set; }
        public DataPoint MeanConPower { get; private set; }
        public DataPoint MaxEccentricPower { get; private set; }
        public DataPoint MeanEccentricPower { get; private set; }
        public DataPoint TakeoffDisplacement { get; private set; }
        public DataPoint PeakDisplacement { get; private set; }
        public DataPoint TakeoffVelocity { get; private set; }
        /// <summary>
        /// The four times mark the edges of the phase windows and are used as (from, to) index
        /// pairs, so they should be given in movement order: start, concentric start, take-off,
        /// landing.
        /// </summary>
        public static JumpPerformanceResults Evaluate(Trial trial, double startOfMovementTime, double startOfConcentricPhase, double takeOffTime, 
            double landingTime, double bodyMass, EvaluationResultContainer results)
        {
            var perf = new JumpPerformanceResults();
            perf._AddJumpPerformanceResults(trial, startOfMovementTime, startOfConcentricPhase, takeOffTime, landingTime, bodyMass, results);
            return perf;
        }
        /// <remarks>
        /// 
        /// At this time we can get the following interesting results:
        ///     
        ///   for each phase:
        ///     - maximum net vertical acceleration
        ///     - average net vertical acceleration
        ///     - maximum net vertical velocity
        ///     - average net vertical velocity
        ///     - max net vertical power and normalized max power (max power / body mass)
        ///     - average net vertical power and normalized average power (average power / body mass)
        ///     
        /// </remarks>
        private void _AddJumpPerformanceResults(Trial trial, double startOfMovementTime, double startOfConcentricPhase, double takeOffTime,
            double landingTime, double bodyMass, EvaluationResultContainer results)
        {
            // This guard runs before anything is written, so a failed call adds nothing to
            // results.
            if (!results.HasCalculatedGraphs)
                throw new InvalidOperationException("Perfomance graphs required before calling AddJumpPerformanceResults");

            PerformanceGraphs graphs = results.PerformanceGraphs;
            ISampleList<DataPoint> accelGraph = graphs.AccelerationGraph;
            ISampleList<DataPoint> velocityGraph = graphs.VelocityGraph;
            ISampleList<DataPoint> powerGraph = graphs.PowerGraph;
            ISampleList<DataPoint> impulseGraph = graphs.ImpulseGraph;
            ISampleList<DataPoint> displacementGraph = graphs.DisplacementGraph;

            // get the times of interest first
            int startOfMovementIndex = accelGraph.IndexByTime(startOfMovementTime);
            // Each phase time is turned into an index on the acceleration graph only. The same
            // indices are then used for the velocity and power graphs, so this relies on those
            // graphs sharing the acceleration graph's sampling.
            int startOfConcMovementIndex = accelGraph.IndexByTime(startOfConcentricPhase);
            int takeOffIndex = accelGraph.IndexByTime(takeOffTime);
            int landingIndex = accelGraph.IndexByTime(landingTime);

            // The take-off (concentric) window runs from the concentric start index to the
            // take-off index.
            MaxTakeOffAccel = accelGraph.MaxPoint(startOfConcMovementIndex, takeOffIndex);
            MeanTakeOffAccel = accelGraph.Average(startOfConcMovementIndex, takeOffIndex);

            // The eccentric window runs from the start-of-movement index to the concentric start
            // index.
            MaxEccentricAccel = accelGraph.MaxPoint(startOfMovementIndex, startOfConcMovementIndex);
            MeanEccentricAccel = accelGraph.Average(startOfMovementIndex, startOfConcMovementIndex);

            MaxTakeOffVelocity = velocityGraph.MaxPoint(startOfConcMovementIndex, takeOffIndex);
            MeanTakeOffVelocity = velocityGraph.Average(startOfConcMovementIndex, takeOffIndex);

            MaxEccentricVelocity = velocityGraph.MaxPoint(startOfMovementIndex, startOfConcMovementIndex);
            MeanEccentricVelocity = velocityGraph.Average(startOfMovementIndex, startOfConcMovementIndex);

            MaxTakeOffPower = powerGraph.MaxPoint(startOfConcMovementIndex, takeOffIndex);
            MeanConPower = powerGraph.Average(startOfConcMovementIndex, takeOffIndex);

            MaxEccentricPower = powerGraph.MaxPoint(startOfMovementIndex, startOfConcMovementIndex);
            MeanEccentricPower = powerGraph.Average(startOfMovementIndex, startOfConcMovementIndex);

            // Take-off displacement is looked up by time, not by index. The peak is searched only
            // over flight, from take-off to landing. Either value may come back null, which the
            // check below handles.
            TakeoffDisplacement = displacementGraph.AtTime(takeOffTime);
            PeakDisplacement = displacementGraph.MaxPoint(takeOffIndex, landingIndex);

            // valiables used in calculating the jump height etc
            double jumpHeight;

            // if there is no takeoff displacement points, then we'll skip these calculations
            if (TakeoffDisplacement != null && PeakDisplacement != null)
            {
                // add jump height to results
                jumpHeight = (PeakDisplacement.Z - TakeoffDisplacement.Z) * 100.0;

                // The rise is scaled by 100, which matches the centimetre scale of the velocity
                // estimate converted with Cms2Inches below. For example, a peak Z of 0.45 and a
                // take-off Z of 0.05 give 40.
                results.AddCombinedResult(Result.JUMP_HEIGHT, jumpHeight, PeakDisplacement.Time);

                // estimate jump height from takeoff velocity
                TakeoffVelocity = velocityGraph.AtTime(takeOffTime);

                // TakeoffVelocity is assigned only inside the displacement branch, so it stays
                // null when either displacement point is missing.
                if (TakeoffVelocity != null)
                {
                    // Projectile height h = v²/(2g) with standard gravity, scaled by 100. For
                    // example, v = 2.8 gives 100 × 7.84 / 19.6133 ≈ 39.97.
                    var implied = 100 * TakeoffVelocity.Z * TakeoffVelocity.Z/(2 * 9.80665);

                    // results that can be calculated from takeoff velocity
                    results.AddCombinedResult(Result.JUMP_HEIGHT_IMP_MOM, implied, takeOffTime);
                    results.AddCombinedResult(Result.JUMP_HEIGHT_INCHES_IMP_MOM, MathHelper.Cms2Inches(implied), takeOffTime);
                }
            }

            // Each value is rounded to three decimals. Unlike the displacement points, these max
            // and mean points are read without a null check.
            results.AddCombinedResult(Result.PEAK_TAKEOFF_ACCELERATION, System.Math.Round(MaxTakeOffAccel.Z, 3), MaxTakeOffAccel.Time);
            results.AddCombinedResult(Result.MEAN_TAKEOFF_ACCELERATION, System.Math.Round(MeanTakeOffAccel.Z, 3), MeanTakeOffAccel.Time);

            results.AddCombinedResult(Result.ECCENTRIC_PEAK_ACCELERATION, System.Math.Round(MaxEccentricAccel.Z, 3), MaxEccentricAccel.Time);
            results.AddCombinedResult(Result.ECCENTRIC_MEAN_ACCELERATION, System.Math.Round(MeanEccentricAccel.Z, 3), MeanEccentricAccel.Time);

            results.AddCombinedResult(Result.PEAK_TAKEOFF_VELOCITY, System.Math.Round(MaxTakeOffVelocity.Z, 3), MaxTakeOffVelocity.Time);
            results.AddCombinedResult(Result.MEAN_TAKEOFF_VELOCITY, System.Math.Round(MeanTakeOffVelocity.Z, 3), MeanTakeOffVelocity.Time);

            results.AddCombinedResult(Result.ECCENTRIC_PEAK_VELOCITY, System.Math.Round(MaxEccentricVelocity.Z, 3), MaxEccentricVelocity.Time);
            results.AddCombinedResult(Result.ECCENTRIC_MEAN_VELOCITY, System.Math.Round(MeanEccentricVelocity.Z, 3), MeanEccentricVelocity.Time);

            results.AddCombinedResult(Result.PEAK_TAKEOFF_POWER, System.Math.Round(MaxTakeOffPower.Z, 3), MaxTakeOffPower.Time);
            // Peak power is divided by body mass as a double, so a zero mass gives infinity or NaN
            // rather than an exception. For example, 3500 / 70 = 50.
            results.AddCombinedResult(Result.BODYMASS_RELATIVE_TAKEOFF_POWER, System.Math.Round(MaxTakeOffPower.Z / bodyMass, 3), MaxTakeOffPower.Time);

            results.AddCombinedResult(Result.MEAN_CONCENTRIC_POWER, System.Math.Round(MeanConPower.Z, 3), MeanConPower.Time);
            results.AddCombinedResult(Result.BODYMASS_RELATIVE_MEAN_CONCENTRIC_POWER, System.Math.Round(MeanConPower.Z / bodyMass, 3), MeanConPower.Time);

            results.AddCombinedResult(Result.ECCENTRIC_PEAK_POWER, System.Math.Round(MaxEccentricPower.Z, 3), MaxEccentricPower.Time);
            results.AddCombinedResult(Result.MEAN_ECCENTRIC_POWER, System.Math.Round(MeanEccentricPower.Z, 3), MeanEccentricPower.Time);

            // add time to max power from movement start
            double timeFromMovementStart = MaxTakeOffPower.Time - startOfMovementTime;
            // This is the time from start of movement to peak take-off power. For example, a peak
            // at 1.42 with a start at 0.80 gives 0.62.
            results.AddCombinedResult(Result.START_TO_PEAK_POWER_TIME, System.Math.Round(timeFromMovementStart, 3), MaxTakeOffPower.Time);
        }
    }
}
