/*
 * Hosts a WPF window that creates its view model in the constructor, binds it as the DataContext,
 * and stores the window's placement and a visibility flag in the application settings. When the
 * window's source is initialized, it restores the saved placement and sets the flag to true. On
 * closing it saves the current placement. On close it clears the flag unless the app state reports
 * a shutdown, then detaches every handler and disposes the view model. Ctrl key combinations
 * toggle extended mode and diagnostic trace settings. Subclasses react to view model changes by
 * overriding OnViewModelPropertyChanged.
 */
using JumpDemoPlus.Properties;
using JumpDemoPlus.Service;
using ELTENOR.Client;
using ELTENOR.Evaluation;
using ELTENOR.Library;
using ELTENOR.WPFLibrary;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JumpDemoPlus.View
{
  public class AppWindow<TViewModel>: Window where TViewModel : class, IWindowViewModel, new()
  {
    #region ViewModel Properties

    internal TViewModel ViewModel { get; set; }

    /// <summary>
    /// Settings key under which the placement string is read on open and written on closing.
    /// </summary>
    internal String PlacementName { get; }

    /// <summary>
    /// Settings key of the Boolean visibility flag; an empty or whitespace name turns off every
    /// flag update.
    /// </summary>
    internal String VisibleName { get; }

    #endregion

    #region Constructor

    public AppWindow(String placementName, String visibleName)
      : base()
    {
      this.PlacementName = placementName;
      this.VisibleName = visibleName;

      TViewModel vm;
      this.ViewModel = vm = new TViewModel();

      this.DataContext = vm;

      this.Closing += new CancelEventHandler(AppWindow_Closing);
      this.Closed += new EventHandler(AppWindow_Closed);
      vm.PropertyChanged += new PropertyChangedEventHandler(ViewModel_PropertyChanged);

      this.PreviewKeyDown += new KeyEventHandler(AppWindow_PreviewKeyDown);
    } 
    #endregion


    #region Window Event Handlers

    protected override void OnSourceInitialized(EventArgs e)
    {
      base.OnSourceInitialized(e);
      // Holding Ctrl+W while the window opens skips both the placement restore and the visibility
      // flag, so the window keeps its default position.
      if (WPFUtils.AllKeysDown(Key.LeftCtrl, Key.W))
      {
        return;
      }
      this.SetPlacement((String)Settings.Default[this.PlacementName]);
      if (!this.VisibleName.IsEmptyOrWhiteSpace())
      {
        Settings.Default[this.VisibleName] = true;
        Settings.Default.Save();
      }
    }


    #endregion

    #region ViewModel Event Handlers

    void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      OnViewModelPropertyChanged(e.PropertyName);
    }

    protected virtual void OnViewModelPropertyChanged(String propertyName)
    { }
    #endregion

    #region Closing Event Handler

    void AppWindow_Closing(object sender, CancelEventArgs e)
    {
      Settings.Default[this.PlacementName] = this.GetPlacement();
      Settings.Default.Save();
    }

    #endregion

    #region Closed Event Handler

    void AppWindow_Closed(object sender, EventArgs e)
    {
      // A window closed as part of application shutdown keeps its flag at true; only a window
      // closed on its own records false.
      if (!this.ViewModel.AppStateService.IsClosing && !VisibleName.IsEmptyOrWhiteSpace())
      {
        Settings.Default[this.VisibleName] = false;
        Settings.Default.Save();
      }

      // Removing with new delegates works because delegate equality compares target and method.
      this.PreviewKeyDown -= new KeyEventHandler(AppWindow_PreviewKeyDown); 
      
      ViewModel.PropertyChanged -= new PropertyChangedEventHandler(ViewModel_PropertyChanged);
      Closed -= new EventHandler(AppWindow_Closed);
      Closing -= new CancelEventHandler(AppWindow_Closing);

      // Clearing DataContext detaches bindings from the view model before it is disposed and
      // released.
      this.DataContext = null;

      this.ViewModel.Dispose();
      this.ViewModel = null;
    }

    #endregion

    #region PreviewKeyDown Event Handler
    
    void AppWindow_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      // Every shortcut needs Ctrl; without it the key passes through unhandled.
      if ((e.KeyboardDevice.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
      {
        return;
      }

      Boolean shift = (e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;

      switch (e.Key)
      {
        case Key.E:
          if (!shift) 
          { 
            return; 
          }
          // Ctrl+Shift+E flips extended mode; plain Ctrl+E passes through.
          this.ViewModel.AppStateService.IsExtendedMode = !this.ViewModel.AppStateService.IsExtendedMode;
          break;
        // Ctrl+Shift+M is only marked handled, with no other action; plain Ctrl+M passes through.
        case Key.M:
          if (shift) 
          { 
            break; 
          }
          return;
        case Key.A:
          if (!shift)
          {
            return;
          }
          // Ctrl+Shift+A casts -1 to the flags type, which sets every bit of the trace flags.
          ClientTrace.TraceFlags = unchecked((ClientTraceFlag)(-1));
          break;
        case Key.D:
          if (!shift)
          {
            return;
          }
          ClientTrace.TraceFlags = ClientTraceFlag.Debug;
          break;
        case Key.R:
          if (!shift)
          {
            return;
          }
          ClientTrace.TraceFlags = ClientTraceFlag.Release; ;
          break;
        case Key.V:
          if (!shift)
          {
            return;
          }
          EvaluatorServices.DebugLogEnabled = !EvaluatorServices.DebugLogEnabled;
          break;
        // Ctrl+Tab is swallowed with or without Shift.
        case Key.Tab:
          break;
        case Key.B:
        case Key.C:
        default:
          return;
      }
      // Reached only for a matched shortcut; marking it handled keeps the key from reaching the
      // focused control.
      e.Handled = true;
    } 
    #endregion
  }
}
