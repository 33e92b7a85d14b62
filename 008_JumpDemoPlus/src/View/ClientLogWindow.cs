/*
 * Closes AppWindow over ClientLogViewModel in a non-generic base that the XAML-backed window
 * derives from, giving AppWindow two fixed string keys.
 */
using JumpDemoPlus.ViewModel;
using ELTENOR.WPFLibrary;
using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    public class ClientLogWindowBase : AppWindow<ClientLogViewModel>
    {
        public ClientLogWindowBase() : base("ClientLogWindowPlacement", "ClientLogWindowVisible")
        {
        }
    }
    /// <summary>
    /// Interaction logic for ClientLogWindow.xaml
    /// </summary>
    public partial class ClientLogWindow : ClientLogWindowBase
    {
        public ClientLogWindow()
        {
            // Runs before InitializeComponent, so it acts before the XAML content is loaded.
            this.DriveOperationLog();
            InitializeComponent();
        }
    }

}
