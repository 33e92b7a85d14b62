using ELTENOR.Platform;

namespace ELTENOR.Measurement
{
    /// <summary>
    /// Enable and disable a measurement provider.
    /// </summary>
    /// <seealso cref="ELTENOR.Library.BindableBase" />
    /// <seealso cref="IProviderEnabler" />
    public class ProviderEnabler : Library.BindableBase, IProviderEnabler
    {
        #region Construction

        public ProviderEnabler(bool activated)
        {
            // Enabled is the stored choice; it only takes effect while the provider is activated.
            _IsProviderEnabled = true; // Default is always to have the platform enabled.
            _IsProviderActivated = activated;
        }

        #endregion

        #region Override for object.ToString

        public override string ToString()
        {
            // When not activated, the stored enabled choice is still shown, because
            // IsProviderEnabled would read false.
            if (!IsProviderActivated) return _IsProviderEnabled ? "Not Activated (Enabled)" : "Not Activated";
            return IsProviderEnabled ? "Enabled" : "Disabled";
        }

        #endregion

        #region IProviderEnabler implementation

        /// <summary>
        /// Holds the property state, <see cref="IsProviderEnabled"/>
        /// </summary>
        private bool _IsProviderEnabled;

        /// <summary>
        /// Gets or sets a value indicating whether this provider is enabled.
        /// </summary>
        /// <value><c>true</c> if this provider is enabled; otherwise, <c>false</c>.</value>
        public bool IsProviderEnabled
        {
            // The effective value needs both flags. Setting it stores the choice even while not
            // activated.
            get { return IsProviderActivated && _IsProviderEnabled; }
            set { SetPropertyWithDependants(ref _IsProviderEnabled, value, "IsProviderPersistEnabled", "IsProviderEnabled"); }
        }

        /// <summary>
        /// Gets a value indicating whether this has been enabled for the provider.
        /// </summary>
        /// <value><c>true</c> if this provider is enabled; otherwise, <c>false</c>.</value>
        public bool IsProviderPersistEnabled
        {
            get { return _IsProviderEnabled; }
        }

        /// <summary>
        /// Holds the property state, <see cref="IsProviderActivated" />
        /// </summary>
        private bool _IsProviderActivated;

        /// <summary>
        /// Gets or sets a value indicating whether this is activated for the provider.
        /// </summary>
        /// <value><c>true</c> if this is activated; otherwise, <c>false</c>.</value>
        public bool IsProviderActivated
        {
            get { return _IsProviderActivated; }
            // Activation changes the effective IsProviderEnabled, so a notification is raised for
            // it as well.
            set { SetPropertyWithDependants(ref _IsProviderActivated, value, "IsProviderEnabled", "IsProviderActivated"); }
        }

        #endregion
    }
}
