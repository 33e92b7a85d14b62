using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// Overlay: a message with its progress and buttons (left, middle and right).
    /// </summary>
    public partial class MessageView : UserControl
    {
        public MessageView()
        {
            InitializeComponent();
        }
    }
}
