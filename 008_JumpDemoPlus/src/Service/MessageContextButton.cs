using System;
using System.Windows.Input;
using JumpDemoPlus.Model;
using JumpDemoPlus.Properties;
using ELTENOR.Library;

namespace JumpDemoPlus.Service
{
    /// <summary>
    /// Message Context Button object
    /// </summary>
    public class MessageContextButton
    {
        /// <summary>
        /// The command the button was built with. It runs every click, whether through the
        /// monitoring wrapper or directly.
        /// </summary>
        private ICommand SourceCommand { get; }

        /// <summary>
        /// Null until Monitor is called. While it is set, Command exposes this wrapper in place of
        /// the source command.
        /// </summary>
        private RelayCommand<object> MonitorCommand { get; set; }

        private MessageContext MessageContext { get; set; }

        /// <summary>
        /// The button text
        /// </summary>
        public string Text { get; }

        /// <summary>
        /// The parameter to pass
        /// </summary>
        public object Parameter { get; }

        /// <summary>
        /// The command to execute
        /// </summary>
        public ICommand Command => MonitorCommand ?? SourceCommand;

        /// <summary>
        /// The style of button to render
        /// </summary>
        public MessageContextButtonTypeEnum Style { get; }

        /// <summary>
        /// The row position for the button
        /// </summary>
        public MessageContextButtonPosition Position { get; }

        /// <summary>
        /// Initialization constructor
        /// </summary>
        /// <param name="text">The button text</param>
        /// <param name="command">The command</param>
        /// <param name="style">The style to use for the button</param>
        /// <param name="parameter">The command parameter</param>
        /// <param name="position">The button position</param>
        public MessageContextButton(string text, ICommand command, MessageContextButtonTypeEnum style = MessageContextButtonTypeEnum.Dialog, object parameter = null, MessageContextButtonPosition position = MessageContextButtonPosition.Middle)
        {
            // The command is not checked for null, but Monitor and Unlink both use it directly.
            Text = text;
            Parameter = parameter;
            SourceCommand = command;
            Style = style;
            Position = position;
        }

        #region Overrides

        /// <inheritdoc />
        public override string ToString()
        {
            return Text;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Monitor button clicks - report button clicked
        /// </summary>
        public void Monitor(MessageContext messageContext)
        {
            // A second call is ignored, even with another message context, so the source handler
            // is hooked only once.
            if (MonitorCommand != null)
                return; // already monitoring
            MessageContext = messageContext;
            MonitorCommand = new RelayCommand<object>(
                parameter => Execute(parameter),
                parameter => CanExecute(parameter));
            // The wrapper relays the source command's CanExecute changes, so Unlink must run to
            // release this subscription.
            SourceCommand.CanExecuteChanged += SourceCommand_CanExecuteChanged;
        }

        /// <summary>
        /// Unlink from source events
        /// </summary>
        public void Unlink()
        {
            // Safe to call without Monitor; removing a handler that was never added does nothing.
            SourceCommand.CanExecuteChanged -= SourceCommand_CanExecuteChanged;

            // release monitor
            MonitorCommand = null;
            MessageContext = null;
        }

        private void Execute(object parameter)
        {
            // Every click is logged with the message's short info, falling back to "Message Box"
            // when no context is set.
            AppTrace.Source.TraceInformation("Clicked " + (MessageContext?.ShortInfo ?? "Message Box") + " <" + Text + "> button");
            // process actual command
            SourceCommand.Execute(parameter);
        }

        private bool CanExecute(object parameter)
        {
            return SourceCommand.CanExecute(parameter);
        }

        /// <summary>
        /// Forwards the source command's state change so buttons bound to the wrapper refresh their
        /// enabled state.
        /// </summary>
        private void SourceCommand_CanExecuteChanged(object sender, EventArgs e)
        {
            // invoke event to notify update to buttons
            MonitorCommand?.InvokeCanExecuteChanged();
        }
        #endregion
    }

    /// <summary>
    /// Message Context URL Button object
    /// </summary>
    public class MessageContextUrlButton : MessageContextButton
    {
        /// <summary>
        /// Initialization constructor
        /// </summary>
        /// <param name="url">The url to navigate to</param>
        /// <param name="command">The command to execute</param>
        /// <param name="text">The button text (default = URL)</param>
        public MessageContextUrlButton(string url, ICommand command, string text = null)
            : base(text ?? Resources.LBL_ONLINE_SUPPORT, command, MessageContextButtonTypeEnum.Link, url, MessageContextButtonPosition.Left)
        {
        }
    }
}
