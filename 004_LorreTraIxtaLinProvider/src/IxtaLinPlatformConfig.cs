namespace LorreTra.IxtaLinProvider
{
	using System;
	
	using ELTENOR.Library;

	public class IxtaLinPlatformConfig : BindableBase, IDeepCopyable<IxtaLinPlatformConfig>
	{
		/// <summary>
		/// DeviceId is the key IxtaLinConfig matches entries on. IxtaLinConfig.SetPlatformConfig
		/// rejects a blank id.
		/// </summary>
		public string DeviceId { get; set; }
		public double Slope 
        { 
            get => _slope; 
            set => SetProperty(ref _slope, value);
        }
        public double Intercept 
        { 
            get => _intercept; 
            set => SetProperty(ref _intercept, value);
        }
        public DateTime LastCalibrated 
        { 
            get => _lastCalibrated; 
            set => SetProperty(ref _lastCalibrated, value);
        }
        
        public IxtaLinPlatformConfig(string deviceId)
        {
            this.DeviceId = deviceId;
        }

        /// <summary>
        /// Every field is overwritten on the target, including DeviceId, so copying into another
        /// device's entry would change that entry's key.
        /// </summary>
        public void DeepCopyTo(IxtaLinPlatformConfig copy)
        {
            copy.DeviceId = this.DeviceId;
            copy.Slope = this.Slope;
            copy.Intercept = this.Intercept;
            copy.LastCalibrated = this.LastCalibrated;
        }

        public IxtaLinPlatformConfig DeepCopy()
        {
            IxtaLinPlatformConfig copy = new IxtaLinPlatformConfig(this.DeviceId);
            this.DeepCopyTo(copy);
            return copy;
        }

        /// <summary>
        /// Starting values for configs created by device id before any calibration is stored.
        /// SetPlatformConfig requires Slope to be above zero.
        /// </summary>
        private double _slope = 0.063224;
        private double _intercept = 28000;
        private DateTime _lastCalibrated;
    }
}
