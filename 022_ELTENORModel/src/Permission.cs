using System;
using System.ComponentModel.DataAnnotations;

namespace ELTENOR.Model
{
/* Allows for permissions that target specific attribute value with zero or more permissions,
 * Note: scoped permissions must be scoped on a single attribute value (with specific permissions
 * usually scoped or global for different access levels), consequently it is not possible to permit
 * access to users/systems for a strict subset of those that are available, such as access to
 * all athletes for a single sport e.g. Athletics AND a department, which would lead to various
 * permissions set combinations. Alternatively, two permissions could be assigned to create a damaged
 * set.
 * Notes on read/find: read is used when reading from a specific object, whereas scope is used
 * to permit finding of objects that match some scope criteria. Reading an object when the scope is
 * too wide is permitted by the scope since the object is already known to exist. The opposite is
 * not true: scope does not imply read. Some forms of scope are independent, for example you can
 * create different athlete types that may not be related at all. However, reading (or more commonly)
 * testing are hierarchical, with pass/fail states. Thus you can test a trial in the context of a
 * session only if you can read the session. Scoped permission levels are optional selections in
 * a hierarchy, and only the highest scope level with matching permissions is used.
 *
 * Note also that the concept of search is generic, for instance you can only list children
 * that you have access to given the read permission, and child read access depends on the parent.
 *
 * Permissions are selected by scoped parent: for nested 'levels', these are a 'force widening' feature
 * rather than a force selection, so you can only use levels that are selectable in the hierarchy
 */

	// permissions are typically only applied to Find the entities that a user has access to
	// the Read permission overrides actual find and is found on DB by object id rather than
	// by permission set if found non-null
	[Flags]
	public enum Permission
	{
		/// <summary>
		/// Bits are grouped by area: users in 0x0000000F, attributes in 0x000000F0, athletes in
		/// 0x00000F00, tests in 0x0000F000 and system in 0x0F000000. None (0) matches no flag test,
		/// since x &amp; 0 is always 0.
		/// </summary>
		[Display(Name = "No access permissions")]
		None = 0x00000000,
		[Display(Name = "Read user account details")]
		ReadUser = 0x00000001,
		[Display(Name = "Create, modify and delete user accounts")]
		ManageUser = 0x00000002,

		// attribute permissions
		[Display(Name = "Create attribute types and values")]
		CreateAttribute = 0x00000010,
		[Display(Name = "Modify existing attribute types and values")]
		UpdateAttribute = 0x00000020,
		[Display(Name = "Delete attribute types and values")]
		DeleteAttribute = 0x00000040,

		// individual permissions (read-write is sufficient for relationships)
		[Display(Name = "List and read athlete details within attribute scope")]
		ReadAthlete = 0x00000100,
		[Display(Name = "Create new athletes within attribute scope")]
		CreateAthlete = 0x00000200,
		[Display(Name = "Modify existing athletes within attribute scope")]
		UpdateAthlete = 0x00000400,
		[Display(Name = "Delete athletes within attribute scope")]
		DeleteAthlete = 0x00000800,

		/// <summary>
		/// Each test bit sits exactly 4 bits above the matching athlete bit; for example
		/// ReadAthlete 0x100 &lt;&lt; 4 gives ReadTest 0x1000.
		/// </summary>
		[Display(Name = "Read saved recordings, tests and results within attribute scope")]
		ReadTest = 0x00001000,
		[Display(Name = "Record and save recordings and tests within attribute scope")]
		CreateTest = 0x00002000,
		[Display(Name = "Modify existing recordings and tests within attribute scope")]
		UpdateTest = 0x00004000,
		[Display(Name = "Delete existing recordings and tests within attribute scope")]
		DeleteTest = 0x00008000,

		/// <summary>
		/// This bit lies far above the others, leaving 0x00010000 to 0x00800000 unused between
		/// tests and system.
		/// </summary>
		[Display(Name = "Monitor system and database activity")]
		MonitorSystem = 0x01000000,
	}

	/// <summary>
	/// Info = 4|8|16 = 28 and All = 1|2|28 = 31, so All covers every defined flag.
	/// </summary>
	[Flags]
	public enum PermissionInfoFlag
	{
		None = 0,
		Valid = 1,
		Count = 2,
		Type = 4,
		Global = 8,
		Attribute = 16,
		Info = Type | Global | Attribute,
		All = Valid | Count | Info
	}

