using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// Athlete selection: search, filter and pick an athlete; log in or view the client log.
    /// </summary>
    public partial class SelectAthleteControlView : UserControl
    {
        public SelectAthleteControlView()
        {
            InitializeComponent();
        }
    }
}
