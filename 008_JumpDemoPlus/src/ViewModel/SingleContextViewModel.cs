/*
 * Main view holding one ContextViewModel for the given context and view type, created with the
 * label "Single" and false, and disposed when this view model unlinks. Nothing else is tracked
 * here; all behaviour lives in that child.
 */
using JumpDemoPlus.Model;
using JumpDemoPlus.Service;
using ELTENOR.WPFClientLibrary;

namespace JumpDemoPlus.ViewModel
{
    //##########################################################################
    //*************************** SingleContext ***************************
    //##########################################################################

    public class SingleContextViewModel : MainViewModel
    {
        //==================================================
        
        public override MainViewTypeEnum ViewType => MainViewTypeEnum.SingleContext;
        //==================================================
        
        public ContextViewModel SingleContext { get; }
        
        //==================================================
        
        public SingleContextViewModel(Context context, ContextViewTypeEnum view)
        {
            SingleContext = new ContextViewModel(context, view, "Single", false); 
        }
        
        protected override void Unlink()
        {
            SingleContext?.Dispose();
        }
        
    }
    
}
