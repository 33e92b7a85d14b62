/*
 * Console state for binding: a command, a shown flag, an enabled flag and a text value, with
 * change notification and disposal.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace ELTENOR.Client
{
    public interface IClientConsoleService : INotifyPropertyChanged, IDisposable
    {
        ICommand ConsoleCommand { get; }

        bool IsConsoleShown { get; set; }

        bool IsConsoleEnabled { get; }

        string ConsoleValue { get; set; }
    }
}
