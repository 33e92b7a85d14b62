/*
 * Button view model whose command defers to a wizard handler, keyed by the button's Id. The
 * handler's CanCommand decides whether the button is enabled, and its RunCommand runs the action.
 * The handler's UpdateCommands event makes the command re-query its enabled state. Unlink
 * unsubscribes and drops the handler, after which the button stays disabled and clicks do nothing.
 */
using ELTENOR.Library;
using System;

namespace ELTENOR.WPFClientLibrary
{
    public class WizardButtonViewModel
        : ButtonViewModel, IWizardButtonViewModel, IDisposable
    {
        public string Id { get; }

        private IWizardHandlerViewModel _handler;
        //------------------------------------------------------------
        public WizardButtonViewModel(IWizardHandlerViewModel handler, String id, String content, String tooltip, String stylekey)
        {
            // A handler is required, since the command cannot be evaluated without one.
            _handler = handler ?? throw new ArgumentNullException(nameof(handler));

            Id = id;

            Content = content;
            ToolTip = tooltip;
            StyleKey = stylekey;

            Command = new RelayCommand(_run, _can);

            _handler.UpdateCommands += _handler_UpdateCommands; ;
        }
        //------------------------------------------------------------
        override protected void Unlink()
        {
            // A second Unlink returns early because the handler has already been released.
            if (_handler == null) { return; }

            _handler.UpdateCommands -= _handler_UpdateCommands;
            _handler = null;
        }
        //------------------------------------------------------------
        private void _handler_UpdateCommands(Object sender, EventArgs e)
        {
            (Command as RelayCommand)?.InvokeCanExecuteChanged();
        }
        //------------------------------------------------------------
        private bool _can()
        {
            // With no handler, after Unlink, the command reports false.
            return _handler?.CanCommand(Id) ?? false;
        }
        //------------------------------------------------------------
        private void _run()
        {
            _handler?.RunCommand(Id);
        }
        //------------------------------------------------------------
    }
}
