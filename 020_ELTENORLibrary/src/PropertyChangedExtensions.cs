/*
 * Extension methods that attach and detach a PropertyChanged handler on INotifyPropertyChanged
 * objects, skipping null targets, and move one handler from an old object to a new one.
 */
using System;
using System.ComponentModel;

namespace ELTENOR.Library
{
  public static class PropertyChangedExtensions
  {
    public static void RegisterHandler<T> (this PropertyChangedEventHandler handler, T value) where T : INotifyPropertyChanged
    {
      if (value != null) value.PropertyChanged += handler;
    }

    public static void UnRegisterHandler<T> (this PropertyChangedEventHandler handler, T value) where T : INotifyPropertyChanged
    {
      if (value != null) value.PropertyChanged -= handler;
    }

    public static void ReRegisterHandler<T> (this PropertyChangedEventHandler handler, T newValue, T oldValue) where T : INotifyPropertyChanged
    {
      handler?.UnRegisterHandler(oldValue);
      handler?.RegisterHandler(newValue);
    }

    public static void ReRegisterHandler<T> (this PropertyChangedEventHandler handler, T newValue, T oldValue, Action actionWhileUnregistered) where T : INotifyPropertyChanged
    {
      handler?.UnRegisterHandler(oldValue);
      // The action runs after the old object is detached and before the new one is attached, so
      // changes it makes to the old object do not reach the handler.
      actionWhileUnregistered?.Invoke();
      handler?.RegisterHandler(newValue);
    }
  }

}
