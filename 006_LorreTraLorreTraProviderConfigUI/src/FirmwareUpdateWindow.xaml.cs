/*
 * Runs one firmware update for the bound platform item. On the update click it either downloads
 * the package named by the item's update info or asks the user for a .vfp file, then passes that
 * path to the item's UpdateFirmwareAsync with a confirmation callback and a cancellation token.
 * The cancellation token source doubles as the "updating" flag: it is created at the start of a
 * run and cleared in the finally block, and closing the window while it is set asks whether to
 * signal cancellation. Message boxes shown through ShowMessageBox pass a one-slot semaphore, so
 * they appear one after another.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using ELTENOR.Library;
using Prirarel.ForceDevice.Firmware;

namespace LorreTra.LorreTraProviderConfigUI.WPF
{
    /// <summary>
    /// Interaction logic for FirmwareUpdateWindow.xaml
    /// </summary>
    public partial class FirmwareUpdateWindow
    {
        /// <summary>
        /// Bound as the DataContext; its IsUpdating, progress and status properties are written
        /// here while downloading.
        /// </summary>
        private readonly LorreTraPlatformItem _lorreTraPlatform;
        private CancellationTokenSource _cancelTokenSource;

        /// <summary>
        /// True only between creating the token source at the start of OnUpdateClick and clearing
        /// it in its finally block.
        /// </summary>
        public bool IsUpdating => _cancelTokenSource != null;
        /// <summary>
        /// Set once a package path is chosen, before the update starts, so a failed or cancelled
        /// update still asks the owning window to re-read its device list.
        /// </summary>
        public bool IsRefreshRequiredAfterClose { get; private set; }

        
        /// <summary>
        /// The semaphore used to ensure only one message
        /// box is being shown at a time
        /// </summary>
        private SemaphoreSlim _messageBoxSemaphore = new SemaphoreSlim(1, 1);
        
        public FirmwareUpdateWindow(LorreTraPlatformItem platformItem)
        {
            _lorreTraPlatform = platformItem ?? throw new ArgumentNullException(nameof(platformItem));
            // Assigned before InitializeComponent so the bindings resolve against the item as the
            // XAML loads.
            DataContext = _lorreTraPlatform;

            InitializeComponent();
        }

        private async void Window_Closing(object sender, CancelEventArgs e)
        {
            if (IsUpdating)
            {
                var result = await ShowMessageBox("Device firmware update is currently in progress, cancelling an update is likely to leave the device inoperable\n\nAre you sure you want to cancel?", "Cancel Firmware Update?", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    
                // The null-conditional cancel is needed because the update may have finished and
                // cleared the token source while this prompt was open.
                if (result == MessageBoxResult.Yes)
                    _cancelTokenSource?.Cancel();
                
                // Cancel close window
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Async void event handler; every exception from the run is caught inside, so none escapes
        /// to the dispatcher.
        /// </summary>
        private async void OnUpdateClick(object sender, RoutedEventArgs e)
        {
            // Check if updating
            if (IsUpdating)
                return;

            // A null path means no package has been chosen yet.
            string filePath = null;
            // Marks a downloaded file that the finally block must delete.
            bool isTemp = false;

            // Holding both left Ctrl and left Shift at the click skips the device's download URI
            // and goes straight to the file picker.
            try
            {
                // Create a new cancel token
                _cancelTokenSource = new CancellationTokenSource();
                
                // Check if update is from a new firmware package else we are update through the device from its attached firmware package on the device
                if (!Keyboard.IsKeyDown(Key.LeftCtrl) || !Keyboard.IsKeyDown(Key.LeftShift))
                {
                    // Check for requested update from device
                    if (_lorreTraPlatform.FirmwareUpdateInfo != null)
                    {
                        var uriStr = _lorreTraPlatform.FirmwareUpdateInfo.DownloadUri;
                        // Only absolute URIs are accepted; a relative or malformed string throws
                        // and ends in the failure message below.
                        if (!Uri.TryCreate(uriStr, UriKind.Absolute, out var uri))
                            throw new Exception("Invalid download Uri " + uriStr);

                        // Update UI with downloading status
                        var fileName = System.IO.Path.GetFileName(uri.LocalPath);
                        // Resets the shown progress to zero before the download starts.
                        _lorreTraPlatform.IsUpdating = true;
                        _lorreTraPlatform.UpdateFirmwareProgress = 0;
                        _lorreTraPlatform.UpdateFirmwareStatus = "Downloading " + fileName;

                        // Download it
                        var downloadFolder = PathUtils.CreateTempFolder("FirmwareDownloads", true, true);
                        // The GUID prefix keeps repeated downloads of the same file name from
                        // colliding in the shared download folder.
                        filePath = System.IO.Path.Combine(downloadFolder, Guid.NewGuid() + "-" + fileName);
                        // Set before downloading so that a partly written file is still deleted in
                        // the finally block if the download throws.
                        isTemp = true;
                        using (var webClient = new WebClient())
                        {
                            webClient.DownloadProgressChanged += WebClient_DownloadProgressChanged;
                            await webClient.DownloadFileTaskAsync(uri, filePath);
                            webClient.DownloadProgressChanged -= WebClient_DownloadProgressChanged;
                            _lorreTraPlatform.UpdateFirmwareProgress = 1;
                        }
                    }
                }
                
                // Check for firmware package file if we haven't already defined one
                if (string.IsNullOrWhiteSpace(filePath))
                {
                    // CheckFileExists makes the dialog reject names of files that do not exist.
                    var openFileDialog = new OpenFileDialog { Filter = "Firmware Package File (*.vfp)|*.vfp", CheckFileExists = true };
                    // A false or null result means the user dismissed the picker; the return still
                    // runs the finally block but skips Close, so the window stays open.
                    if (openFileDialog.ShowDialog() != true)
                        return;
                    
                    // A file the user picked is never deleted afterwards.
                    isTemp = false;
                    filePath = openFileDialog.FileName;
                }
                
                // Refresh list afters close because we are updating
                IsRefreshRequiredAfterClose = true;
                
                // Update firmware package version to match app, throws on error / cancelled
                await _lorreTraPlatform.UpdateFirmwareAsync(filePath, OnFirmwarePackagedLoaded, _cancelTokenSource.Token);
                
                // Show success message
                await ShowMessageBox("Device firmware has been updated successfully", "Firmware Update Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (OperationCanceledException)
            {
                // Reached both when the token is cancelled and when the user declines the
                // confirmation in OnFirmwarePackagedLoaded; the window then closes.
                await ShowMessageBox("Firmware update cancelled, you may need to restart the device", "Firmware Update Cancelled", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                await ShowMessageBox("Firmware update failed - " + ex.Message + "\r\n\r\nYou may try again, if the problem persists try restarting the device", "Firmware Update Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                // Returning here skips Close, so the window stays open for a retry.
                return;
            }
            finally
            {
                // Clear cancel token
                _cancelTokenSource?.Dispose();
                // Clearing the source makes IsUpdating false again, so a later click can start a
                // new run.
                _cancelTokenSource = null;
                _lorreTraPlatform.IsUpdating = false;
                
                // Delete temp file if used
                try
                {
                    // Only downloaded files are removed; errors from the delete are swallowed so
                    // they do not replace the update result.
                    if (isTemp && !string.IsNullOrWhiteSpace(filePath))
                    {
                        if (System.IO.File.Exists(filePath))
                            System.IO.File.Delete(filePath);
                    }
                }
                catch (Exception)
                {
                    // ignore
                }
            }

            // Exit window
            Close();
        }

        /// <summary>
        /// ProgressPercentage runs from 0 to 100.
        /// </summary>
        private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Update firmware download progress
            _lorreTraPlatform.UpdateFirmwareProgress = e.ProgressPercentage;
        }

        // Validate package is valid firmware before we update
        private void OnFirmwarePackagedLoaded(FirmwarePackage package)
        {
            // Called by UpdateFirmwareAsync with the loaded package; declining throws
            // OperationCanceledException, which OnUpdateClick reports as a cancellation.
            var manifest = package.Manifest;
            var message = $"Device will be updated to firmware version {manifest.FirmwareVersion.Major}.{manifest.FirmwareVersion.Minor} ({manifest.FirmwareDate.ToShortDateString()})\r\n\r\nAre you sure you want to continue?";
            
            // Shown directly rather than through ShowMessageBox, so it does not take the
            // semaphore.
            if (MessageBox.Show(this, message, "Confirm Firmware Update", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                throw new OperationCanceledException();
        }
        
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            // If an update is running, this close goes through the cancel prompt in
            // Window_Closing.
            Close();
        }
        
        
        /// <summary>
        /// Show a message box with a mutex so only one message box is being shown at a time
        /// </summary>
        private async Task<MessageBoxResult> ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // With one slot, a second caller waits here until the first box is dismissed.
            await _messageBoxSemaphore.WaitAsync();
            try
            {
                return MessageBox.Show(this, messageBoxText, caption, button, icon);
            }
            finally
            {
                // Released in finally so a throwing Show cannot block every later message box.
                _messageBoxSemaphore.Release();
            }
        }
    }
}
