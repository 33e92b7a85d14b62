using System;
using System.Collections.Generic;
using ELTENOR.Model;

namespace ELTENOR.Client {
	/// <summary>
	/// Isolated service problem instance interface.
	/// </summary>
	public abstract class ClientProblem : IClientProblem {
		/// <summary>
		/// Method of problem.
		/// </summary>
		public abstract ClientProblemType Type { get; }

		/// <summary>
		/// Other problem types that will replace or are higher priority than this. 
		/// <para>Default is <c>null</c> meaning dismiss no other types (if possible).</para>
		/// </summary>
		public virtual IEnumerable<ClientProblemType> DismissTypes => null;

		/// <summary>
		/// <c>True</c> is this problem is specific to an entity.
		/// </summary>
		public virtual bool IsIndividual => false;

		/// <summary>
		/// Id of the local database entity that is the source of this problem.
		/// <para>Default is <c>null</c> meaning it is not a local entity specific type problem.</para>
		/// </summary>
		public virtual EntityId LocalId => null;

		/// <summary>
		/// Id of the master database entity that is the source of this problem.
		/// <para>Default is <c>null</c> meaning it is not a master entity specific type problem.</para>
		/// </summary>
		public virtual EntityId MasterId => null;

		/// <summary>
		/// <c>True</c> if the problem may be retried.
		/// <para>Default is <c>false</c>.</para>
		/// </summary>
		public virtual bool IsRetry => false;

		/// <summary>
		/// Construct a problem instance.
		/// </summary>
		protected ClientProblem() { }
	}
}
