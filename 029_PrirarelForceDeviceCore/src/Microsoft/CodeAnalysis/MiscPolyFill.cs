namespace Microsoft.CodeAnalysis
{
	using System;

#if NETSTANDARD
	/// <summary>
	/// For NetStandard - this is not exposed by default for this target framework
	/// </summary>
	internal sealed class EmbeddedAttribute : Attribute
	{
		public EmbeddedAttribute()
		{
		}
	}
#endif
}

namespace System.Runtime.CompilerServices
{
	using System;

#if NETSTANDARD
	/// <summary>
	/// For NetStandard - this is not exposed by default for this target framework
	/// </summary>
	internal sealed class IsReadOnlyAttribute : Attribute
	{
		public IsReadOnlyAttribute()
		{

		}
	}

#endif
}
