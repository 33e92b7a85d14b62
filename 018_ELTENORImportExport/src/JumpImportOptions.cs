/*
 * Pairs a source jump, fixed at construction, with a bindable EnableImport flag that starts true
 * and notifies listeners when changed.
 */
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.ImportExport
{
    public class JumpImportOptions : BindableBase
    {
        public Jump SourceJump { get; private set; }

        #region EnableImport

        private bool _enableImport = true;
        public bool EnableImport
        {
            get { return _enableImport; }
            set { SetProperty(ref _enableImport, value); }
        }

        #endregion EnableImport

        public JumpImportOptions(Jump srcJump)
        {
            SourceJump = srcJump;
        }
    }
}
