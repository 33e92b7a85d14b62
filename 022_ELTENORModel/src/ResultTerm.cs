/*
 * Pairs a result definition with a limb and asks the definition for that limb's name, unit,
 * decimal places, description and reference id. When the definition is null, each of these falls
 * back to a neutral default. Two terms are equal when their reference ids match, and the hash code
 * follows the same rule. Values are converted between stored and displayed scale using the unit's
 * scale factor. SingleRFD and RFD hold two data points and the slope of Z (or ZLeft/ZRight) over
 * time between them.
 */
using EnumDescriptionAttribute = ELTENOR.Library.EnumDescriptionAttribute;
using EnumUtils = ELTENOR.Library.EnumUtils;
using Newtonsoft.Json;
using ELTENOR.Library;
using ELTENOR.Model.Properties;
using System;

namespace ELTENOR.Model
{
    //
    //  A result term for single or bilateral result
    //  - result definition + limb.
    //  
    public class ResultTerm : IDeepCopyable<ResultTerm>
    {
        //  Parents
        public ResultDefinition ResultDefinition { get; }
        public ResultLimb ResultLimb { get; }
        public Result Result
        {
            // With no definition, Result is NONE; the other members similarly fall back to 0,
            // empty text or NoUnit.
            get { return ResultDefinition == null ? Result.NONE : ResultDefinition.Result; }
        }
        public int ResultId
        {
            get { return ResultDefinition == null ? 0 : ResultDefinition.ResultId; }
        }
        public String ReferenceId
        {
            // ReferenceId drives Equals and GetHashCode; every term without a definition yields
            // "", so such terms all compare equal.
            get { return ResultDefinition == null ? "" : ResultDefinition.ReferenceId(ResultLimb); }
        }
        //  Members
        public UnitType ResultUnit
        {
            get { return ResultDefinition == null ? UnitType.NoUnit : ResultDefinition.ResultUnit(ResultLimb); }
        }
        // format decimal places
        public int ResultFormatDPs
        {
            get { return ResultDefinition == null ? 0 : ResultDefinition.ResultFormatDPs(ResultLimb); }
        }
        public String ResultName
        {
            get { return ResultDefinition == null ? "" : ResultDefinition.ResultName(ResultLimb); }
        }
        public String ResultNameWithUnit
        {
            get { return ResultDefinition == null ? "" : ResultDefinition.ResultNameWithUnit(ResultLimb); }
        }
        public String ResultDescription
        {
            get { return ResultDefinition == null ? "" : ResultDefinition.ResultDescription(ResultLimb); }
        }
        //  Constructors
        public ResultTerm(ResultDefinition defn, ResultLimb limb)
        {
            ResultDefinition = defn;
            ResultLimb = limb;
        }
        public string FormatValue(double value, bool withUnits = false, bool fixedDPs = true)
        {
            return ResultDefinition.FormatValue(value, ResultLimb, withUnits, fixedDPs);
        }
        public string FormatValueWithName(double value, bool withUnits = false, bool fixedDPs = true, bool shortName = false)
        {
            return ResultDefinition.FormatValueWithName(value, ResultLimb, withUnits, fixedDPs, shortName);
        }
        public double RoundValue(double value)
        {
            int dps = ResultFormatDPs;
            double factor = ResultUnit.UnitScaleFactor();
            // Scales to the display unit, then rounds to the format's decimal places, using 3 when
            // that count is negative. Example: Millisecond unit, value 0.24687 and 1 decimal place
            // gives 246.87, which rounds to 246.9.
            return Math.Round(value * factor, dps >= 0 ? dps : 3);
        }
        public double ScaleValue(double value)
        {
            double factor = ResultUnit.UnitScaleFactor();
            // Stored value to displayed value; for example, CentimeterSI turns 1.25 into 125.
            return value * factor;
        }
        public double ScaleToStoredValue(double value)
        {
            double factor = ResultUnit.UnitScaleFactor();
            // The inverse of ScaleValue: 125 in CentimeterSI becomes 1.25 again.
            return value / factor;
        }
        public ResultTerm DeepCopy()
        {
            // Only the term is new; the same ResultDefinition instance is shared.
            ResultTerm copy = new ResultTerm(ResultDefinition, ResultLimb);
            return copy;
        }
        public override bool Equals(object obj)
        {
            //  Check for null values and compare run-time types.
            if (!(obj is ResultTerm objRT))
            {
                return false;
            }
            if (ReferenceEquals(objRT, this))
            {
                return true;
            }
            // Different instances with the same reference id, even with separate definition
            // objects, are equal.
            return ReferenceId == objRT.ReferenceId;
        }
        public override int GetHashCode()
        {
            return ReferenceId.GetHashCode();
        }
        public override string ToString()
        {
            return ResultName;
        }
    }

