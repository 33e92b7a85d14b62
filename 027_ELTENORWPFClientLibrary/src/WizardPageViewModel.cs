/*
 * A single wizard page holding a title, content, info text, an icon and a fill flag. The wizard
 * sets Wizard and TabLocation when the page becomes current. Icon falls back to the wizard's
 * DefaultIcon. Unlink disposes the content if it is disposable, so content should not be reused
 * after its page is disposed. AutoDispose tells the wizard whether to dispose the page once it is
 * replaced.
 */
using ELTENOR.Library;
using ELTENOR.WPFLibrary;
using System;

namespace ELTENOR.WPFClientLibrary
{
    public class WizardPageViewModel
        : BaseViewModel, IWizardPageViewModel, IDisposable, ITabContent
    {
        public IWizardViewModel Wizard
        {
            get { return _Wizard; }
            // Setting Wizard also raises a change for Icon, because the fallback icon comes from
            // the wizard.
            set { SetPropertyWithDependants<IWizardViewModel>(ref _Wizard, value, nameof(Icon), nameof(Wizard)); }
        }
        private IWizardViewModel _Wizard;

        public TabLocation TabLocation
        {
            get { return _TabLocation; }
            set { SetProperty<TabLocation>(ref _TabLocation, value); }
        }
        private TabLocation _TabLocation;

        public bool AutoDispose { get; }

        /// <summary>
        /// The tab label is always the title.
        /// </summary>
        public String TabLabel { get { return Title; } }

        public String Title { get; }

        public String Icon { get {
                // An icon that is empty or only whitespace, such as "   ", falls back to the
                // wizard's default icon.
                if (!_Icon.IsEmptyOrWhiteSpace()) { return _Icon; }
                return Wizard?.DefaultIcon;
            } }
        private String _Icon;

        public string Info { get; }

        public Object Content { get; }

        public bool IsFilled { get; }

        //------------------------------------------------------------
        public WizardPageViewModel(String title, Object content, String info, 
            String icon = null, bool isFilled = false, bool autoDispose = true)
        {
            Title = title;
            Content = content;
            Info = info;

            _Icon = icon;
            IsFilled = isFilled;

            AutoDispose = autoDispose;
        }
        //------------------------------------------------------------
        override protected void Unlink()
        {
            (Content as IDisposable)?.Dispose();
        }
        //------------------------------------------------------------
    }
}
