using System;
using System.Collections.Generic;
using ELTENOR.Sample;

namespace ELTENOR.Model
{

/// <summary>
/// The Unknown, AutoDetect and All instances are shared static placeholders. IsUnknown and
/// IsPlaceholder recognise them by their TypeIds "ERROR", "ALL" and "AUTO".
/// </summary>
public abstract class JumpType
{

	// Special fake JumpTypes only used for parameter for search methods

	/// <summary>
	/// The unknown JumpType only used to identify file types that it is not possible to identify. 
	/// It is not a real JumpType and it is used internally only, it is not exposed to the user.
	/// </summary>
	/// <c>null</c> There is no value available that could identify this special special JumpType in a JSON serialized file.
    public static readonly JumpType Unknown = new JumpTypeUnknown();

	/// <summary>
	/// The AutoDetect JumpType only used in as a passed into methods that search files. 
	/// It is not a real JumpType and it is used internally only, it is not exposed to the user.
	/// </summary>
	/// <c>null</c> There is no value available that could identify this special special JumpType in a JSON serialized file.
    public static readonly JumpType AutoDetect = new JumpTypeAutoDetect();

	/// <summary>
	/// The All JumpType only used as a passed into methods that search files. 
	/// It is not a real JumpType and it is used internally only, it is not exposed to the user.
	/// </summary>
	/// <c>null</c> There is no value available that could identify this special special JumpType in a JSON serialized file.
    public static readonly JumpType All = new JumpTypeAll();

	
	
	
	/// <summary> user-visible name of the jump when listed alongside other jump types.</summary>
    public abstract string TypeName { get; }

	/// <summary>The user visible full name with short name for debugging purposes</summary>
	public string TypeNameAndId => $"{TypeName} ({TypeId})";

	/// <summary> The short unique name for the jump used when it needs to be uniquely stored, sent or received. </summary>
	/// <remarks>
	/// <list type="bullet">
	/// 	<item>This string unique ID should remain constant across versions of this program.</item>
	///		<item>Not allowed characters: <c>( ) &lt; &gt; : , ; " / \ [ ] ?</c></item>
	///	</list>
	/// </remarks>
    public abstract string TypeId { get; }

	/// <summary>The class of test this jump type belongs to</summary>
	public abstract TestClass TestClass { get; }

	/// <summary> Gets which limbs are possible for this test </summary>
	public PossibleLimbs PossibleLimb { get; private set; }

	/// <summary>
	/// Tells the database what type of field it should use to store a Jump Parameter of this test.
	/// If this value is set to <see cref="Result.NONE"/> then no Jump Parameter is required by this test.
	/// </summary>
    public virtual Result JumpParamType => Result.NONE; // The test's parameter e.g. the height of the box. A value of 'NONE' means there is no parameter required by this test. 

	/// <summary> true if the test has a parameter, otherwise false. </summary>
    public bool HasJumpParam => JumpParamType != Result.NONE;

	/// <summary>default value for jump parameter</summary>
	public virtual double? JumpParamDefaultValue => null;

	/// <summary>
	/// Null when the test has no parameter, which makes JumpParamName null as well.
	/// </summary>
	public ResultDefinition JumpParamDefn => HasJumpParam ? Results.GetResultDefinition(JumpParamType) : null;

	public string JumpParamName => JumpParamDefn?.ResultName(ResultLimb.Both);

	/// <summary>
	/// One parameter with the type's default value, or null when the test takes no parameter.
	/// </summary>
	public virtual ParameterDefinition[] JumpParameters => HasJumpParam ? new[] { new ParameterDefinition(JumpParamType, JumpParamDefaultValue, null, null) } : null;

	/// <summary>
	/// Returns null when the test has no parameter or no value is given, instead of formatting a
	/// placeholder.
	/// </summary>
	public virtual string FormatJumpParam(double? value, bool withUnits = false, bool fixedDPs = true) 
		=> HasJumpParam && value.HasValue ? JumpParamDefn?.FormatValue(value.Value, ResultLimb.Both, withUnits, fixedDPs) : null;

	/// <summary>Does/must this jump require a body weight measurement prior to the jump</summary>
	public virtual bool RequiresBodyWeight => true;

	/// <summary>Can this jump attempt to obtain a body weight measurement automatically</summary>
	public virtual bool SupportsAutoWeight => false;

	/// <summary>Can this jump type be detected by the device automatically</summary>
	public virtual bool SupportsAutoDetect => false;

	/// <summary>Is this jump type should be hidden in the UI. Usually used to hide deprecated test types for backwards compatibility</summary>
	public virtual bool IsHidden => false;

	/// <summary>Is this test required to support these results</summary>
	public bool IsResultSupported(Result result)
	{
		// Built on the first call and reused, so SupportedResults is enumerated only once per
		// instance and later calls are set lookups.
		if (_supportedResultLookup == null) _supportedResultLookup = new HashSet<Result>(SupportedResults);
		return _supportedResultLookup.Contains(result);
	}

