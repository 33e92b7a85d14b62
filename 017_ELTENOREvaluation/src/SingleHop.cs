using System;
using ELTENOR.Model;
using ELTENOR.Sample;
using ELTENOR.Library;
using MathNet.Filtering;

namespace ELTENOR.Evaluation
{

	/// <summary>
	/// Hop Data for one single jump
	/// </summary>
	public class SingleHop {

		/// <summary>
		/// Zero-based hop number.
		/// </summary>
		public Int32 HopNo;

		/// <summary>
		/// Zero-based index of the point in the source sample
		/// data which represents the contact for the hop.
		/// </summary>
		public Int32 LandingIdx;

		/// <summary>
		/// Zero-based index of the point in the source sample
		/// data which represents the take off for the hop.
		/// </summary>
		public Int32 TakeoffIdx;

		/// <summary>
		/// Zero-based index of the point in the source sample
		/// data which represents the end of the flight for the
		/// hop.
		/// </summary>
		public Int32 EndIdx;
		public Int32 PeakForceIdx;
		public Int32 PeakForceLeftIdx;
		public Int32 PeakForceRightIdx;
		public Double PeakForce;
		public Double PeakForceLeft;
		public Double PeakForceRight;
		public Double TimeToPeakForce;
		public Double TimeToPeakForceLeft;
		public Double TimeToPeakForceRight;
		public Double AveForce;
		public Double AveForceLeft;
		public Double AveForceRight;
		public Double RFD;
		public Double RFDLeft;
		public Double RFDRight;
		public Double ContactTime;
		public Double FlightTime;
		public Double JumpHeight;
		public Double RSI;
		public Double RSI_JH;
		public DataPoint Impulse;
		public Double PeakPower;
		public Double AvePower;
		public Double Stiffness;
		public Double StiffnessLeft;
		public Double StiffnessRight;

		#region Constructor

		/// <summary>
		/// Default constructor
		/// </summary>
		public SingleHop() {
			Impulse = new DataPoint();
		}

