/*
 * Disposable wizard page model with a settable wizard reference, display text, icon, content, tab
 * location, and IsFilled and AutoDispose flags.
 */
using ELTENOR.Library;

using System;
using System.Windows;

namespace ELTENOR.WPFClientLibrary
{
    public interface IWizardPageViewModel: IDisposable
    {
        IWizardViewModel Wizard { get; set; }
        string Title { get; }
        string Icon { get; }
        string Info { get; }
        object Content { get; }
        TabLocation TabLocation { get; set; }

        bool IsFilled { get; }
        bool AutoDispose { get; }
    }
}
