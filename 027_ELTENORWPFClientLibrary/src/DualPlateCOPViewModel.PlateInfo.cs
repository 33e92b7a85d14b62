using ELTENOR.Library;

namespace ELTENOR.WPFClientLibrary
{
    public partial class DualPlateCOPViewModel
    {
        /// <summary>
        /// Hands the displayed plate (the enlarged one when there is one, else the selection) to
        /// every plate view.
        /// </summary>
        private void UpdatePlateInfo()
        {
            OnPropertyChanged(nameof(DisplayedPlateInfo));
            PlateCOPViewModels?.ForEach(vm => vm.PlateInfo = DisplayedPlateInfo);
        }
    }
}
