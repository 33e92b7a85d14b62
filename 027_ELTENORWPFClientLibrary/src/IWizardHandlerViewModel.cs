/*
 * Handles wizard commands by string id, with an UpdateCommands event.
 */
using System;

namespace ELTENOR.WPFClientLibrary
{
    public interface IWizardHandlerViewModel
    {
        bool CanCommand(string id);
        void RunCommand(string id);
        event EventHandler UpdateCommands;
    }
}
