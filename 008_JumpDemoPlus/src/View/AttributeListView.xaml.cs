using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// Attributes of a jump: the list, and a type and value to add.
    /// </summary>
    public partial class AttributeListView : UserControl
    {
        public AttributeListView()
        {
            InitializeComponent();
        }
    }
}
