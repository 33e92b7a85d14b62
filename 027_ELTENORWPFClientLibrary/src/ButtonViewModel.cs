using ELTENOR.WPFLibrary;
using System;
using System.Windows.Input;

namespace ELTENOR.WPFClientLibrary
{
    /// <summary>
    /// A button as the view shows it: its text, tool tip, style key and command. IsAutoHide asks
    /// the view to hide the button while its command cannot run.
    /// </summary>
    public class ButtonViewModel
        : BaseViewModel
    {
        public Object Content
        {
            get { return _Content; }
            set { SetProperty(ref _Content, value); }
        }
        private Object _Content;

        public String ToolTip
        {
            get { return _ToolTip; }
            set { SetProperty(ref _ToolTip, value); }
        }
        private String _ToolTip;

        public String StyleKey
        {
            get { return _StyleKey; }
            set { SetProperty(ref _StyleKey, value); }
        }
        private String _StyleKey;

        public ICommand Command
        {
            get { return _Command; }
            set { SetProperty(ref _Command, value); }
        }
        private ICommand _Command;

        public bool IsAutoHide
        {
            get { return _IsAutoHide; }
            set { SetProperty(ref _IsAutoHide, value); }
        }
        private bool _IsAutoHide = true;
    }
}
