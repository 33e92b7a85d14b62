using System.Linq;
using ELTENOR.Platform;
using ELTENOR.Sample;

namespace ELTENOR.AMTIProvider
{
	/// <summary>
	/// Represents a platform constructed from up to two AMTI plates
	/// </summary>
	internal class AMTIPlatform
	{
		// +------------+------------+
		// | GETTERS    | SETTERS    |
		// +------------+------------+
		/// <summary>
		/// Get left AMTI plate
		/// </summary>
		public AMTIPlate PlateLeft
		{
			get; private set;
		}

		/// <summary>
		/// Get right AMTI plate if present, otherwise null
		/// </summary>
		public AMTIPlate PlateRight
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the current zero samples for this platform
		/// </summary>
		public SamplePoint CurrentZero
		{
			get
			{
				var _zero = new AMTISamplePoint(0, true);
				// Copies are taken so that dividing Fz below leaves the plate's own zero offset
				// unchanged.
				_zero.ForceLeft = PlateLeft.ZeroForce.DeepCopy();
				_zero.CustomLeft = PlateLeft.ZeroComponents.DeepCopy() as AMTICustomComponents;

				if (PlateRight != null)
				{
					_zero.ForceRight = PlateRight.ZeroForce.DeepCopy();
					_zero.CustomRight = PlateRight.ZeroComponents.DeepCopy() as AMTICustomComponents;
				}
				else
				{
					// Split left output force between left and right
					_zero.ForceLeft.Fz /= 2;
					// With no right plate, ForceRight and ForceLeft are the same object, so a
					// later change to one side also changes the other; halving Fz first makes each
					// side carry half the plate load, e.g. 800 becomes 400 per side.
					_zero.ForceRight = _zero.ForceLeft;

					_zero.CustomLeft /= 2;
					// CustomLeft and CustomRight share one halved instance, so the two sides must
					// be treated as read-only views of a single value.
					_zero.CustomRight = _zero.CustomLeft;
				}

				return _zero;
			}
		}

		/// <summary>
		/// Get the serial number of the platform
		/// </summary>
		public string SerialNumber
		{
			get
			{
				string _serialNumber = PlateLeft.SerialNumber;
				if (PlateRight != null)
				{
					// Dual serials are joined with a hyphen, e.g. "A1" and "B2" give "A1-B2".
					_serialNumber += "-" + PlateRight.SerialNumber;
				}
				return _serialNumber;
			}
		}

		/// <summary>
		/// A string identifying the hardware/serial/model numbers
		/// </summary>
		public string DataSource
		{
			get
			{
				// Plate fields are comma separated and plates are separated by a semicolon, left
				// plate first.
				string _source = $"{PlateLeft.ProductType},{PlateLeft.SerialNumber},{PlateLeft.ModelNumber}";
				if (PlateRight != null)
				{
					_source += $";{PlateRight.ProductType},{PlateRight.SerialNumber},{PlateRight.ModelNumber}";
				}

				return _source;
			}
		}

		/// <summary>
		/// Get the available platform outputs
		/// </summary>
		public RecordingOutput PlatformOutput
		{
			get; private set;
		}

		// +--------------+
		// | CONSTRUCTORS |
		// +--------------+
		/// <summary>
		/// Create a platform from the specified plates
		/// </summary>
		/// <param name="leftPlate">Required left plate</param>
		/// <param name="rightPlate">Optional right plate</param>
		public AMTIPlatform(AMTIPlate leftPlate, AMTIPlate rightPlate)
		{
			// Set initial plate and output
			PlateLeft = leftPlate;
			PlatformOutput = PlateLeft.PlatformOutput;

			// Check for second plate
			if (rightPlate != null)
			{
				// Check whether second plate is same as first (single bar plate), don't set it asadouble and it will be left as null
				// Otherwise use it it as second bar
				if (rightPlate.PlateId != leftPlate.PlateId)
				{
					PlateRight = rightPlate;
					// Outputs are ANDed so the platform only advertises outputs that both plates
					// can provide.
					PlatformOutput &= rightPlate.PlatformOutput;
				}
			}
		}

		// +---------+
		// | METHODS |
		// +---------+
		/// <summary>
		/// Decode sample point from buffer
		/// </summary>
		/// <param name="timebase">The timebase of the sample point</param>
		/// <param name="packet">The packet buffer holding the sample point</param>
		/// <param name="sampleIdx">The index of the sample point within the buffer</param>
		/// <param name="includeCustom">True to populate the point with custom components, otherwise false</param>
		/// <returns>A sample point consisting of left and right plate samples</returns>
		public AMTISamplePoint DecodeSamplePoint(double timebase, float[] packet, int sampleIdx, bool includeCustom)
		{
			// Create new sample point
			var _point = new AMTISamplePoint(timebase, includeCustom);

			// Get left/right forces
			_point.ForceLeft = PlateLeft.DecodeData(packet, sampleIdx);
			if (PlateRight != null)
			{
				_point.ForceRight = PlateRight.DecodeData(packet, sampleIdx);
			}
			else
			{
				// Split left output force between left and right
				_point.ForceLeft.Fz /= 2;
				// Both sides reference one decoded force, halved, so a single plate is reported as
				// two equal halves.
				_point.ForceRight = _point.ForceLeft;
			}

			// Check if custom output required
			if (includeCustom)
			{
				// Get left custom components
				var _customL = PlateLeft.DecodeCustomComponents(packet, sampleIdx);
				if (PlateRight != null)
				{
					// Dual plate platform - add left and right
					_point.CustomLeft = _customL;
					_point.CustomRight = PlateRight.DecodeCustomComponents(packet, sampleIdx);
				}
				else
				{
					// Single plate platform - divide custom components between left and right
					_point.CustomLeft = _customL / 2;
					_point.CustomRight = _point.CustomLeft;
				}
			}

			return _point;
		}

		/// <summary>
		/// Get plate details for platform
		/// </summary>
		/// <param name="config">The provider configuration</param>
		/// <returns>Collection of platform detail sections</returns>
		public IPlateInfo[] GetPlateInfo(AMTIConfig config)
		{
			// The right plate may be null; Repeat and Where drop it, so the result holds one or
			// two entries in left-then-right order.
			var _info = Enumerable.Concat(Enumerable.Repeat(PlateLeft, 1), Enumerable.Repeat(PlateRight, 1))	// Start with left and right
				.Where(p => p != null)								// Filter out null plates
				.Select(p => new AMTIPlateInfo(p.Device, config))	// Create info items for each plate
				.ToArray();

			return _info;
		}
	}
}
