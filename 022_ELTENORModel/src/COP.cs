/*
 * Tracks COP positions sample by sample, one COPData per side. Each COPData is chained from the
 * previous sample's data for the same side and carries step deltas, accumulated path lengths
 * (excursions) and coordinate ranges. COPPoint pairs a left and a right COPData at one time, and
 * it must be built in sample order with the previous point passed in so that the running totals
 * carry forward. The event args and ellipse classes are plain containers that carry these points
 * and fitted ellipses per platform.
 */
using System;

using ELTENOR.Library;
using ELTENOR.Sample;

namespace ELTENOR.Model
{
    public class COPData
    {
        public Double X;
        public Double Y;
        public Double DeltaX;
        public Double DeltaY;
        public Double DeltaLength;
        public Double ExcursionX;
        public Double ExcursionY;
        public Double ExcursionLength;
        public ValueRange RangeX { get; private set; }
        public ValueRange RangeY { get; private set; }

        /// <summary>
        /// A point at exactly (0, 0) counts as unset.
        /// </summary>
        public Boolean IsSet => X != 0 || Y != 0;
        /// <summary>
        /// The ranges are created here so that Equals and GetHashCode can call them without null
        /// checks.
        /// </summary>
        public COPData()
        {
            RangeX = new ValueRange();
            RangeY = new ValueRange();
        }

        public COPData(Double x, Double y, COPData prevCOP = null)
        {
            X = x;
            Y = y;

            // The first sample has no predecessor. Its deltas and excursions stay 0, and each
            // range spans only its own coordinate.
            if (prevCOP == null)
            {
                RangeX = new ValueRange(X, X);
                RangeY = new ValueRange(Y, Y);
                return;
            }

            DeltaX = x - prevCOP.X;
            DeltaY = y - prevCOP.Y;
            DeltaLength = MathHelper.Hypotenuse(DeltaX, DeltaY);

            // Excursions add absolute step sizes, so back-and-forth motion keeps growing them. For
            // example, a previous X of 1 with ExcursionX 2, followed by x = -2, gives DeltaX -3
            // and ExcursionX 5.
            ExcursionX = prevCOP.ExcursionX + Math.Abs(DeltaX);
            ExcursionY = prevCOP.ExcursionY + Math.Abs(DeltaY);
            ExcursionLength = prevCOP.ExcursionLength + DeltaLength;

            // The new ranges come from IncludeInRange on the previous sample's ranges, combined
            // with the new coordinate.
            RangeX = prevCOP.RangeX.IncludeInRange(x);
            RangeY = prevCOP.RangeY.IncludeInRange(y);
        }

        public override Boolean Equals(object obj)
        {
            COPData data = obj as COPData;
            if (data == null)
            {
                return false;
            }
            if (ReferenceEquals(data, this))
            {
                return true;
            }
            // Every field is compared exactly as a double, with no tolerance.
            return X == data.X && Y == data.Y && DeltaX == data.DeltaX
                   && DeltaY == data.DeltaY && DeltaLength == data.DeltaLength
                   && ExcursionX == data.ExcursionX && ExcursionY == data.ExcursionY
                   && ExcursionLength == data.ExcursionLength
                   && RangeX.Equals(data.RangeX) && RangeY.Equals(data.RangeY);
        }

        public override Int32 GetHashCode()
        {
            // The hash combines the same fields that Equals compares, so equal objects hash alike.
            return X.GetHashCode() ^ Y.GetHashCode() ^ DeltaX.GetHashCode() ^ DeltaY.GetHashCode() ^ DeltaLength.GetHashCode()
                   ^ ExcursionX.GetHashCode() ^ ExcursionY.GetHashCode() ^ ExcursionLength.GetHashCode()
                   ^ RangeX.GetHashCode() ^ RangeY.GetHashCode();
        }
    }

    public class COPPoint : ISample
    {
        public Double Time { get; set; }
        public COPData COPLeft { get; private set; }
        public COPData COPRight { get; private set; }

        /// <summary>
        /// These means are plain averages of the left and right accumulated excursions.
        /// </summary>
        public Double MeanExcursionX => (COPLeft.ExcursionX + COPRight.ExcursionX) / 2;
        public Double MeanExcursionY => (COPLeft.ExcursionY + COPRight.ExcursionY) / 2;
        public Double MeanExcursionLength => (COPLeft.ExcursionLength + COPRight.ExcursionLength) / 2;

        public COPPoint()
        {
            COPLeft = new COPData();
            COPRight = new COPData();
        }

        /// <summary>
        /// Each side chains only to the same side of prevCOPPoint. A null predecessor starts fresh
        /// totals on both sides.
        /// </summary>
        public COPPoint(DataPoint dataPoint, COPPoint prevCOPPoint = null)
        {
            Time = dataPoint.Time;
            COPLeft = new COPData(dataPoint.COPXLeft, dataPoint.COPYLeft, prevCOPPoint?.COPLeft);
            COPRight = new COPData(dataPoint.COPXRight, dataPoint.COPYRight, prevCOPPoint?.COPRight);
        }

        public COPPoint(Double time, Double xLeft, Double yLeft, Double xRight, Double yRight, COPPoint prevCOPPoint = null)
        {
            Time = time;
            COPLeft = new COPData(xLeft, yLeft, prevCOPPoint?.COPLeft);
            COPRight = new COPData(xRight, yRight, prevCOPPoint?.COPRight);
        }

        /// <summary>
        /// Only Left and Right map to a side. Any other ResultLimb value, including Both, throws
        /// ArgumentException.
        /// </summary>
        public COPData GetLimbCOP(ResultLimb limb)
        {
            switch (limb)
            {
                case ResultLimb.Left:
                    return COPLeft;
                case ResultLimb.Right:
                    return COPRight;
                default:
                    throw new ArgumentException("Invalid CoP limb", nameof(limb));
            }
        }

        public override Boolean Equals(object obj)
        {
            COPPoint point = obj as COPPoint;
            if (point == null)
            {
                return false;
            }
            if (ReferenceEquals(point, this))
            {
                return true;
            }
            return Time == point.Time && COPLeft.Equals(point.COPLeft) && COPRight.Equals(point.COPRight);
        }

        public override Int32 GetHashCode()
        {
            return Time.GetHashCode() ^ COPLeft.GetHashCode() ^ COPRight.GetHashCode();
        }
    }

    /// <summary>
    /// PlatformIdx and ResetIndex are fixed at construction; the point list and ellipse can be
    /// replaced afterwards.
    /// </summary>
    public class COPPointsReceivedEventArgs : EventArgs
    {
        public Int32 PlatformIdx { get; }
        public ISampleList<COPPoint> COPPoints { get; set; }
        public COPCovarianceEllipse CovarianceEllipse { get; set; }
        public Int32 ResetIndex { get; }

        public COPPointsReceivedEventArgs(Int32 platformIdx, ISampleList<COPPoint> copPoints, COPCovarianceEllipse covariangeEllipse, Int32 resetIndex)
        {
            PlatformIdx = platformIdx;
            COPPoints = copPoints;
            CovarianceEllipse = covariangeEllipse;
            ResetIndex = resetIndex;
        }
    }

    public class COPCovarianceEllipse
    {
        public COPEllipse EllipseLeft { get; set; }
        public COPEllipse EllipseRight { get; set; }
    }

    public class COPEllipse
    {
        public Double CentreX { get; set; }
        public Double CentreY { get; set; }
        public Double Angle { get; set; }
        public Double MinorRadius { get; set; }
        public Double MajorRadius { get; set; }
        public Double Area { get; set; }
    }

}
