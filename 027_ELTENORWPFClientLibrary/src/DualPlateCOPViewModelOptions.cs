/*
 * Holds default show-shared, auto-fit and ellipse flags; only the ellipse flag starts as true.
 */
namespace ELTENOR.WPFClientLibrary
{

    public class DualPlateCOPViewModelOptions
    {
        public bool DefaultIsShowShared { get; set; }
        public bool DefaultIsAutoFit { get; set; }
        public bool DefaultIsShowEllipse { get; set; } = true;
    }
}