	// masks are used for server based role checks
	public static class Permissions
	{
		/// <summary>
		/// GlobalOnly = 0x01000073. It shares no bits with AttributeOrGlobal (0xFF00), so a
		/// permission falls in exactly one of the two masks.
		/// </summary>
		public const Permission GlobalOnly =
			Permission.ReadUser | Permission.ManageUser | Permission.CreateAttribute | Permission.UpdateAttribute |
			Permission.DeleteAttribute | Permission.MonitorSystem;
		public const Permission AttributeOrGlobal =
			Permission.ReadAthlete | Permission.CreateAthlete | Permission.UpdateAthlete | Permission.DeleteAthlete |
			Permission.ReadTest | Permission.CreateTest | Permission.UpdateTest | Permission.DeleteTest;

		/// <summary>
		/// ImportGlobal = 0x7730. It holds create and update but no delete bits, and no user or
		/// system bits.
		/// </summary>
		public const Permission ImportGlobal =
			Permission.CreateAttribute | Permission.UpdateAttribute | Permission.ReadAthlete | Permission.CreateAthlete |
			Permission.UpdateAthlete | Permission.ReadTest | Permission.CreateTest | Permission.UpdateTest;
		/// <summary>
		/// ImportAthlete = 0x700, the athlete subset of ImportGlobal without ReadTest or the test
		/// bits.
		/// </summary>
		public const Permission ImportAthlete =
			Permission.ReadAthlete | Permission.CreateAthlete | Permission.UpdateAthlete;

		/// <summary>
		/// The All* masks split All by area: AllUser 0x3, AllAttribute 0x70, AllAthlete 0xF00,
		/// AllTest 0xF000.
		/// </summary>
		public const Permission AllUser = Permission.ReadUser | Permission.ManageUser;
		public const Permission AllAttribute =
			Permission.CreateAttribute | Permission.UpdateAttribute | Permission.DeleteAttribute;
		public const Permission AllAthlete = Permission.ReadAthlete | Permission.CreateAthlete |
		                                     Permission.UpdateAthlete | Permission.DeleteAthlete;
		public const Permission AllTest = Permission.ReadTest | Permission.CreateTest | Permission.UpdateTest |
		                                  Permission.DeleteTest;

		/// <summary>
		/// These composite masks add the read bits an action depends on. For example, CreateAthlete
		/// = 0x100 | 0x200 = 0x300, so checking the mask also requires ReadAthlete.
		/// </summary>
		public const Permission CreateAthlete = Permission.ReadAthlete | Permission.CreateAthlete;
		public const Permission UpdateAthlete = Permission.ReadAthlete | Permission.UpdateAthlete;
		public const Permission DeleteAthlete = Permission.ReadAthlete | Permission.DeleteAthlete;

		/// <summary>
		/// Test masks require both ReadAthlete and ReadTest. For example, CreateTest = 0x100 |
		/// 0x1000 | 0x2000 = 0x3100.
		/// </summary>
		public const Permission ReadTest = Permission.ReadAthlete | Permission.ReadTest;
		public const Permission CreateTest = Permission.ReadAthlete | Permission.ReadTest | Permission.CreateTest;
		public const Permission UpdateTest = Permission.ReadAthlete | Permission.ReadTest | Permission.UpdateTest;
		public const Permission DeleteTest = Permission.ReadAthlete | Permission.ReadTest | Permission.DeleteTest;

		/// <summary>
		/// All = GlobalOnly | AttributeOrGlobal = 0x0100FF73. A new Permission member is not
		/// included unless it is added here.
		/// </summary>
		public const Permission All =
			Permission.ReadUser | Permission.ManageUser | Permission.CreateAttribute |
			Permission.UpdateAttribute | Permission.DeleteAttribute | Permission.ReadAthlete | Permission.CreateAthlete |
			Permission.UpdateAthlete | Permission.DeleteAthlete | Permission.ReadTest | Permission.CreateTest |
			Permission.UpdateTest | Permission.DeleteTest | Permission.MonitorSystem;

		/// <summary>
		/// Client = 0xFF70, which is All without the user bits (0x3) and MonitorSystem.
		/// </summary>
		public const Permission Client =
			Permission.CreateAttribute | Permission.UpdateAttribute | Permission.DeleteAttribute | Permission.ReadAthlete |
			Permission.CreateAthlete | Permission.UpdateAthlete | Permission.DeleteAthlete | Permission.ReadTest |
			Permission.CreateTest | Permission.UpdateTest | Permission.DeleteTest;
	}
}
