using System;

namespace LorreTra.ClientModel
{
	/// <summary>
	/// Result and Tokens use bits 6 and 7 even though they are declared first, so the low bits stay
	/// with the basic details.
	/// </summary>
	[Flags]
	public enum ClientTransferInfoFlag
	{
		None = 0,

		/// <summary>
		/// Summary of the result (such as the number of persisted entities in a synchronisation transfer)
		/// </summary>
		Result = (1 << 6),

		/// <summary>
		/// The result tokens of the sync transfer
		/// </summary>
		Tokens = (1 << 7),

		/// <summary>
		/// The entity Type of the transfer operation
		/// </summary>
		Type = (1 << 0),

		/// <summary>
		/// The number of entities transferred by the operation
		/// </summary>
		Count = (1 << 1),

		/// <summary>
		/// The notification of the result target UTC
		/// </summary>
		Update = (1 << 2),

		/// <summary>
		/// The individual entities making up the response
		/// </summary>
		Individual = (1 << 3),

		/// <summary>
		/// The query criteria sent to the web service
		/// </summary>
		Query = (1 << 4),

		/// <summary>
		/// The filter criteria applied to the result
		/// </summary>
		Filter = (1 << 5),

		/// <summary>
		/// Info is Individual with Filter; CountInfo adds Count.
		/// </summary>
		Info = (Individual | Filter),

		CountInfo = (Count | Info),

		/// <summary>
		/// FullInfo already includes Info, and AllBase adds the entity Type.
		/// </summary>
		FullInfo = (Update | Individual | Count | Query | Info),

		AllBase = (FullInfo | Type),

		/// <summary>
		/// AllResult is every defined bit, 0 through 7.
		/// </summary>
		AllResult = (AllBase | Result | Tokens),
	}
}