    public class SingleRFD : IDeepCopyable<SingleRFD>
    {
        public DataPoint StartPoint { get; set; }
        public DataPoint EndPoint { get; set; }
        public double Rfd { get; set; }

        public SingleRFD(DataPoint startPoint, DataPoint endPoint, double rfd)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
            Rfd = rfd;
        }
        public static SingleRFD CombinedRFD(DataPoint startPoint, DataPoint endPoint)
        {
            double deltaT = endPoint.Time - startPoint.Time;
            // The slope is the change in Z divided by elapsed time, and 0 when both points share a
            // time. Example: Z goes from 100 at 0.0 to 300 at 0.1, giving 2000.
            double rfd = deltaT != 0 ? (endPoint.Z - startPoint.Z) / deltaT : 0;

            return new SingleRFD(startPoint, endPoint, rfd);
        }
        public static SingleRFD LeftRFD(DataPoint startPoint, DataPoint endPoint)
        {
            double deltaT = endPoint.Time - startPoint.Time;
            // The same slope, computed on the left channel.
            double rfd = deltaT != 0 ? (endPoint.ZLeft - startPoint.ZLeft) / deltaT : 0;

            return new SingleRFD(startPoint, endPoint, rfd);
        }
        public static SingleRFD RightRFD(DataPoint startPoint, DataPoint endPoint)
        {
            double deltaT = endPoint.Time - startPoint.Time;
            // The same slope, computed on the right channel.
            double rfd = deltaT != 0 ? (endPoint.ZRight - startPoint.ZRight) / deltaT : 0;
            
            return new SingleRFD(startPoint, endPoint, rfd);
        }
        public SingleRFD DeepCopy()
        {
            // Both data points are deep-copied, so the copy does not share them with the original.
            return new SingleRFD(StartPoint.DeepCopy(), EndPoint.DeepCopy(), Rfd);
        }
    }

    public class RFD : IDeepCopyable<RFD>
    {
        public DataPoint StartPoint { get; set; }
        public DataPoint EndPoint { get; set; }
        public DataPoint Rfd { get; set; }

        public RFD(DataPoint startPoint, DataPoint endPoint, DataPoint rfd) {
            StartPoint = startPoint;
            EndPoint = endPoint;
            Rfd = rfd;
        }

        public RFD(DataPoint startPoint, DataPoint endPoint) {
            StartPoint = startPoint;
            EndPoint = endPoint;

            double deltaT = endPoint.Time - startPoint.Time;
            // All three slopes use one deltaT and fall back to 0 when it is zero.
            double rfdz = deltaT != 0 ? (endPoint.Z - startPoint.Z) / deltaT : 0;
            double rfdzl = deltaT != 0 ? (endPoint.ZLeft - startPoint.ZLeft) / deltaT : 0;
            double rfdzr = deltaT != 0 ? (endPoint.ZRight - startPoint.ZRight) / deltaT : 0;

            // Stored as a DataPoint at the end time, built in the order left, right, combined
            // after the time.
            Rfd = new DataPoint(endPoint.Time, rfdzl, rfdzr, rfdz);
        }

        public RFD DeepCopy()
        {
            return new RFD(StartPoint.DeepCopy(), EndPoint.DeepCopy(), Rfd.DeepCopy());
        }
    }
}
