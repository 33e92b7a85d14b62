namespace ELTENOR.TorbetroProvider
{
    /// <summary>
    /// The enum TorbetroStatus holds Torbetro specific return codes
    /// outside the standard Windows error code range.
    /// </summary>
    public enum TorbetroStatus
    {
        /// <summary>
        /// The poll operation operation failed torbetro_poll_bounded_data(). There is no active user data buffer.
        /// </summary>
        TORBETRO_DATA_POLL_NOUSERBUFFER = -1,
        /// <summary>
        /// The poll operation operation failed torbetro_poll_bounded_data(). A double buffering error within the driver.
        /// </summary>
        TORBETRO_DATA_POLL_NOPOLLBUFFER = -2,
        /// <summary>
        /// The poll operation operation failed torbetro_poll_bounded_data(). Failed because check device status failed. Device 
        /// has faulted and must be restarted by bdaq_stop_sampling().
        /// </summary>
        TORBETRO_DATA_POLL_CHECKSTATUS = -3,
        /// <summary>
        /// The poll operation operation failed torbetro_poll_bounded_data(). The call to this function does not occur often enough 
        /// to keep up with the available data. Sampled data will be lost due to circular buffer overflow.
        /// </summary>
        TORBETRO_DATA_POLL_OVERFLOW = -4,
        /// <summary>
        /// The poll operation operation failed torbetro_poll_bounded_data(). No devices are currently configured in the driver.
        /// Has bdaq_stop_sampling() been called?.
        /// </summary>
        TORBETRO_DATA_POLL_NODEVICES = -5,
        /// <summary>
        /// The poll operation operation failed torbetro_poll_bounded_data(). No devices have started sampling.
        /// </summary>
        TORBETRO_DATA_POLL_NOTSTARTED = -6,
        /// <summary>
        /// A device that needs to be synchronized is missing from the samples (breaking data bind).
        /// </summary>
        TORBETRO_DATA_SYNCHRONIZING = -7,
        /// <summary>
        /// Synchronisation has failed for multiple devices. Data is not bound. Sampling should be restarted.
        /// </summary>
        TORBETRO_DATA_SYNCHRONIZE_LOST = -8,
        /// <summary>
        /// Data is not being retrieved fast enough so data has been lost between Torbetro Driver and torbetro_poll_bounded_data.
        /// This can introduce noise into the signal.
        /// </summary>
        TORBETRO_DATA_SEQUENCE_MISSED = -9,
        /// <summary>
        /// A sequence missed samples has been cleared and normal sampling has resumed.
        /// </summary>
        TORBETRO_DATA_SEQUENCE_REGAINED = -10,
        /// <summary>
        /// Torbetro driver reported no new data available from polled devices.
        /// </summary>
        TORBETRO_NO_DATA_RECEIVED = -11,
        /// <summary>
        /// Torbetro driver reported one or more devices have faulted.
        /// </summary>
        TORBETRO_DEVICE_HAS_FAULTED = -12,
        /// <summary>
        /// Devices are ready, call the poll function to read the data.
        /// </summary>
        TORBETRO_DATA_POLL_DEVICESREADY = -50,
        /// <summary>
        /// Device is working toward zero.
        /// </summary>
        TORBETRO_AUTOZEROSTATE_WORKING = -51,
        /// <summary>
        /// Device is at zero.
        /// </summary>
        TORBETRO_AUTOZEROSTATE_ZEROFOUND = -52

    }
}
