using System;
using System.ComponentModel;

namespace JumpDemoPlus.Service
{
	/// <summary>
	/// Keeps the test attributes of the jump options and sequence definitions loaded while the
	/// client is connected.
	/// </summary>
	public interface IAttributesService : INotifyPropertyChanged, IDisposable
	{
	}
}
