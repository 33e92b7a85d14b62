using System;
using System.Windows.Input;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;

namespace ELTENOR.WPFClientLibrary
{
    /// <summary>
    /// Support page: the program's version information and a command that saves a support file
    /// where the user chooses.
    /// </summary>
    public class ClientDataMigratorSupportContentViewModel
        : ClientDataMigratorContentViewModel
    {
        public IAppInfo AppInfo => ELTENOR.Library.Utils.AppInfo.Info;

        public ICommand SaveSupportFileCommand { get; }

        /// <summary>
        /// Outcome of the last save, shown under the command.
        /// </summary>
        public string Message
        {
            get => _Message;
            private set => SetProperty(ref _Message, value);
        }
        private string _Message;
        //------------------------------------------------------------
        public ClientDataMigratorSupportContentViewModel(ClientDataMigratorViewModel wizard)
            : base(wizard)
        {
            SaveSupportFileCommand = new RelayCommand(SaveSupportFile, () => Wizard.SupportService != null && Wizard.DialogService != null);
        }
        //------------------------------------------------------------
        public void SaveSupportFile()
        {
            var supportService = Wizard.SupportService;
            var dialogService = Wizard.DialogService;
            if (supportService == null || dialogService == null)
                return;

            // The dialog starts from a default name and returns the path the user chose.
            string filePath = ELTENOR.Library.Utils.AppInfo.ValidAppId + "-SupportFile.zip";
            if (!dialogService.ShowSaveFileDialog(".zip", "Zip Files (*.zip)|*.zip|All Files (*.*)|*.*", ref filePath))
                return;

            try
            {
                supportService.SaveSupportFile(filePath);
                Message = "Saved support file: " + filePath;
            }
            catch (Exception ex)
            {
                Message = "Failed to save support file: " + filePath + " - " + ex.Message;
            }
        }
        //------------------------------------------------------------
    }
}
