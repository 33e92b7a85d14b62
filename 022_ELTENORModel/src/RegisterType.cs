namespace ELTENOR.Model
{
	// this indicates the level of change in an entity
	// that register objects need to consider
	public enum RegisterType
	{
		/// <summary>
		/// Values are implicit (0 to 4) and follow declaration order, so inserting a member
		/// renumbers every member after it.
		/// </summary>
		No = 0,
		Basic,
		Data,
		Valid,
		State
	}
}
