/*
 * Abstract ICommand base: subclasses supply Execute and the CanExecuteChanged event, and inherit a
 * CanExecute they may override.
 */
using JumpDemoPlus.Model;
using JumpDemoPlus.Properties;
using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.WPFClientLibrary;
using ELTENOR.WPFLibrary;
using System;
using System.Windows;
using System.Windows.Input;

namespace JumpDemoPlus.Service
{
  abstract class BaseCommand : ICommand
  {
    public abstract event EventHandler CanExecuteChanged;

    public BaseCommand() { }
    /// <summary>
    /// Returns false until a WPF Application exists and has a main window set.
    /// </summary>
    public virtual bool CanExecute(Object parameter) { return Application.Current != null && Application.Current.MainWindow != null; }
    public abstract void Execute(Object parameter);
  }
}
