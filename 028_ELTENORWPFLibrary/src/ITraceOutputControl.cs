/*
 * Trace text sink that also exposes its WPF Dispatcher.
 */
using System.Windows.Threading;

namespace ELTENOR.WPFLibrary
{
    public interface ITraceOutputControl
    {
        void AddText(string text);
        Dispatcher Dispatcher { get; }
    }
}
