using System;

namespace JumpDemoPlus.Service
{
    /// <summary>
    /// Action Service Action Performed Event Arguments
    /// </summary>
    public class ActionPerformedEventArgs : EventArgs
    {
        /// <summary>
        /// The action that was performed
        /// </summary>
        public ActionTypeEnum Action { get; }

        /// <summary>
        /// The parameter passed to the command
        /// </summary>
        public object Param { get; }

        /// <summary>
        /// Action Performed Event Arguments
        /// </summary>
        public ActionPerformedEventArgs(ActionTypeEnum action, object param)
        {
            // Param is the object passed to the command's Execute and may be null or of any type,
            // so handlers must cast it to whatever that action expects.
            Action = action;
            Param = param;
        }
    }
}
