/*
 * Page content that also handles wizard buttons. Subclasses place buttons through AddButton, which
 * records each button and, depending on position, adds it to the wizard's header or footer
 * collection. Subclasses answer CanCommand and RunCommand for those buttons' ids. On Unlink every
 * recorded button is removed from both wizard collections, disposed if disposable, and forgotten.
 */
using System;
using System.Collections.Generic;

namespace ELTENOR.WPFClientLibrary
{
    public abstract class WizardPageContentHandlerViewModel
        : WizardPageContentViewModel, IWizardHandlerViewModel
    {
        /// <summary>
        /// User buttons are recorded but added to neither wizard collection, so the subclass places
        /// them itself.
        /// </summary>
        public enum ButtonPosition { User, Header, Footer }

        protected List<Object> Buttons { get; } = new List<Object>();

        public event EventHandler UpdateCommands;

        /// <summary>
        /// Subclasses call this when their state changes, so their buttons re-evaluate whether they
        /// are enabled.
        /// </summary>
        protected void _UpdateCommands() { UpdateCommands?.Invoke(this, EventArgs.Empty); }

        //------------------------------------------------------------
        public WizardPageContentHandlerViewModel(IWizardViewModel wizard)
            : base(wizard) { }
        //------------------------------------------------------------
        override protected void Unlink()
        {
            Buttons.ForEach(button =>
            {
                // The button's position is not stored, so removal is attempted from both
                // collections.
                Wizard.HeaderButtons.Remove(button);
                Wizard.FooterButtons.Remove(button);
                (button as IDisposable)?.Dispose();
            });
            Buttons.Clear();
        }
        //------------------------------------------------------------
        protected T AddButton<T>(T button, ButtonPosition pos) where T : class
        {
            Buttons.Add(button);

            switch (pos)
            {
                case ButtonPosition.Header:
                    Wizard.HeaderButtons.Add(button);
                    break;

                case ButtonPosition.Footer:
                    Wizard.FooterButtons.Add(button);
                    break;
            }

            return button;
        }
        //------------------------------------------------------------
        public abstract bool CanCommand(String id);
        //------------------------------------------------------------
        public abstract void RunCommand(String id);
        //------------------------------------------------------------
    }
}
