using Newtonsoft.Json;
using ELTENOR.Library;

namespace ELTENOR.AMTIProvider
{
	/// <summary>
	/// Defines the AMTI platform configuration
	/// </summary>
	public class AMTIPlatformConfig : BindableBase, IDeepCopyable<AMTIPlatformConfig>
	{
		// +------------+------------+
		// | GETTERS    | SETTERS    |
		// +------------+------------+
		/// <summary>
		/// Get or set platform name (used for export and sample export)
		/// </summary>
		public string Name
		{
			get { return _name; }
			// Changing any ID or the name also raises change notifications for IsSet and IsSingle,
			// which derive from these fields.
			set { SetPropertyWithDependants(ref _name, value, "IsSet,IsSingle", nameof(Name)); }
		}

		/// <summary>
		/// Get or set left plate ID
		/// </summary>
		public string LeftPlateId
		{
			get { return _leftPlateId; }
			set { SetPropertyWithDependants(ref _leftPlateId, value, "IsSet,IsSingle", nameof(LeftPlateId)); }
		}

		/// <summary>
		/// Get or set right plate ID
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public string RightPlateId
		{
			get { return _rightPlateId; }
			set { SetPropertyWithDependants(ref _rightPlateId, value, "IsSet,IsSingle", nameof(RightPlateId)); }
		}

		/// <summary>
		/// Check platform has a valid platform setup
		/// </summary>
		[JsonIgnore]
		public bool IsSet
		{
			// A platform counts as configured only when a left plate ID is present; a right ID
			// alone does not make it set.
			get { return !string.IsNullOrEmpty(_leftPlateId); }
		}

		/// <summary>
		/// Is a platform with single plate
		/// </summary>
		[JsonIgnore]
		public bool IsSingle
		{
			// A right ID equal to the left ID also counts as single, matching how AMTIPlatform
			// drops a duplicate right plate.
			get { return IsSet && (_rightPlateId == null || _rightPlateId == _leftPlateId); }
		}

		// +--------------+
		// | CONSTRUCTORS |
		// +--------------+
		/// <summary>
		/// Private constructor (for serialisation)
		/// </summary>
		private AMTIPlatformConfig()
		{
		}

		/// <summary>
		/// Create new platform configuration
		/// </summary>
		/// <param name="name">The name of the platform (for export)</param>
		/// <param name="leftPlateId">Optional left plate ID</param>
		/// <param name="rightPlateId">Optional right plate ID</param>
		public AMTIPlatformConfig(string name, string leftPlateId = null, string rightPlateId = null)
		{
			_name = name;
			_leftPlateId = leftPlateId;
			_rightPlateId = rightPlateId;
		}

		// +------------------+
		// | PUBLIC INTERFACE |
		// +------------------+
		/// <summary>
		///	Implements deep copying of force plate platform configuration
		/// </summary>
		/// <returns>New instance of AMTI platform configuration</returns>
		public AMTIPlatformConfig DeepCopy()
		{
			// Strings are immutable, so copying the three values through the constructor fully
			// detaches the copy.
			return new AMTIPlatformConfig(this.Name, this.LeftPlateId, this.RightPlateId);
		}

		// +--------+
		// | FIELDS |
		// +--------+
		private string _name = "";
		private string _leftPlateId;
		private string _rightPlateId;
	}
}
