/*
 * Declares a message box service with four Show overloads that differ only in whether a
 * hideSetting string and an IOwner are passed; each returns a nullable bool.
 */
namespace ELTENOR.WPFLibrary
{
    public interface IMessageBoxService
    {
        bool? Show(string type, string title, string message, MessageBoxButtons mode, MessageBoxButtonText buttonText = null);
        bool? Show(string type, string title, string message, MessageBoxButtons mode, string hideSetting, MessageBoxButtonText buttonText = null);
        bool? Show(string type, string title, string message, MessageBoxButtons mode, IOwner owner, MessageBoxButtonText buttonText = null);
        /// <summary>
        /// Fullest overload, taking hideSetting and owner together.
        /// </summary>
        bool? Show(string type, string title, string message, MessageBoxButtons mode, string hideSetting, IOwner owner, MessageBoxButtonText buttonText = null);
    }
}
