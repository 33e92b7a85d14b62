/*
 * Read-only progress value and status text, plus an Updated event.
 */
using System;

namespace ELTENOR.WPFClientLibrary
{
    public interface IProgressDestination
    {
        double Progress { get; }
        string Status { get; }
        event EventHandler Updated;
    }
}
