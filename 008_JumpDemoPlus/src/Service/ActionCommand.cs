/*
 * Wraps one ActionTypeEnum value as a command whose availability and execution are both handed to
 * the shared action service reached through CommandService.Instance. CanExecuteChanged listeners
 * are fed from the command service's UpdateCommandSuggested event, and that subscription is held
 * only while this command has listeners.
 */
using System;
using ELTENOR.Library;
using ELTENOR.Model;


namespace JumpDemoPlus.Service
{
    //**************************************************************************
    //*************************** ActionCommand ***************************
    //**************************************************************************

    class ActionCommand : BaseCommand
    {
        public IActionService ActionService => JumpDemoPlus.Service.CommandService.Instance?.ActionService;
        public ICommandService CommandService => JumpDemoPlus.Service.CommandService.Instance;

        private ActionTypeEnum _Action;

        //==================================================

        #region ICommand implementation

        public override event EventHandler CanExecuteChanged
        {
            // The first handler added links to the service and the last one removed unlinks it, so
            // the service references this command only while someone listens.
            add { if (_CanExecuteChanged == null) Link(true); _CanExecuteChanged += value; }
            remove { _CanExecuteChanged -= value; if (_CanExecuteChanged == null) Link(false); }
        }
        private event EventHandler _CanExecuteChanged;

        //--------------------------------------------------

        public bool IsLinked { get; private set; }

        /// <summary>
        /// IsLinked stops a second subscription or an unsubscription that was never made; nothing
        /// happens while CommandService is null.
        /// </summary>
        private void Link(bool link)
        {
            if (!link && IsLinked && CommandService != null)
            {
                CommandService.UpdateCommandSuggested -= CommandService_UpdateCommandSuggested;
                IsLinked = false;
            }
            if (link && !IsLinked && CommandService != null)
            {
                CommandService.UpdateCommandSuggested += CommandService_UpdateCommandSuggested;
                IsLinked = true;
            }
        }

        #endregion

        //==================================================

        public ActionCommand(ActionTypeEnum action)
        {
            _Action = action;
        }

        //==================================================

        #region ICommand operations

        private void CommandService_UpdateCommandSuggested(object sender, EventArgs e)
        {
            // Passes the service's sender and args on unchanged to this command's own listeners.
            _CanExecuteChanged?.Invoke(sender, e);
        }

        public override bool CanExecute(object parameter)
        {
            // Short-circuits so CanAction is reached only when an action service exists and the
            // base check also allows it.
            return ActionService != null && base.CanExecute(parameter) && ActionService.CanAction(_Action, parameter);
        }

        public override void Execute(object parameter)
        {
            // Does nothing when no action service is available.
            ActionService?.DoAction(_Action, parameter);
        }

        public override string ToString()
        {
            // The enum name identifies which action this command wraps.
            return _Action.ToString();
        }

        #endregion

    }

}
