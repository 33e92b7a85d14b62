/*
 * Register returns an int handle for a query made of athlete, jump type, source, trial limb, test
 * attributes and an optional jump parameter. GetResult and Unregister take that handle.
 */
using ELTENOR.Model;
using System;
using System.Collections.Generic;

namespace JumpDemoPlus.Model
{
	public interface IHistoryCache
	{
		event EventHandler FlushEvent;

		event EventHandler<HistoryUpdatedEventArgs> Updated;

		int Register(Guid athlete, JumpType type, DashboardSource src, ResultLimb trialLimb, IEnumerable<EntityId> testAttributes, double? jumpParamValue);

		IHistoryResult GetResult(int handle);

		bool Unregister(int handle);
	}
}
