using ELTENOR.Library;

namespace ELTENOR.Measurement
{
    /// <summary>
    /// This class is a container used to access platform specific configuration
    /// data in a uniform way. 
    /// </summary>
    public sealed class PlatformConfig
    {
        /// <summary>
        /// Gets or sets the method of assigning platforms to the measurement.
        /// This property has no meaning if the device platform count is greater than 2.
        /// </summary>
        public PlatformAssignment Assignment { get; set; }

        /// <summary>
        /// Has no setter and no constructor assigns it, so it always stays false.
        /// </summary>
        public bool DisableSyncOnStartup { get; }

        /// <summary>
        /// Get-only with an initializer, so it is fixed at 1 for every instance.
        /// </summary>
        public double ScaleFactorLeft { get; } = 1;

        public double ScaleFactorRight { get; } = 1;


        /// <summary>
        /// Initializes a new instance of the <see cref="PlatformConfig"/>.
        /// </summary>
        public PlatformConfig()
        {
            // With no arguments the left/right assignment is chosen.
            Assignment = PlatformAssignment.LeftRight;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PlatformConfig"/> with a specified
        /// platform assignment mode.
        /// </summary>
        public PlatformConfig(PlatformAssignment assignment)
        {
            Assignment = assignment;
        }

        /// <summary>
        /// Creates a deep copy of this <see cref="PlatformConfig"/>.
        /// </summary>
        public PlatformConfig Copy()
        {
            // Builds a fresh default instance and fills it from this one.
            return CopyTo(new PlatformConfig());
        }

        /// <summary>
        /// Populates a specified <see cref="PlatformConfig"/> with the deep copied
        /// contents of this instance. 
        /// </summary>
        public PlatformConfig CopyTo(PlatformConfig copy)
        {
            // A null target returns null instead of throwing.
            if (copy == null) { return null; }

            // Only Assignment is copied; the get-only properties cannot be set here and keep the
            // target's constructor defaults.
            copy.Assignment = Assignment;


            return copy;
        }
    }
}
