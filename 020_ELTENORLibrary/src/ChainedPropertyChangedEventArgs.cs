/*
 * Bundles a property's INotifyPropertyChanged value and name with the sender and arguments of the
 * change event it raised. All four are set only by the constructor.
 */
using System.ComponentModel;

namespace ELTENOR.Library
{
	public class ChainedPropertyChangedEventArgs
	{
		public ChainedPropertyChangedEventArgs(INotifyPropertyChanged propertyValue, string propertyName, object sender, PropertyChangedEventArgs args)
		{
			PropertyValue = propertyValue;
			PropertyName = propertyName;
			Sender = sender;
			Args = args;
		}

		public INotifyPropertyChanged PropertyValue { get; private set; }

		public string PropertyName { get; private set; }

		public object Sender { get; private set; }

		public PropertyChangedEventArgs Args { get; private set; }
	}
}
