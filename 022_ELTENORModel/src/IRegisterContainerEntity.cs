using System.Collections.Generic;

namespace ELTENOR.Model
{
	// this is telling the parent that it is the register owner for a child collection
	// however, it is all managed by the child collection via the Register call
	public interface IRegisterContainerEntity
	{
		/// <summary>
		/// The contained entities whose register this parent owns.
		/// </summary>
		IEnumerable<IEntity> RegisterContained { get; }
	}
}
