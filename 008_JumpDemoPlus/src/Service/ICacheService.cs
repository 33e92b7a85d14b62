/*
 * Exposes the history cache and a Flush call, and is disposable.
 */
using JumpDemoPlus.Model;
using System;

namespace JumpDemoPlus.Service
{
	public interface ICacheService : IDisposable
	{
		IHistoryCache HistoryCache { get; }

		void Flush();
	}
}
