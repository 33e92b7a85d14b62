/*
 * Disposable wizard button model identified by a string Id.
 */
using System;

namespace ELTENOR.WPFClientLibrary
{
    public interface IWizardButtonViewModel: IDisposable
    {
        string Id { get; }
    }
}
