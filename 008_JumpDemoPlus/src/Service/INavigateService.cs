/*
 * Holds three layers: window view models looked up by WindowTypeEnum, one main view model and one
 * overlay view model, each with its own change event. The multi-context and config sub-views each
 * have their own settable value and change event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace JumpDemoPlus.Service
{
	/// <summary>
	/// Manages view navigation of all main views defined by the *ViewTypeEnum.cs files
	/// </summary>
	public interface INavigateService : INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// Set and Clear take the view model itself, while lookups go by WindowTypeEnum.
		/// </summary>
		void SetWindowViewModel(IWindowViewModel vm);
		void ClearWindowViewModel(IWindowViewModel vm);

		IWindowViewModel GetWindowViewModel(WindowTypeEnum type);
		bool HasWindowViewModel(WindowTypeEnum type);

		IReadOnlyList<IWindowViewModel> WindowViewModels { get; }

		MainViewTypeEnum MainView { get; }

		IMainViewModel MainViewModel { get; set; }

		OverlayViewTypeEnum OverlayView { get; }
		IOverlayViewModel OverlayViewModel { get; set; }
		bool IsOverlayShown { get; }

		event EventHandler<WindowChangedEventArgs> WindowChanged;
		event EventHandler<MainViewChangedEventArgs> MainViewChanged;
		event EventHandler<OverlayViewChangedEventArgs> OverlayViewChanged;

		ContextViewTypeEnum MultiContextView { get; set; }
		event EventHandler<ContextViewChangedEventArgs> MultiContextViewChanged;

		ConfigViewTypeEnum ConfigView { get; set; }
		event EventHandler<ConfigViewChangedEventArgs> ConfigViewChanged;
	}
}
