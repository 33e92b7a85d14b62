/*
 * Holds a jump-running flag and a jump count, both settable, and raises Jump events.
 */
using System;
using System.ComponentModel;

namespace JumpDemoPlus.Service
{
	public interface IMonitorService : INotifyPropertyChanged, IDisposable
	{
		bool IsJumpRunning { get; set; }

		int JumpCount { get; set; }

		event EventHandler<MonitorServiceJumpEventArgs> Jump;
	}
}
