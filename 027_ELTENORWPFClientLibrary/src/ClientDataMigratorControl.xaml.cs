/*
 * User control whose code-behind does one thing: its constructor builds the XAML-defined content
 * by calling InitializeComponent.
 */
using System.Windows.Controls;

namespace ELTENOR.WPFClientLibrary
{
    /// <summary>
    /// Interaction logic for ClientDataMigratorControl.xaml
    /// </summary>
    public partial class ClientDataMigratorControl : UserControl
    {
        public ClientDataMigratorControl()
        {
            InitializeComponent();
        }
    }
}
