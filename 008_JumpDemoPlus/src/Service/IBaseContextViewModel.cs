/*
 * A base view model bound to one Context, with a Usage string.
 */
using JumpDemoPlus.Model;
using ELTENOR.Library;
using System;
using System.ComponentModel;

namespace JumpDemoPlus.Service
{
	public interface IBaseContextViewModel : IBaseViewModel, INotifyPropertyChanged, ITabContent, IDisposable
	{
		Context Context { get; }

		string Usage { get; }
	}
}