	/// <summary>Is this test required to support this result term</summary>
	public bool IsResultTermSupported(ResultTerm resTerm) =>
		IsResultSupported(resTerm.Result) &&
		(resTerm.ResultLimb == ResultLimb.Both || PossibleLimb == PossibleLimbs.Both);

	/// <summary>Is this test limb supported by the test</summary>
	public bool IsLimbSupported(ResultLimb trialLimb)
	{
		// Both and Asymmetry need a combined result (Both or BothLeftRight); Left and Right need
		// per-side results (LeftRight or BothLeftRight). With LeftRight, for example, Left is
		// supported but Both is not.
		switch (trialLimb)
		{
			case ResultLimb.Both:
				return PossibleLimb == PossibleLimbs.Both || PossibleLimb == PossibleLimbs.BothLeftRight;
			case ResultLimb.Left:
				return PossibleLimb == PossibleLimbs.LeftRight || PossibleLimb == PossibleLimbs.BothLeftRight;
			case ResultLimb.Right:
				return PossibleLimb == PossibleLimbs.LeftRight || PossibleLimb == PossibleLimbs.BothLeftRight;
			case ResultLimb.Asymmetry:
				return PossibleLimb == PossibleLimbs.Both || PossibleLimb == PossibleLimbs.BothLeftRight;
			// Any other limb value is never supported.
			default:
				return false;
		}
	}

	/// <summary>true if this is the Unknown type</summary>
	public bool IsUnknown => TypeId == "ERROR";

	/// <summary>true if this is an All or AutoDetect type</summary>
	public bool IsPlaceholder => TypeId == "ALL" || TypeId == "AUTO";

	/// <summary>
	/// The possible limbs are fixed at construction and only this class can set them.
	/// </summary>
	protected JumpType(PossibleLimbs possibleLimbs) => PossibleLimb = possibleLimbs;

	private HashSet<Result> _supportedResultLookup;

	/// <summary> the ordered list of results that will be calculated for this jump and shown on the graphs</summary>
	public abstract IEnumerable<Result> SupportedResults { get; }

	/// <summary>Must return the minimum recording output required to successfully complete this test</summary>
	public virtual RecordingOutput MinimumRequiredRecordingOutput => RecordingOutput.ForceZ;

	/// <summary>Returns true if the test is a treated the same as a Jump Test by the device </summary>
	public virtual bool IsJumpTest => false;

	/// <summary>Returns true if the test is a treated the same as a Rep Test by the device </summary>
	public virtual bool IsRepeatTest => false;

	/// <summary>Returns true if the test is a treated the same as a Timed Test by the device </summary>
	public virtual bool IsTimedTest => false;


	/// <summary>
	/// Returns the root JumpType for any given child/grandchild/etc. JumpType
	/// </summary>
	public virtual JumpType RootJumpType
	{
		get
		{
			Type thisType = GetType();

			// Using the ID for a factory lookup would place the burdon of formatting the ID correctly on every derived type
			// We can avoid this by hardcoding the root ID based on inheritence..
			Type rootType = thisType.BaseType;
			// The root is the immediate base class; a type deriving straight from JumpType is its
			// own root.
			if (rootType == typeof(JumpType)) rootType = thisType;

			// Returns a fresh instance of the root type from the factory, not this instance.
			return JumpTypeFactory.CreateJumpType(rootType);
		}
	}

	/// <summary>Returns true if the supplied JumpType is our parent JumpType</summary>
	/// <remarks>
	/// Note We dont compare IDs because this way we can test against abstract intermediate classes and Unknown
	/// </remarks>
	public virtual bool IsVariantOf(JumpType parent) => 
		// Does the parent equal this instance?
		this != parent && 
		// Does our heirarchy include the parent?. Unknown.IsVariantOf(Unknown) is false because they are the same class and therefore the same as a parent.
		parent.GetType().IsAssignableFrom(GetType());


	public override string ToString() => TypeNameAndId;

	public override bool Equals(object obj)
	{
		// Equality goes by TypeId alone, so two separate instances of the same kind compare equal
		// and hash alike.
		if (!(obj is JumpType other)) return false;
		if (ReferenceEquals(this, other)) return true;
		return other.TypeId == TypeId;
	}

	/// <summary>
	/// Hashes the same TypeId that Equals compares, so equal types land in the same bucket; a null
	/// TypeId hashes to 0.
	/// </summary>
	public override int GetHashCode() => TypeId?.GetHashCode() ?? 0;

	/// <summary>
	/// Both operands are compared through their TypeId, so null == null is true and a non-null type
	/// equals null only when its TypeId is null.
	/// </summary>
	public static bool operator ==(JumpType x, JumpType y) => x?.TypeId == y?.TypeId;

	public static bool operator !=(JumpType x, JumpType y) => !(x == y);

}
}
