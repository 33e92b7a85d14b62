using System.Configuration;

namespace ELTENOR.WPFLibrary
{
    /// <summary>
    /// The library's user settings, kept apart from the application's own settings.
    /// </summary>
    public sealed class AppSettings : ApplicationSettingsBase
    {
        public static AppSettings Default { get; } = (AppSettings)Synchronized(new AppSettings());
    }
}
