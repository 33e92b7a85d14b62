/*
 * Tracks which views the application shows: a list of open window view models, one main view
 * model, one optional overlay view model, and enum selections for the multi-context and config
 * areas. Each setter acts only when SetProperty reports a change, disposes the replaced view model
 * where there is one, and raises a typed event with the new and previous view. Registering or
 * removing a window raises WindowChanged with a shown or hidden flag. Unlink clears the overlay
 * and main models through their setters, then empties the window list without events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Library;

namespace JumpDemoPlus.Service
{
    /// <summary>
    /// Navigation Service
    /// </summary>
    public class NavigateService : BaseService, INavigateService
    {
        #region Fields

        #region Windows

        /// <summary>
        /// Holds each instance at most once by reference, but several entries can share one
        /// WindowTypeEnum.
        /// </summary>
        private readonly List<IWindowViewModel> _WindowViewModels = new List<IWindowViewModel>();

        #endregion

        private IMainViewModel _MainViewModel;

        private IOverlayViewModel _OverlayViewModel;

        private ContextViewTypeEnum _MultiContextView;

        private ConfigViewTypeEnum _ConfigView;
        #endregion

        #region IWindowService

        /// <inheritdoc />
        public event EventHandler<WindowChangedEventArgs> WindowChanged;

        /// <inheritdoc />
        public void SetWindowViewModel(IWindowViewModel vm)
        {
            // Null and already registered instances are ignored, so no duplicate WindowChanged is
            // raised for the same window.
            if (vm == null || _WindowViewModels.Contains(vm))
                return;
            _WindowViewModels.Add(vm);
            OnPropertyChanged("WindowViewModels");
            WindowChanged?.Invoke(this, new WindowChangedEventArgs(vm.ViewType, true));
        }

        /// <inheritdoc />
        public void ClearWindowViewModel(IWindowViewModel vm)
        {
            if (vm == null)
                return;
            // A count of zero means the instance was not registered, so neither notification is
            // sent.
            if (_WindowViewModels.RemoveWhere(lvm => lvm == vm) == 0)
                return;
            OnPropertyChanged("WindowViewModels");
            WindowChanged?.Invoke(this, new WindowChangedEventArgs(vm.ViewType, false));
        }

        /// <inheritdoc />
        public IWindowViewModel GetWindowViewModel(WindowTypeEnum type)
        {
            // With several windows of one type, the one registered first is returned. Returns null
            // when none match.
            return WindowViewModels.Where(vm => vm.ViewType == type).FirstOrDefault();
        }

        /// <inheritdoc />
        public bool HasWindowViewModel(WindowTypeEnum type)
        {
            return GetWindowViewModel(type) != null;
        }

        /// <inheritdoc />
        public IReadOnlyList<IWindowViewModel> WindowViewModels => _WindowViewModels;

        #endregion

        #region Main View Service

        /// <inheritdoc />
        public event EventHandler<MainViewChangedEventArgs> MainViewChanged;
        #region Public Properties/Methods

        /// <inheritdoc />
        public MainViewTypeEnum MainView => MainViewModel?.ViewType ?? MainViewTypeEnum.None;

        /// <inheritdoc />
        public IMainViewModel MainViewModel
        {
            get => _MainViewModel;
            set
            {
                // The old model and view are captured first, because MainView is derived from the
                // field that is about to change.
                var last = _MainViewModel;
                var lastMainView = MainView;
                // The tab location is set before the assignment, so handlers notified of the
                // change already see it. It is also set when the same instance is assigned again.
                if (value != null)
                    value.TabLocation = GetMainTabLocation(value.ViewType);
                if (!SetPropertyWithDependants(ref _MainViewModel, value, "MainView", "MainViewModel"))
                    return;
                // Disposal happens only after a real change, so assigning the current model again
                // never disposes it.
                last?.Dispose();
                MainViewChanged?.Invoke(this, new MainViewChangedEventArgs(MainView, lastMainView));
            }
        }
        #endregion
        #endregion

        #region Overlay View Service

        /// <inheritdoc />
        public event EventHandler<OverlayViewChangedEventArgs> OverlayViewChanged;

        #region Public Properties/Methods

        /// <inheritdoc />
        public OverlayViewTypeEnum OverlayView => OverlayViewModel?.ViewType ?? OverlayViewTypeEnum.None;

        /// <inheritdoc />
        public IOverlayViewModel OverlayViewModel
        {
            get => _OverlayViewModel;
            set
            {
                var last = _OverlayViewModel;
                var lastOverlayView = OverlayView;
                // IsOverlayShown is derived from this field as well, so it is named for
                // notification alongside OverlayView.
                if (!SetPropertyWithDependants(ref _OverlayViewModel, value, "OverlayView,IsOverlayShown", "OverlayViewModel"))
                    return;
                last?.Dispose();
                OverlayViewChanged?.Invoke(this, new OverlayViewChangedEventArgs(OverlayView, lastOverlayView));
            }
        }

        /// <inheritdoc />
        public bool IsOverlayShown => OverlayViewModel != null;
        #endregion
        #endregion

        #region Unlink

        /// <inheritdoc />
        protected override void Unlink()
        {
            // The overlay is cleared before the main view. Each null assignment disposes the old
            // model and raises its change event, while the window list below is cleared without
            // WindowChanged.
            OverlayViewModel = null;
            MainViewModel = null;
            // clear all windows
            _WindowViewModels.Clear();
        }
        #endregion

        #region Private Methods

        #region Main View

        private static TabLocation GetMainTabLocation(MainViewTypeEnum view)
        {
            // SingleContext and SingleChart share one location, as do ClientLogin and Config.
            // Every other view type, None included, falls to the default.
            switch (view)
            {
                case MainViewTypeEnum.MultiContext:
                    return new TabLocation(0, 0);
                case MainViewTypeEnum.SingleContext:
                    return new TabLocation(0, 1);
                case MainViewTypeEnum.SingleChart:
                    return new TabLocation(0, 1);
                case MainViewTypeEnum.ClientLogin:
                    return new TabLocation(0, -1);
                case MainViewTypeEnum.Config:
                    return new TabLocation(0, -1);
                default:
                    return new TabLocation(-2, 0);
            }
        }
        #endregion
        #endregion

        #region Multi-Context View Service

        /// <inheritdoc />
        public event EventHandler<ContextViewChangedEventArgs> MultiContextViewChanged;

        #region Public Properties/Methods

        /// <inheritdoc />
        public ContextViewTypeEnum MultiContextView
        {
            get => _MultiContextView;
            set
            {
                var last = _MultiContextView;
                // The event fires only when SetProperty reports a change, and carries the prior
                // value captured before the set.
                if (!SetProperty(ref _MultiContextView, value))
                    return;
                MultiContextViewChanged?.Invoke(this, new ContextViewChangedEventArgs(value, last));
            }
        }
        #endregion
        #endregion

        #region Config View Service

        /// <inheritdoc />
        public event EventHandler<ConfigViewChangedEventArgs> ConfigViewChanged;

        #region Public Properties/Methods

        /// <inheritdoc />
        public ConfigViewTypeEnum ConfigView
        {
            get => _ConfigView;
            set
            {
                var last = _ConfigView;
                // Same pattern as MultiContextView: the old value is captured first and passed as
                // Last only on a real change.
                if (!SetProperty(ref _ConfigView, value))
                    return;
                ConfigViewChanged?.Invoke(this, new ConfigViewChangedEventArgs(value, last));
            }
        }
        #endregion
        #endregion
    }
}
