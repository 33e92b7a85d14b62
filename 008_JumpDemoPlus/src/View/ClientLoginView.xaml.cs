using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// Login view: the client connection settings (location, credentials, log in).
    /// </summary>
    public partial class ClientLoginView : UserControl
    {
        public ClientLoginView()
        {
            InitializeComponent();
        }
    }
}
