/*
 * ICommand implementations that forward Execute and CanExecute to delegates given at construction,
 * in plain, typed-parameter and Task-returning forms; CanExecuteChanged is raised only when the
 * owner calls InvokeCanExecuteChanged.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ELTENOR.Library
{
  /// cs2w - WPF UI Command Bind Classes

  /// <summary>Common bind implementation, with Action only and no Condition (supports custom menu item also).</summary>
  public class RelayCommand : ICommand
  {
    private Action _execute;
    private Func<bool> _canExecute;

    public event EventHandler CanExecuteChanged;

    public RelayCommand(Action execute, Func<bool> canExecute = null)
    {
      this._execute = execute;
      this._canExecute = canExecute;
    }

    public bool CanExecute(object parameter)
    {
      // With no condition supplied the command is always executable.
      return (this._canExecute?.Invoke() ?? true);
    }

    public void Execute(object parameter)
    {
      this._execute();
    }

    public void InvokeCanExecuteChanged()
    {
      // Raised with null event args; bound WPF controls then query CanExecute again.
      this.CanExecuteChanged?.Invoke(this, null);
    }
  }

  public class RelayCommand<T> : ICommand
  {
    private Action<T> _execute;
    private Func<T, bool> _canExecute;

    public event EventHandler CanExecuteChanged;

    public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
    {
      this._execute = execute;
      this._canExecute = canExecute;
    }

    public bool CanExecute(object parameter)
    {
      // The parameter is cast to T, so a parameter of another type throws InvalidCastException,
      // and a null parameter with a value-type T throws NullReferenceException.
      return (this._canExecute?.Invoke((T)parameter) ?? true);
    }

    public void Execute(object parameter)
    {
      this._execute((T)parameter);
    }
    public void InvokeCanExecuteChanged()
    {
      this.CanExecuteChanged?.Invoke(this, null);
    }
  }

  public class RelayCommandAsync : ICommand
  {
    private Func<Task> _executeAsync;
    private Func<bool> _canExecute;

    public event EventHandler CanExecuteChanged;

    public RelayCommandAsync(Func<Task> execute, Func<bool> canExecute = null)
    {
      this._executeAsync = execute;
      this._canExecute = canExecute;
    }

    public bool CanExecute(object parameter)
    {
      return (this._canExecute?.Invoke() ?? true);
    }

    public void Execute(object parameter)
    {
      // The returned task is not awaited, so Execute returns at the delegate's first await, and an
      // exception thrown after that point stays in the task rather than surfacing from Execute.
      this._executeAsync();
    }

    public void InvokeCanExecuteChanged()
    {
      this.CanExecuteChanged?.Invoke(this, null);
    }
  }

  public class RelayCommandAsync<T> : ICommand
  {
    private Func<T, Task> _executeAsync;
    private Func<T, bool> _canExecute;

    public event EventHandler CanExecuteChanged;

    public RelayCommandAsync(Func<T, Task> execute, Func<T, bool> canExecute = null)
    {
      this._executeAsync = execute;
      this._canExecute = canExecute;
    }

    public bool CanExecute(object parameter)
    {
      return (this._canExecute?.Invoke((T)parameter) ?? true);
    }

    public void Execute(object parameter)
    {
      // As in the untyped async command the task is discarded, and the parameter cast follows the
      // same rules as RelayCommand<T>.
      this._executeAsync((T)parameter);
    }

    public void InvokeCanExecuteChanged()
    {
      this.CanExecuteChanged?.Invoke(this, null);
    }
  }
}
