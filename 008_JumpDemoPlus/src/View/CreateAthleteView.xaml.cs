using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// Overlay: create an athlete.
    /// </summary>
    public partial class CreateAthleteView : UserControl
    {
        public CreateAthleteView()
        {
            InitializeComponent();
        }
    }
}
