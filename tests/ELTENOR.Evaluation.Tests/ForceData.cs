using System;
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Evaluation.Tests
{
    /// <summary>
    /// Synthetic force-plate recordings at 1000 Hz for a 75 kg athlete, built phase by phase.
    /// The left plate takes 52% of the force, the right 48%.
    /// </summary>
    internal class ForceData
    {
        public const int Fs = 1000;
        public const double Mass = 75, G = 9.80665;
        public static readonly double BW = Mass * G;

        private readonly List<double> _z = new List<double>();
        private readonly List<(double x, double y)> _cop = new List<(double, double)>();
        public double Left = 0.52;

        public double Time => _z.Count / (double)Fs;

        /// <summary>Adds a phase of the given length; f gets the phase fraction 0..1.</summary>
        public ForceData Phase(double seconds, Func<double, double> f)
        {
            int n = (int)Math.Round(seconds * Fs);
            for (int i = 0; i < n; i++) _z.Add(f(i / (double)n));
            return this;
        }

        public ForceData Hold(double seconds, double force) => Phase(seconds, u => force);

        /// <summary>Takes off with the velocity the force since fromTime gives, flies and lands.</summary>
        public ForceData FlightAndLanding(double fromTime, out double flightTime)
        {
            double v = 0;
            for (int i = (int)(fromTime * Fs); i < _z.Count - 1; i++)
                v += (_z[i] + _z[i + 1]) / 2 / Fs / Mass - G / Fs;
            flightTime = 2 * v / G;
            Hold(flightTime, 0);
            return Landing();
        }

        public ForceData Landing() =>
            Phase(0.05, u => 3.5 * BW * Math.Sin(Math.PI / 2 * u)).Phase(0.6, u => BW + 2.5 * BW * Math.Exp(-u * 12));

        /// <summary>Countermovement from quiet stance to take-off: unweighting, braking, push-off.</summary>
        public ForceData Countermovement() =>
            Phase(0.3, u => BW * (1 - 0.6 * Math.Sin(Math.PI * u)))
            .Phase(0.35, u => BW * (1 + 1.5 * Math.Sin(Math.PI * u)))
            .Phase(0.1, u => BW * Math.Cos(Math.PI / 2 * u));

        /// <summary>A ground contact of the given length between two flights (half sine).</summary>
        public ForceData Contact(double seconds, double peak) => Phase(seconds, u => peak * Math.Sin(Math.PI * u));

        /// <summary>Quiet stance with the centre of pressure on an ellipse of radii a, b (m).</summary>
        public ForceData Sway(double seconds, double a, double b)
        {
            int n = (int)Math.Round(seconds * Fs);
            for (int i = 0; i < n; i++)
            {
                double t = 2 * Math.PI * i / (double)Fs;
                _z.Add(BW);
                _cop.Add((a * Math.Cos(t), b * Math.Sin(t)));
            }
            return this;
        }

        public SampleList<DataPoint> Build() =>
            new SampleList<DataPoint>(_z.Select((z, i) =>
            {
                var p = new DataPoint(i / (double)Fs, z * Left, z * (1 - Left));
                if (_cop.Count == _z.Count)
                {
                    p.COPXLeft = p.COPXRight = 0.1 + _cop[i].x;
                    p.COPYLeft = p.COPYRight = 0.2 + _cop[i].y;
                }
                return p;
            }));

        /// <summary>Quiet stance, a countermovement jump and quiet stance after landing.</summary>
        public static SampleList<DataPoint> Cmj(out double flightTime, double quiet = 2)
        {
            var d = new ForceData().Hold(quiet, BW);
            double start = d.Time;
            return d.Countermovement().FlightAndLanding(start, out flightTime).Hold(2, BW).Build();
        }

        /// <summary>A jump with one test type and one trial over all the points.</summary>
        public static Jump MakeJump(JumpType type, ISampleList<DataPoint> points, double weight = Mass, double? param = null, ResultLimb limb = ResultLimb.Both)
        {
            var jump = new Jump(Guid.NewGuid()) { JumpType = type, Weight = weight };
            jump.Metadata.Param = param;
            jump.AddTrial(new Trial(jump.GetEntityLink(), Guid.NewGuid()) { Limb = limb, StartTime = points[0].Time, EndTime = points.Last().Time });
            return jump;
        }

        public static Recording Recording() => new Recording(Guid.NewGuid()) { SamplingFrequency = Fs };
    }
}
