using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;
using System.Collections.Concurrent;
using System.Security.Principal;
using System.Windows;
using System.Windows.Threading;

namespace ELTENOR.WPFLibrary
{
    /// <summary>
    /// Receives the dragged item, the drop target item, and their source and destination indexes.
    /// </summary>
    public delegate void ListReorderDropCommandExecuted<T>(T src, T dest, int sidx, int didx);
}
