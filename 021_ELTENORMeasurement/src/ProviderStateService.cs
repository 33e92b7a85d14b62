/*
 * Raises ProviderChanged after the provider enablers or the platform configuration change, and
 * folds a burst of changes into one event. Each change sets IsProviderChanged to true, which
 * starts a delayed notification unless one is already pending, so changes within about 10 ms give
 * a single event.
 */
using ELTENOR.Library;
using System;
using System.Threading.Tasks;

namespace ELTENOR.Measurement
{
	public class ProviderStateService : BaseService, IProviderStateService
	{
		#region IProviderStateService Service

		public event EventHandler ProviderChanged;

		private bool _isNotifying;

		#endregion

		public ProviderEnablerCollection ProviderEnablers { get; private set; }

		public bool IsProviderChanged
		{
			get { return _isProviderChanged; }
			set
			{
				_isProviderChanged = value;

				if (value)
				{
					// Only setting true schedules a notification, and the task is not awaited, so
					// the setter returns at once.
					TaskUtils.FireAndForget(RateLimitNotifyProviderChangedAsync());
				}
			}
		}
		/// <summary>
		/// Starts true without going through the setter, so construction raises no event.
		/// </summary>
		private bool _isProviderChanged = true;

		public ProviderStateService()
		{
			ProviderEnablers = new ProviderEnablerCollection();

			ProviderEnablers.Changed += ProviderEnablers_Changed;
			Platform.ConfigChanged += Platform_ConfigChanged;
		}

		protected override void Unlink()
		{
			Platform.ConfigChanged -= Platform_ConfigChanged;

			// Nulling the collection below makes a second Unlink skip this block.
			if (ProviderEnablers != null)
			{
				ProviderEnablers.Changed -= ProviderEnablers_Changed;
				ProviderEnablers = null;
			}
		}

		private void Platform_ConfigChanged(object sender, EventArgs e)
		{
			IsProviderChanged = true;
		}

		private void ProviderEnablers_Changed(object sender, ProviderEnablerCollectionChangedEventArgs e)
		{
			IsProviderChanged = true;
		}

		private async Task RateLimitNotifyProviderChangedAsync()
		{
			if (_isNotifying)
			{
				return;
			}
			_isNotifying = true;

			await Task.Delay(10);

			_isNotifying = false;

			// Unlink may run during the delay, and the pending event is then dropped.
			if (!IsUnlinked)
			{
				NotifyProviderChanged();
			}
		}

		private void NotifyProviderChanged()
		{
			ProviderChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
