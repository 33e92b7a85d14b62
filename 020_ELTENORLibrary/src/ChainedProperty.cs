using System;
using System.ComponentModel;
using System.Windows;

namespace ELTENOR.Library {
  /// <summary>
  /// Holds an INotifyPropertyChanged property value and relays its PropertyChanged events.
  /// </summary>
  public class ChainedProperty {
    #region Properties

    /// <summary>
    /// The relayed value; it is not subscribed here, so OnPropertyChanged must be attached to its
    /// PropertyChanged event for relaying to happen.
    /// </summary>
    public INotifyPropertyChanged PropertyValue { get; private set; }

    public string PropertyName { get; private set; }

    #endregion

    #region Constructors

    /// <summary>
    /// Holds an INotifyPropertyChanged property value and relays its PropertyChanged events
    /// </summary>
    /// <param name="propertyValue">The items whose PropertyChanged event should be bubbled up</param>
    /// <param name="propertyName">The name of the property holding the value</param>
    public ChainedProperty(INotifyPropertyChanged propertyValue, string propertyName) {
      PropertyValue = propertyValue;
      PropertyName = propertyName;
    }

    #endregion

    /// <summary>
    /// Fires whenever a PropertyChanged event is relayed
    /// </summary>
    public event EventHandler<ChainedPropertyChangedEventArgs> ChainedPropertyChanged;

    /// <summary>
    /// Fires off the ChainedPropertyChanged Event
    /// </summary>
    public void OnPropertyChanged(object sender, PropertyChangedEventArgs e) {
      // The sender passed on is the nested object that raised the event, while PropertyValue and
      // PropertyName identify the held value and the owning property, so a listener can tell which
      // property the change came through.
      ChainedPropertyChanged?.Invoke(sender, new ChainedPropertyChangedEventArgs(PropertyValue, PropertyName, sender, e));
    }
  }
}
