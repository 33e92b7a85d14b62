/*
 * Abstract wizard that shows one page at a time and hosts header and footer buttons, acting as the
 * handler for its own buttons. Subclasses call SetPage, which may move PageLocation in the given
 * direction and then makes the page current. The CurrentPage setter attaches the new page,
 * publishes it, disposes the old page if that page allows it, and raises UpdateCommands so buttons
 * recheck their state. Unlink clears the current page and disposes every header and footer button.
 */
using ELTENOR.Library;
using ELTENOR.WPFLibrary;
using System;

namespace ELTENOR.WPFClientLibrary
{
    public abstract class WizardViewModel
        : BaseViewModel, IWizardViewModel, IWizardHandlerViewModel
    {
        public event EventHandler UpdateCommands;

        protected void _UpdateCommands() { UpdateCommands?.Invoke(this, EventArgs.Empty); }

        //------------------------------------------------------------
        public WizardViewModel(String defaultIcon = null)
        {
            DefaultIcon = defaultIcon;
        }
        //------------------------------------------------------------
        #region IPageViewModel
        public String DefaultIcon { get; }

        public IWizardPageViewModel CurrentPage
        {
            get { return _CurrentPage; }
            private set
            {
                // Assigning the page already shown does nothing, so that page is not disposed.
                if (value == _CurrentPage) { return; }

                var old = _CurrentPage;
                if (value != null)
                {
                    // The page gets its wizard and location before it is published, so listeners
                    // see it fully attached.
                    value.Wizard = this;
                    value.TabLocation = PageLocation;
                }

                SetProperty<IWizardPageViewModel>(ref _CurrentPage, value);
                // The old page is disposed only after the new one is in place.
                if (old != null && old.AutoDispose) { old.Dispose(); }

                _UpdateCommands();
            }
        }
        private IWizardPageViewModel _CurrentPage;

        protected void SetPage(IWizardPageViewModel page, TabDirection direction)
        {
            // A null page or TabDirection.None keeps the current location; otherwise the location
            // is taken from GetRelative in that direction.
            if (page != null && direction != TabDirection.None)
            {
                PageLocation = PageLocation.GetRelative(direction);
            }
            CurrentPage = page;
        }

        override protected void Unlink()
        {
            // Going through the setter disposes the current page when its AutoDispose is set.
            CurrentPage = null;

            HeaderButtons.ForEach(button => (button as IDisposable)?.Dispose());
            HeaderButtons.Clear();

            FooterButtons.ForEach(button => (button as IDisposable)?.Dispose());
            FooterButtons.Clear();
        }
        #endregion IPageViewModel
        //------------------------------------------------------------
        #region ITabContainer
        public TabLocation PageLocation
        {
            get { return _PageLocation; }
            // Null is stored as location (0, 0), so PageLocation is never null.
            protected set { SetProperty<TabLocation>(ref _PageLocation, value ?? new TabLocation(0, 0)); }
        }
        TabLocation _PageLocation = new TabLocation(0, 0);
        #endregion ITabContainer
        //------------------------------------------------------------
        public ObservableCollectionEx<Object> HeaderButtons { get; } = new ObservableCollectionEx<Object>();

        public ObservableCollectionEx<Object> FooterButtons { get; } = new ObservableCollectionEx<Object>();

        //------------------------------------------------------------
        public abstract bool CanCommand(String id);
        //------------------------------------------------------------
        public abstract void RunCommand(String id);
        //------------------------------------------------------------
    }
}