		/// <summary>
		/// Constructor with full parameterization
		///  </summary>
		public SingleHop(Int32 hopNo, Int32 pLanding, Int32 pTakeoff, Int32 pEnd) {

			if(pLanding < 0)
				throw new ArgumentOutOfRangeException("pLanding");

			if(pTakeoff < 0)
				throw new ArgumentOutOfRangeException("pTakeoff");

			if(pEnd < 0)
				throw new ArgumentOutOfRangeException("pEnd");

			// The constructor enforces landing < takeoff < end, so contact and flight time come
			// out positive. With landing 100, takeoff 350, end 550 and a period of 0.001 s,
			// contact is 0.25 s and flight is 0.2 s.
			if(pTakeoff <= pLanding)
				throw new ArgumentOutOfRangeException("Hop takeoff must be after landing");

			if(pEnd <= pTakeoff)
				throw new ArgumentOutOfRangeException("Hope end must be after takeoff");

			this.HopNo = hopNo;
			this.LandingIdx = pLanding;
			this.TakeoffIdx = pTakeoff;
			this.EndIdx = pEnd;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Analyses the data for the current hop.
		/// input - the class containing the time points for the trial
		/// results - the result container holding the performance graphs
		/// period - sampling period, used to calculate seconds from sample intervals
		/// </summary>
		/// <returns>
		/// Returns <c>true</c> if successful; <c>false</c> otherwise.
		/// </returns>
		public Boolean Analyse(EvaluatorInput input, EvaluationResultContainer results, Double period) {

			if(results == null)
				throw new ArgumentNullException("results");

			PerformanceGraphs graphs = results.PerformanceGraphs;
			if(graphs == null)
				throw new ArgumentNullException("results.PerformanceGraphs", "Performance graphs must be present before analysis");

			if(graphs.DisplacementGraph == null)
				throw new ArgumentNullException("results.PerformanceGraphs.DisplacementGraph", "Performance graphs must be present before analysis");


			ISampleList<DataPoint> samples = input.TrialPoints;

			// search for the local maximum within the hop boundaries
			this.PeakForceIdx = samples.MaxPointIndex(this.LandingIdx, this.TakeoffIdx, ResultLimb.Both);
			this.PeakForceLeftIdx = samples.MaxPointIndex(this.LandingIdx, this.TakeoffIdx, ResultLimb.Left);
			this.PeakForceRightIdx = samples.MaxPointIndex(this.LandingIdx, this.TakeoffIdx, ResultLimb.Right);

			this.PeakForce = samples[this.PeakForceIdx].Z;
			this.PeakForceLeft = samples[this.PeakForceLeftIdx].ZLeft;
			this.PeakForceRight = samples[this.PeakForceRightIdx].ZRight;

			// Times are counted from landing in seconds. Each limb's peak is searched separately,
			// so the three times can differ.
			this.TimeToPeakForce = period * (this.PeakForceIdx - this.LandingIdx);
			this.TimeToPeakForceLeft = period * (this.PeakForceLeftIdx - this.LandingIdx);
			this.TimeToPeakForceRight = period * (this.PeakForceRightIdx - this.LandingIdx);

			this.AveForce = samples.Average(this.LandingIdx, this.TakeoffIdx, ResultLimb.Both);
			this.AveForceLeft = samples.Average(this.LandingIdx, this.TakeoffIdx, ResultLimb.Left);
			this.AveForceRight = samples.Average(this.LandingIdx, this.TakeoffIdx, ResultLimb.Right);

			// All three slopes run from landing to the combined peak index. The per-limb RFD
			// therefore ends at the combined peak, not at that limb's own peak.
			this.RFD = samples.Slope(this.LandingIdx, this.PeakForceIdx, ResultLimb.Both);
			this.RFDLeft = samples.Slope(this.LandingIdx, this.PeakForceIdx, ResultLimb.Left);
			this.RFDRight = samples.Slope(this.LandingIdx, this.PeakForceIdx, ResultLimb.Right);

			this.ContactTime = period * (this.TakeoffIdx - this.LandingIdx);
			this.FlightTime = period * (this.EndIdx - this.TakeoffIdx);

			this.JumpHeight = MathHelper.JumpHeight(this.FlightTime);
			// Reactive strength is flight time over contact time, so 0.2 / 0.25 = 0.8. An instance
			// built with the default constructor has all indices at 0, so contact time is 0 and
			// these double divisions give NaN or infinity rather than throwing.
			this.RSI = this.FlightTime / this.ContactTime;
			this.RSI_JH = this.JumpHeight / this.ContactTime;

			// The impulse uses a zero force baseline over the contact phase only.
			this.Impulse = samples.Impulse(0, this.LandingIdx, this.TakeoffIdx);

			// The power and displacement graphs are indexed with trial sample indices, so they
			// must line up point for point with the trial points.
			this.PeakPower = graphs.PowerGraph.Maximum(this.LandingIdx, this.TakeoffIdx, ResultLimb.Both);
			this.AvePower = graphs.PowerGraph.Average(this.LandingIdx, this.TakeoffIdx, ResultLimb.Both);

			Double minDispl = graphs.DisplacementGraph.Minimum(this.LandingIdx, this.TakeoffIdx, ResultLimb.Both);
			// This is the drop from the displacement at landing to the lowest point during
			// contact. Stiffness is peak force over this drop, so 2000 N over 0.1 gives 20000.
			// Left and right stiffness share the combined drop.
			Double displChg = graphs.DisplacementGraph[this.LandingIdx].Z - minDispl;
			this.Stiffness = this.PeakForce / displChg;
			this.StiffnessLeft = this.PeakForceLeft / displChg;
			this.StiffnessRight = this.PeakForceRight / displChg;

			return true;
		}

		#endregion
	}
}
