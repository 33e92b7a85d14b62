/*
 * Finds the events of a rebound jump in a force-sample series and turns them into results for two
 * ground contacts and two flights. EvaluateTrial walks forward through the samples: first takeoff,
 * peak takeoff force, start of movement, first landing, second takeoff and second landing. It then
 * recomputes the displacement, velocity and power graphs from the start of integration and derives
 * phase boundaries, impulses, forces, rates of force development, jump heights and ratios. These
 * all go into the shared results container. RegenerateTrialPerformanceGraphs later rebuilds the
 * graphs and characteristic points from results stored by a previous evaluation.
 */
using System;
using System.Linq;
using ELTENOR.Library;
using ELTENOR.Evaluation.Properties;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Evaluation
{
  /// <summary>
  /// Evaluator for "Rebound Jump" exercise.
  /// </summary>
  class ReboundJumpEvaluator : SquatJumpEvaluator
  {
    /// <summary>
    /// Passes the sampling frequency and body weight to the squat-jump base, with the third base
    /// argument fixed to true for every rebound evaluator.
    /// </summary>
    internal ReboundJumpEvaluator (double samplingFrequency, double bodyWeight)
    : base (samplingFrequency, bodyWeight, true)
    {

    }

    /// <summary>
    /// Calculate performance graphs and CharacteristicPoints.
    /// </summary>
    protected override void RegenerateTrialPerformanceGraphs (EvaluatorInput input)
    {
      var trial = input.Trial;
      var tPoints = input.TrialPoints;

      // A body mass stored with the trial wins over the evaluator's own BodyMass, so regenerated
      // graphs match the mass used when the trial was evaluated.
      var bodyMass = trial.ResultContainer.FindResult (Result.BODY_MASS)?.ResultValue ?? BodyMass;
      // Integration restarts at the time stored under START_OF_INTEGRATION, which EvaluateTrial
      // records before it computes its own graphs.
      var startPoint = FindResultPoint (tPoints, trial, Result.START_OF_INTEGRATION);
      CalculatePerformanceGraphs (tPoints, bodyMass, 0, 0, startPoint.Time, trial.ResultContainer);

      // Each characteristic point is restored from the time result EvaluateTrial stored for it, so
      // each pairing here must mirror the one used there. START_OF_CONCENTRIC_PHASE comes from
      // three results and PEAK_TAKEOFF_FORCE from two.
      AddCharPoint (tPoints, trial, CharacteristicPoint.START_OF_MOVEMENT, Result.START_OF_MOVEMENT);
      AddCharPoint (tPoints, trial, CharacteristicPoint.FIRST_TAKEOFF, Result.CMRJ_FIRST_TAKEOFF);
      AddCharPoint (tPoints, trial, CharacteristicPoint.FIRST_LANDING, Result.CMRJ_FIRST_LANDING);
      AddCharPoint (tPoints, trial, CharacteristicPoint.SECOND_TAKEOFF, Result.CMRJ_SECOND_TAKEOFF);
      AddCharPoint (tPoints, trial, CharacteristicPoint.SECOND_LANDING, Result.CMRJ_SECOND_LANDING);
      AddCharPoint (tPoints, trial, CharacteristicPoint.START_OF_CONCENTRIC_PHASE, Result.CMRJ_REBOUND_UNWEIGHTING_DISPLACEMENT);
      AddCharPoint (tPoints, trial, CharacteristicPoint.PEAK_TAKEOFF_FORCE, Result.CMRJ_TAKEOFF_PEAK_FORCE);
      AddCharPoint (tPoints, trial, CharacteristicPoint.PEAK_LANDING_FORCE, Result.CMRJ_REBOUND_PEAK_DROP_LANDING_FORCE);
      AddCharPoint (tPoints, trial, CharacteristicPoint.PEAK_TAKEOFF_FORCE, Result.CMRJ_REBOUND_PEAK_DRIVEOFF_FORCE);
      // The trailing 0 matches the extra 0 argument EvaluateTrial passes when it adds these
      // concentric-start points.
      AddCharPoint (tPoints, trial, CharacteristicPoint.START_OF_CONCENTRIC_PHASE, Result.CMRJ_TAKEOFF_BEGIN_CONCENTRIC_PHASE, 0);
      AddCharPoint (tPoints, trial, CharacteristicPoint.START_OF_CONCENTRIC_PHASE, Result.CMRJ_REBOUND_BEGIN_CONCENTRIC_PHASE, 0);
    }

    /// <summary>
    /// Evaluate one trial of rebound jumping.
    /// </summary>
    protected override void EvaluateTrial (EvaluatorInput input, EvaluationResultContainer results)
    {
      var trial = input.Trial;
      var tPoints = input.TrialPoints;

      // Evaluation stops with no results when the body mass cannot be set up from the trial,
      // checked at the first sample's time.
      if (!SetupTrialBodyMass (input, results, tPoints[0].Time)) return;

      var lastPointIndex = tPoints.Count - 1;
      var lastPoint = tPoints[lastPointIndex];
      // After each takeoff, this many samples, the count PointsInPeriodMS gives for 50 ms, are
      // skipped before searching for a landing.
      var unweightingPoints = PointsInPeriodMS (50);

      /// find takeoff
      var takeoff1Index = ForwardToTakeoff (tPoints, 0, trial.Limb);
      if (takeoff1Index < 0)
      {
        results.AddMessage (trial, trial.StartTime, Resources.TRIAL_VALIDATION_TAKEOFF_NOT_FOUND);
        return;
      }
      results.AddTimeResult (Result.CMRJ_FIRST_TAKEOFF, tPoints[takeoff1Index]);
      results.AddCharacteristicPoint (CharacteristicPoint.FIRST_TAKEOFF, tPoints[takeoff1Index]);

      /// find peak takeoff force before takeoff
      var (takeoffPoint, takeoffAveragePoint, takeoffAbsolutePoint) = tPoints.MaxPointSet (0, takeoff1Index);
      if (takeoffPoint is null)
      {
        results.AddMessage (trial, lastPoint.Time, Resources.TRIAL_VALIDATION_PEAK_TAKEOFF_FORCE_NOT_FOUND);
        return;
      }
      var peakTakeoffIndex = tPoints.IndexByTime (takeoffPoint.Time);
      results.AddResultSet (Result.CMRJ_TAKEOFF_PEAK_FORCE, takeoffPoint, takeoffAveragePoint, takeoffAbsolutePoint);
      results.AddCombinedResult (Result.CMRJ_TAKEOFF_BM_REL_PEAK_FORCE, takeoffPoint / BodyMass);
      results.AddCharacteristicPoint (CharacteristicPoint.PEAK_TAKEOFF_FORCE, takeoffPoint);

      /// find unweighting phase start
      var unweightingPoint = FindStartOfMovement (input, takeoffPoint, results);
      var unweightingPointIndex = tPoints.IndexByTime (unweightingPoint.Time);
      results.AddTimeResult (Result.START_OF_MOVEMENT, unweightingPoint);
      // The threshold is the distance of the start sample's force from BodyForce; for example, 700
      // N body force and a 640 N sample give 60.
      results.AddCombinedResult (Result.START_OF_MOVEMENT_THRESHOLD, Math.Abs (BodyForce - unweightingPoint.Z), unweightingPoint.Time);
      results.AddCharacteristicPoint (CharacteristicPoint.START_OF_MOVEMENT, unweightingPoint);

      /// find first landing after takeoff
      var landing1Index = ForwardToLanding (tPoints, takeoff1Index + unweightingPoints);
      if (landing1Index < 0)
      {
        results.AddMessage (trial, trial.StartTime, Resources.TRIAL_VALIDATION_T1_NOT_FOUND);
        return;
      }
      results.AddTimeResult (Result.CMRJ_FIRST_LANDING, tPoints[landing1Index]);
      results.AddCharacteristicPoint (CharacteristicPoint.FIRST_LANDING, tPoints[landing1Index]);

      /// find second takeoff
      var takeoff2Index = ForwardToTakeoff (tPoints, landing1Index, trial.Limb);
      if (takeoff2Index < 0)
      {
        results.AddMessage (trial, lastPoint.Time, Resources.TRIAL_VALIDATION_T2_NOT_FOUND);
        return;
      }
      results.AddTimeResult (Result.CMRJ_SECOND_TAKEOFF, tPoints[takeoff2Index]);
      results.AddCharacteristicPoint (CharacteristicPoint.SECOND_TAKEOFF, tPoints[takeoff2Index]);

      /// find second landing after second takeoff
      var landing2Index = ForwardToLanding (tPoints, takeoff2Index + unweightingPoints);
      if (landing2Index < 0)
      {
        results.AddMessage (trial, trial.StartTime, Resources.TRIAL_VALIDATION_T3_NOT_FOUND);
        return;
      }
      results.AddTimeResult (Result.CMRJ_SECOND_LANDING, tPoints[landing2Index].Time);
      results.AddCharacteristicPoint (CharacteristicPoint.SECOND_LANDING, tPoints[landing2Index]);

      /// recalculate performance graphs from the start of integration
      var takeoffSamplePeriodStart = FindStartOfIntegration (input, unweightingPoint);
      var takeoffSamplePeriodStartIndex = tPoints.IndexByTime (takeoffSamplePeriodStart);
      results.AddTimeResult (Result.START_OF_INTEGRATION, takeoffSamplePeriodStart);
      CalculatePerformanceGraphs (tPoints, BodyMass, 0, 0, takeoffSamplePeriodStart, results);

      /// calculate phase boundary values
      var performanceGraphs = results.PerformanceGraphs;
      // With ExpectEccentricPhase, the concentric start is searched between the start of movement
      // and first takeoff, falling back to the start of movement if none is found. Without it, the
      // start of movement is used directly, which makes the eccentric duration below zero.
      var eccentricPhaseStart = ExpectEccentricPhase
        ? FindStartOfConcentricPhase (input, unweightingPoint.Time, tPoints[takeoff1Index].Time, performanceGraphs) ?? unweightingPoint
        : unweightingPoint;
      var eccentricPhaseStartIndex = tPoints.IndexByTime (eccentricPhaseStart.Time);
      results.AddTimeResult (Result.CMRJ_TAKEOFF_BEGIN_CONCENTRIC_PHASE, eccentricPhaseStart);
      results.AddCharacteristicPoint (CharacteristicPoint.START_OF_CONCENTRIC_PHASE, eccentricPhaseStart.Time, 0);
      var eccentricPhaseStartDisplacement = performanceGraphs.DisplacementGraph[eccentricPhaseStartIndex].Z;
      // The displacement at the concentric start is scaled by 100 and stored as countermovement
      // depth.
      results.AddCombinedResult (Result.CMRJ_TAKEOFF_COUNTERMOVEMENT_DEPTH, eccentricPhaseStartDisplacement * 100, eccentricPhaseStart.Time);

      /// calculate unweighting phase values
      var unweightingPhaseDuration = tPoints[takeoff1Index].Time - unweightingPoint.Time;
      results.AddCombinedResult (Result.CMRJ_TAKEOFF_CONTRACTION_TIME, unweightingPhaseDuration, tPoints[takeoff1Index].Time);
      var eccentricPhaseDuration = eccentricPhaseStart.Time - unweightingPoint.Time;
      results.AddResult (EvaluationResult.CombinedResult (Result.CMRJ_TAKEOFF_ECC_DURATION, eccentricPhaseDuration, eccentricPhaseStart.Time), true);
      // The concentric phase is the part of the contraction time left after the eccentric phase.
      // For example, 0.60 s minus 0.35 s gives 0.25 s.
      var brakingPhaseDuration = unweightingPhaseDuration - eccentricPhaseDuration;
      results.AddResult (EvaluationResult.CombinedResult (Result.CMRJ_TAKEOFF_CONCENTRIC_DURATION, brakingPhaseDuration, tPoints[takeoff1Index].Time), true);

      // Impulse is taken against BodyForce over the samples from the concentric start to first
      // takeoff.
      var unweightingPhaseImpulse = tPoints.Impulse (BodyForce, eccentricPhaseStartIndex, takeoff1Index);
      results.AddResultSet (Result.CMRJ_TAKEOFF_CONCENTRIC_IMPULSE, unweightingPhaseImpulse);

      var unweightingPhaseForceAverage = tPoints.Average (eccentricPhaseStart.Time, tPoints[takeoff1Index].Time);
      results.AddResultSet (Result.CMRJ_TAKEOFF_CONCENTRIC_MEAN_FORCE, unweightingPhaseForceAverage);
      results.AddCombinedResult (Result.CMRJ_TAKEOFF_BM_REL_CONCENTRIC_MEAN_FORCE, unweightingPhaseForceAverage.Z / BodyMass, tPoints[takeoff1Index].Time);

      /// calculate concentric phase values
      var (takeoffMaxPoint, takeoffAverage, takeoffAbsolute) = tPoints.MaxPointSet (eccentricPhaseStartIndex, takeoff1Index);
      results.AddResultSet (Result.CMRJ_TAKEOFF_CONCENTRIC_PEAK_FORCE, takeoffMaxPoint, takeoffAverage, takeoffAbsolute);
      results.AddCombinedResult (Result.CMRJ_TAKEOFF_BM_REL_CONCENTRIC_PEAK_FORCE, takeoffMaxPoint.Z / BodyMass, takeoffMaxPoint.Time);
      var peakVelocity = performanceGraphs.VelocityGraph.MaxPoint (eccentricPhaseStartIndex, takeoff1Index, ResultLimb.Both);
      results.AddCombinedResult (Result.CMRJ_TAKEOFF_CONCENTRIC_PEAK_VELOCITY, peakVelocity);
      // The lowest force between the start of movement and the concentric start marks the
      // beginning of the braking phase. Its time is stored as both value and time.
      var minimumForceIndex = tPoints.MinPointIndex (unweightingPointIndex, eccentricPhaseStartIndex, ResultLimb.Both);
      results.AddCombinedResult (Result.CMRJ_TAKEOFF_BEGIN_BRAKING_PHASE, tPoints[minimumForceIndex].Time,
          tPoints[minimumForceIndex].Time);
      // The lowest velocity in the same span is the fastest downward movement. It marks the start
      // of eccentric deceleration and also supplies the eccentric peak velocity.
      var maximumDownwardVelocityIndex = performanceGraphs.VelocityGraph.MinPointIndex (unweightingPointIndex,
          eccentricPhaseStartIndex, ResultLimb.Both);
      results.AddCombinedResult (Result.CMRJ_TAKEOFF_BEGIN_ECC_DECEL_PHASE, tPoints[maximumDownwardVelocityIndex].Time,
          tPoints[maximumDownwardVelocityIndex].Time);
      results.AddCombinedResult (Result.CMRJ_TAKEOFF_ECC_PEAK_VELOCITY, performanceGraphs.VelocityGraph[maximumDownwardVelocityIndex]);

      /// impulse from minimum force to start of concentric phase
      var unweightingPowerImpulsePositive = tPoints.Impulse (BodyForce, minimumForceIndex,
          eccentricPhaseStartIndex);
      results.AddResultSet (Result.CMRJ_TAKEOFF_ECC_DECEL_IMPULSE, unweightingPowerImpulsePositive);
      results.AddCombinedResult (Result.CMRJ_TAKEOFF_BM_REL_ECC_DECEL_IMPULSE,
          unweightingPowerImpulsePositive.Z / BodyMass, unweightingPowerImpulsePositive.Time);

      /// braking phase impulse
      var brakingPowerImpulsePositive = tPoints.Impulse (BodyForce, maximumDownwardVelocityIndex,
          eccentricPhaseStartIndex);
      results.AddResultSet (Result.CMRJ_TAKEOFF_ECC_BRAKING_IMPULSE, brakingPowerImpulsePositive);
      results.AddCombinedResult (Result.CMRJ_TAKEOFF_BM_REL_ECC_BRAKING_IMPULSE, brakingPowerImpulsePositive.Z / BodyMass,
          brakingPowerImpulsePositive.Time);

      /// rate of force development in braking phase
      var brakingRfd = new RFD (tPoints[maximumDownwardVelocityIndex], eccentricPhaseStart);
      results.AddResultSet (Result.CMRJ_TAKEOFF_ECC_DECEL_RFD, brakingRfd.Rfd);
      results.AddResult (Result.CMRJ_TAKEOFF_BM_REL_ECC_DECEL_RFD, ResultLimb.Both, brakingRfd.Rfd.Z / BodyMass, brakingRfd.Rfd.Time);

      // An eccentric peak force is recorded only when MaxPointSet finds a point between the start
      // of movement and the concentric start.
      var (peakRetakeoffPoint, peakRetakeoffAveragePoint, peakRetakeoffAbsolutePoint) =
          tPoints.MaxPointSet (unweightingPointIndex, eccentricPhaseStartIndex);
      if (!(peakRetakeoffPoint is null))
      {
        results.AddResultSet (Result.CMRJ_TAKEOFF_ECC_PEAK_FORCE, peakRetakeoffPoint, peakRetakeoffAveragePoint,
            peakRetakeoffAbsolutePoint);
        results.AddCombinedResult (Result.CMRJ_TAKEOFF_BM_REL_ECC_PEAK_FORCE, peakRetakeoffPoint / BodyMass);
      }

      var powerPoint = performanceGraphs.PowerGraph.MaxPoint (unweightingPointIndex, eccentricPhaseStartIndex, ResultLimb.Both);
      results.AddCombinedResult (Result.CMRJ_TAKEOFF_ECC_PEAK_POWER, powerPoint);
      results.AddCombinedResult (Result.CMRJ_TAKEOFF_BM_REL_ECC_PEAK_POWER, powerPoint / BodyMass);

      // The unloading impulse covers the samples from the start of movement to the
      // fastest-downward sample.
      var unweightingPhaseImpulseTotal = tPoints.Impulse (BodyForce, unweightingPointIndex, maximumDownwardVelocityIndex);
      results.AddResultSet (Result.CMRJ_TAKEOFF_ECC_UNLOADING_IMPULSE, unweightingPhaseImpulseTotal);

      /// jump height
      var timeInAir = tPoints[landing1Index].Time - tPoints[takeoff1Index].Time;
      results.AddCombinedResult (Result.CMRJ_TAKEOFF_FLIGHT_TIME, timeInAir, tPoints[landing1Index].Time);
      var jumpHeight = MathHelper.JumpHeight (timeInAir);
      results.AddCombinedResult (Result.CMRJ_TAKEOFF_JUMP_HEIGHT, jumpHeight, tPoints[landing1Index].Time);
      results.AddCombinedResult (Result.CMRJ_TAKEOFF_JUMP_HEIGHT_INCHES, MathHelper.Cms2Inches (jumpHeight), tPoints[landing1Index].Time);
      var jumpVelocity = performanceGraphs.VelocityGraph[takeoff1Index].Z;
      // The height comes from takeoff velocity as 100·v²/(2·9.80665). For example, v = 2.5 gives
      // 625 / 19.6133 ≈ 31.9.
      var jumpHeightVelocity = 100 * jumpVelocity * jumpVelocity / (2 * 9.80665);
      results.AddCombinedResult (Result.CMRJ_TAKEOFF_JUMP_HEIGHT_IMP_MOM, jumpHeightVelocity, tPoints[takeoff1Index].Time);
      results.AddCombinedResult (Result.CMRJ_TAKEOFF_JUMP_HEIGHT_IMP_MOM_INCHES, MathHelper.Cms2Inches (jumpHeightVelocity), tPoints[takeoff1Index].Time);
      // Both ratios divide by the contraction time, so they are left out when it is zero or
      // negative.
      if (unweightingPhaseDuration > 0)
      {
        results.AddCombinedResult (Result.CMRJ_TAKEOFF_FLIGHT_CONTRACTION_TIME_RATIO, timeInAir / unweightingPhaseDuration, tPoints[takeoff1Index].Time);
        results.AddCombinedResult (Result.CMRJ_TAKEOFF_RSI_MODIFIED, jumpHeight / unweightingPhaseDuration, tPoints[landing1Index].Time);
        results.AddCombinedResult (Result.CMRJ_TAKEOFF_RSI_MODIFIED_IMP_MOM, jumpHeightVelocity / unweightingPhaseDuration, tPoints[landing1Index].Time);
      }

      // The force sample at the concentric start is recorded as the force at zero velocity.
      results.AddResultSet (Result.CMRJ_TAKEOFF_FORCE_AT_ZERO_VELOCITY, tPoints[eccentricPhaseStartIndex]);
      results.AddCombinedResult (Result.CMRJ_TAKEOFF_BM_REL_FORCE_AT_ZERO_VELOCITY, tPoints[eccentricPhaseStartIndex] / BodyMass);

      /// concentric phase impulse split into halves
      var concentricPhaseMiddleIndex = (eccentricPhaseStartIndex + takeoff1Index) / 2;
      var concentricImpulse1 = tPoints.Impulse (BodyForce, eccentricPhaseStartIndex, concentricPhaseMiddleIndex);
      results.AddResultSet (Result.CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P1, concentricImpulse1);
      var concentricImpulse2 = tPoints.Impulse (BodyForce, concentricPhaseMiddleIndex, takeoff1Index);
      results.AddResultSet (Result.CMRJ_TAKEOFF_CONCENTRIC_IMPULSE_P2, concentricImpulse2);
      // This divides the second half by the first. A first half with zero impulse is not guarded
      // against.
      results.AddResultSet (Result.CMRJ_TAKEOFF_CON_P2_CON_P1_IMPULSE_RATIO, concentricImpulse2 / concentricImpulse1);

      // Net peak force per unit mass: for example, (1900 − 700) / 70 ≈ 17.1.
      var peakTakeoffForceNetRel = (takeoffPoint.Z - BodyForce) / BodyMass;
      results.AddCombinedResult (Result.CMRJ_TAKEOFF_BM_REL_PEAK_NET_FORCE, peakTakeoffForceNetRel, takeoffPoint.Time);

      var concentricPowerPoint = performanceGraphs.PowerGraph.MaxPoint (eccentricPhaseStartIndex, takeoff1Index, ResultLimb.Both);
      results.AddCombinedResult (Result.CMRJ_TAKEOFF_CONCENTRIC_PEAK_POWER, concentricPowerPoint);
      results.AddCombinedResult (Result.CMRJ_TAKEOFF_BM_REL_CONCENTRIC_PEAK_POWER, concentricPowerPoint / BodyMass);

      // The range is searched from the peak takeoff sample relative to BodyForce, then normalised
      // to stay within the start of movement and first takeoff. Positive impulse is summed only
      // over it.
      var takeoffImpulseRange = tPoints.RangeToBelowThreshold (BodyForce, peakTakeoffIndex, unweightingPointIndex,
          takeoff1Index, ResultLimb.Both).Normalise (unweightingPointIndex, takeoff1Index);
      var positiveTakeoffImpulse = tPoints.PositiveImpulse (BodyForce, takeoffImpulseRange.Start, takeoffImpulseRange.End);
      results.AddResultSet (Result.CMRJ_TAKEOFF_POSITIVE_IMPULSE, positiveTakeoffImpulse);

      /// calculate second landing values
      var eccentricPhaseStart2 = ExpectEccentricPhase
        ? FindStartOfConcentricPhase (input, tPoints[landing1Index].Time, tPoints[takeoff2Index].Time, performanceGraphs) ?? tPoints[landing1Index]
        : tPoints[landing1Index];
      var eccentricPhaseStart2Index = tPoints.IndexByTime (eccentricPhaseStart2.Time);
      results.AddTimeResult (Result.CMRJ_REBOUND_BEGIN_CONCENTRIC_PHASE, eccentricPhaseStart2);
      results.AddCharacteristicPoint (CharacteristicPoint.START_OF_CONCENTRIC_PHASE, eccentricPhaseStart2.Time, 0);
      var eccentricPhaseStart2Displacement = performanceGraphs.DisplacementGraph[eccentricPhaseStart2Index].Z;
      results.AddCombinedResult (Result.CMRJ_REBOUND_COUNTERMOVEMENT_DEPTH, eccentricPhaseStart2Displacement * 100, eccentricPhaseStart2.Time);
      // The code looks back from the second concentric start, no further than first landing, for a
      // run of decreasing points. When one is found, its lowest force marks the second unweighting
      // start; otherwise the concentric start index is used.
      var unweightingPhase2Range = tPoints.BackToTypeOfPointRange (TypeOfPoint.Decrease,
        eccentricPhaseStart2Index, landing1Index);
      var unweightingPhase2StartIndex = !(unweightingPhase2Range is null)
        ? tPoints.MinPointIndex (unweightingPhase2Range.Start, unweightingPhase2Range.End,
          ResultLimb.Both)
        : eccentricPhaseStart2Index;
      var unweightingPointDisplacement2 = performanceGraphs.DisplacementGraph[unweightingPhase2StartIndex];
      results.AddCombinedResult (Result.CMRJ_REBOUND_UNWEIGHTING_DISPLACEMENT, unweightingPointDisplacement2);
      // This concentric-start point carries the displacement-graph sample, which
      // RegenerateTrialPerformanceGraphs restores from the unweighting displacement result.
      results.AddCharacteristicPoint (CharacteristicPoint.START_OF_CONCENTRIC_PHASE, unweightingPointDisplacement2);

      /// minimum displacement between first landing and second takeoff
      var peakKneeFlexionIndex2 = performanceGraphs.DisplacementGraph.MinPointIndex (landing1Index, takeoff2Index, ResultLimb.Both);
      if (peakKneeFlexionIndex2 < 0)
      {
        results.AddMessage (trial, lastPoint.Time, Resources.TRIAL_VALIDATION_CONCENTRIC_PHASE_BEGIN_NOT_FOUND);
        return;
      }
      var kneeAngleAtLanding2 = Math.Abs (performanceGraphs.DisplacementGraph[peakKneeFlexionIndex2].Z);
      // Downward excursion is the highest displacement during the first flight minus the
      // displacement at first landing, scaled by 100.
      var eccentricDownwardDisplacement2 = performanceGraphs.DisplacementGraph.Maximum (takeoff1Index, landing1Index, ResultLimb.Both) -
                                          performanceGraphs.DisplacementGraph[landing1Index].Z;
      results.AddCombinedResult (Result.CMRJ_REBOUND_DOWNWARD_EXCURSION, 100 * eccentricDownwardDisplacement2, tPoints[landing1Index].Time);

      /// peak landing
      var (maxNegativePoint2, maxNegativePointAverage2, maxNegativePointAbsolute2) =
          tPoints.MaxPointSet (landing1Index, unweightingPhase2StartIndex);
      if (!(maxNegativePoint2 is null))
      {
        results.AddResultSet (Result.CMRJ_REBOUND_PEAK_DROP_LANDING_FORCE, maxNegativePoint2, maxNegativePointAverage2,
            maxNegativePointAbsolute2);
        results.AddCharacteristicPoint (CharacteristicPoint.PEAK_LANDING_FORCE, maxNegativePoint2);

        // The division runs only for a positive divisor. The same result key then also gets a
        // combined value: the divided point scaled by excursion over BodyForce.
        if (kneeAngleAtLanding2 > 0)
        {
          var maxNegativePointRel = maxNegativePoint2 / kneeAngleAtLanding2;
          results.AddResultSet (Result.CMRJ_REBOUND_BM_REL_PEAK_DROP_LANDING_FORCE, maxNegativePointRel,
              maxNegativePointAverage2 / kneeAngleAtLanding2, maxNegativePointAbsolute2 / kneeAngleAtLanding2);
          maxNegativePointRel *= eccentricDownwardDisplacement2 / BodyForce;
          results.AddCombinedResult (Result.CMRJ_REBOUND_BM_REL_PEAK_DROP_LANDING_FORCE, maxNegativePointRel);
        }
      }

      // Drive-off peak force is searched from the second unweighting start to second takeoff,
      // scaled the same way as the landing peak.
      var (maxKneeRecoveryPoint2, kneeRecoveryAveragePoint2, kneeRecoveryAbsolutePoint2) =
          tPoints.MaxPointSet (unweightingPhase2StartIndex, takeoff2Index);
      if (!(maxKneeRecoveryPoint2 is null))
      {
        results.AddResultSet (Result.CMRJ_REBOUND_PEAK_DRIVEOFF_FORCE, maxKneeRecoveryPoint2, kneeRecoveryAveragePoint2,
            kneeRecoveryAbsolutePoint2);
        results.AddCharacteristicPoint (CharacteristicPoint.PEAK_TAKEOFF_FORCE, maxKneeRecoveryPoint2);

        if (kneeAngleAtLanding2 > 0)
        {
          var peakKneeRecoveryPointRel = maxKneeRecoveryPoint2 / kneeAngleAtLanding2;
          results.AddResultSet (Result.CMRJ_REBOUND_BM_REL_PEAK_DRIVEOFF_FORCE, peakKneeRecoveryPointRel,
              kneeRecoveryAveragePoint2 / kneeAngleAtLanding2, kneeRecoveryAbsolutePoint2 / kneeAngleAtLanding2);
          peakKneeRecoveryPointRel *= eccentricDownwardDisplacement2 / BodyForce;
          results.AddCombinedResult (Result.CMRJ_REBOUND_BM_REL_PEAK_DRIVEOFF_FORCE, peakKneeRecoveryPointRel);
        }
      }

      /// concentric phase values in second contact
      var concentricPhaseImpulse2 = tPoints.Impulse (BodyForce, eccentricPhaseStart2Index, takeoff2Index);
      results.AddResultSet (Result.CMRJ_REBOUND_CONCENTRIC_IMPULSE, concentricPhaseImpulse2);
      var concentricPhaseAbsoluteImpulse2 = tPoints.AbsoluteImpulse (eccentricPhaseStart2Index, takeoff2Index);
      results.AddCombinedResult (Result.CMRJ_REBOUND_BM_REL_ABS_CON_IMPULSE, concentricPhaseAbsoluteImpulse2 / BodyMass);
      var concentricForceAverage2 = tPoints.Average (eccentricPhaseStart2Index, takeoff2Index);
      results.AddResultSet (Result.CMRJ_REBOUND_CONCENTRIC_MEAN_FORCE, concentricForceAverage2);
      results.AddCombinedResult (Result.CMRJ_REBOUND_BM_REL_CON_MEAN_FORCE, concentricForceAverage2 / BodyMass);
      var peakVelocity2 = performanceGraphs.VelocityGraph.MaxPoint (eccentricPhaseStart2Index, takeoff2Index, ResultLimb.Both);
      results.AddCombinedResult (Result.CMRJ_REBOUND_CONCENTRIC_PEAK_VELOCITY, peakVelocity2);

      /// contact time between first landing and second takeoff
      var contactTime2 = tPoints[takeoff2Index].Time - tPoints[landing1Index].Time;
      results.AddCombinedResult (Result.CMRJ_REBOUND_CONTACT_TIME, contactTime2, tPoints[landing1Index].Time);

      /// peak force and rate of force development in second contact
      var (peakContactPoint2, peakContactAveragePoint2, peakContactAbsolutePoint2) =
          tPoints.MaxPointSet (landing1Index, takeoff2Index);
      if (peakContactPoint2 is null)
      {
        results.AddMessage (trial, tPoints[takeoff2Index].Time, Resources.TRIAL_VALIDATION_PEAK_LANDING_FORCE_NOT_FOUND);
        return;
      }
      results.AddResultSet (Result.CMRJ_REBOUND_PEAK_IMPACT_FORCE, peakContactPoint2, peakContactAveragePoint2,
          peakContactAbsolutePoint2);
      // Three rates of force development run from the first landing sample to the peak, average
      // and absolute points of the second contact.
      var landingRfd00 = new RFD (tPoints[landing1Index], peakContactPoint2);
      var landingRfd10 = new RFD (tPoints[landing1Index], peakContactAveragePoint2);
      var landingRfd20 = new RFD (tPoints[landing1Index], peakContactAbsolutePoint2);
      results.AddResultSet (Result.CMRJ_REBOUND_DROP_LANDING_RFD, landingRfd00.Rfd, landingRfd10.Rfd, landingRfd20.Rfd);

      /// unweighting phase duration in second landing
      var unweightingPhaseDuration2 = tPoints[eccentricPhaseStart2Index].Time - tPoints[landing1Index].Time;
      results.AddCombinedResult (Result.CMRJ_REBOUND_ECC_DURATION, unweightingPhaseDuration2,
          tPoints[eccentricPhaseStart2Index].Time);

      /// unweighting phase impulse in second landing
      var unweightingPhase2Impulse =
          tPoints.Impulse (BodyForce, landing1Index, eccentricPhaseStart2Index);
      results.AddResultSet (Result.CMRJ_REBOUND_ECC_IMPULSE, unweightingPhase2Impulse);

      /// 2nd flight time
      var timeInAir2 = tPoints[landing2Index].Time - tPoints[takeoff2Index].Time;
      results.AddCombinedResult (Result.CMRJ_REBOUND_FLIGHT_TIME, timeInAir2, tPoints[landing2Index].Time);
      var jumpHeight2 = MathHelper.JumpHeight (timeInAir2);
      results.AddCombinedResult (Result.CMRJ_REBOUND_JUMP_HEIGHT, jumpHeight2, tPoints[landing2Index].Time);
      results.AddCombinedResult (Result.CMRJ_REBOUND_JUMP_HEIGHT_INCHES, MathHelper.Cms2Inches (jumpHeight2), tPoints[landing2Index].Time);
      var jumpVelocity2 = performanceGraphs.VelocityGraph[takeoff2Index].Z;
      var jumpHeightVelocity2 = 100 * jumpVelocity2 * jumpVelocity2 / (2 * 9.80665);
      results.AddCombinedResult (Result.CMRJ_REBOUND_JUMP_HEIGHT_IMP_MOM, jumpHeightVelocity2, tPoints[takeoff2Index].Time);
      results.AddCombinedResult (Result.CMRJ_REBOUND_JUMP_HEIGHT_IMP_MOM_INCHES, MathHelper.Cms2Inches (jumpHeightVelocity2), tPoints[takeoff2Index].Time);

      // This is the force sample at the second concentric start, taken from tPoints rather than
      // from the displacement graph.
      var minDisplacementPoint = tPoints[eccentricPhaseStart2Index];
      results.AddResultSet (Result.CMRJ_REBOUND_CONTACT_TROUGH, minDisplacementPoint);
      results.AddCombinedResult (Result.CMRJ_REBOUND_BM_REL_CONTACT_TROUGH, minDisplacementPoint / BodyMass);

      var peakPowerPoint2 = performanceGraphs.PowerGraph.MaxPoint (landing1Index, takeoff2Index, ResultLimb.Both);
      results.AddCombinedResult (Result.CMRJ_REBOUND_PEAK_POWER, peakPowerPoint2);
      results.AddCombinedResult (Result.CMRJ_REBOUND_BM_REL_PEAK_POWER, peakPowerPoint2 / BodyMass);

      /// calculate ratios
      results.AddCombinedResult (Result.CMRJ_REBOUND_FLIGHT_CONTACT_TIME_RATIO, timeInAir2 / contactTime2, tPoints[landing2Index].Time);
      results.AddCombinedResult (Result.CMRJ_REBOUND_RSI, jumpHeight2 / contactTime2, tPoints[landing2Index].Time);

      /// peak force after second landing
      var lastPointIndex2 = tPoints.Count - 1;
      // The peak visible after second landing is searched from that landing to the last sample.
      var (maxRetakeoffPoint, retakeoffAveragePoint, retakeoffAbsolutePoint) =
          tPoints.MaxPointSet (landing2Index, lastPointIndex2);
      results.AddResultSet (Result.CMRJ_REBOUND_PEAK_VISIBLE_DRIVEOFF_FORCE, maxRetakeoffPoint, retakeoffAveragePoint,
          retakeoffAbsolutePoint);
      var peakVisibleRetakeoffPointRel = (maxRetakeoffPoint.Z - BodyForce) / BodyMass;
      results.AddCombinedResult (Result.CMRJ_REBOUND_BM_REL_PEAK_VISIBLE_DRIVEOFF_FORCE, peakVisibleRetakeoffPointRel,
          maxRetakeoffPoint.Time);

      /// rate of force development after second landing
      var takeoffRfd00 = new RFD (tPoints[landing2Index], maxRetakeoffPoint);
      var takeoffRfd10 = new RFD (tPoints[landing2Index], retakeoffAveragePoint);
      var takeoffRfd20 = new RFD (tPoints[landing2Index], retakeoffAbsolutePoint);
      results.AddResultSet (Result.CMRJ_REBOUND_DRIVEOFF_RFD, takeoffRfd00.Rfd, takeoffRfd10.Rfd, takeoffRfd20.Rfd);

      // Jump parameters are updated only when every step above succeeded, since each failure
      // returns before reaching here.
      EvaluatorOptions.UpdateJumpParams (input.Jump);
    }
  }
}
