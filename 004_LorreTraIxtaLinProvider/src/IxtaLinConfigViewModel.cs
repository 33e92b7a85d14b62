/*
 * Holds the configuration dialog's state: a working Config taken from the provider, and a list of
 * per-platform configs that Initialize fills in after the provider starts. IsInitialising begins
 * as true, so the initialising indicator shows before Initialize runs.
 */
using System.Collections.ObjectModel;
using System.Windows;
using ELTENOR.Library;

namespace LorreTra.IxtaLinProvider
{
	public class IxtaLinPlatformItem
	{
		public IxtaLinPlatformItem(IxtaLinPlatform platform, IxtaLinPlatformConfig editConfig)
		{
			PlatformType = platform.Platform.Name;
			Config = editConfig;
		}

		public string PlatformType { get; private set; }

		public IxtaLinPlatformConfig Config { get; private set; }
	}


	public class IxtaLinConfigViewModel : BindableBase
	{
		public ObservableCollection<IxtaLinPlatformConfig> Platforms { get; } = new ObservableCollection<IxtaLinPlatformConfig>();


		public bool IsInitialising
		{
			get { return _isInitialising; }
			set { SetPropertyWithDependants(ref _isInitialising, value, "InitialisingVisibility"); }
		}

		public Visibility InitialisingVisibility
		{
			// Hidden rather than Collapsed, so the indicator keeps its layout space while it is
			// not shown.
			get { return _isInitialising ? Visibility.Visible : Visibility.Hidden; }
		}


		public bool IsInitialised
		{
			get { return _isInitialised; }
			set { SetProperty(ref _isInitialised, value); }
		}

		public IxtaLinConfig Config { get; private set; }



		public IxtaLinConfigViewModel(IxtaLinPlatformProvider provider)
		{
			_provider = provider;
			Config = (provider.ProviderConfig as IxtaLinConfig).DeepCopy();
		}


		public void Initialize()
		{
			try {
				IsInitialising = true;

				_provider.Initialize();

				foreach(IxtaLinPlatform platform in _provider.IxtaLinPlatforms) {
					IxtaLinPlatformConfig editConfig = Config.FindPlatformConfig(platform.DeviceId, true);
					Platforms.Add(editConfig);
				}

				// Reached only when provider start-up and the platform listing both succeed; the
				// finally block clears IsInitialising in either case.
				IsInitialised = true;

			} finally {
				IsInitialising = false;
			}
		}


		IxtaLinPlatformProvider _provider;
		bool _isInitialising = true;
		bool _isInitialised;
	}
}
