/*
 * Previous/next navigation over the current context's sequence definition. PrevItem and NextItem
 * are worked out on each read from Context.SequenceDefn and Context.SequenceIndex, each command is
 * enabled only while its item exists, and running one writes that item to Context.SequenceItem.
 * Context changes refresh the items, the command states and, for a new definition, whether the
 * control is shown.
 */
using System.ComponentModel;
using System.Windows.Input;
using JumpDemoPlus.Model;
using ELTENOR.Library;

namespace JumpDemoPlus.ViewModel
{
    //##########################################################################
    //*************************** SequenceControl ***************************
    //##########################################################################

    public class SequenceControlViewModel : BaseViewModel
    {
        public Context Context { get; }

        public ICommand PrevCommand { get; }
        public ICommand NextCommand { get; }

        /// <summary>
        /// No definition or at most one item gives no neighbour, e.g. Items.Count 1 yields null for
        /// both; otherwise ItemAt is asked for the index minus or plus one.
        /// </summary>
        public SequenceDefnItem PrevItem => (Context.SequenceDefn?.Items.Count ?? 0) <= 1 ? null : Context.SequenceDefn?.ItemAt(Context.SequenceIndex - 1);
        public SequenceDefnItem NextItem => (Context.SequenceDefn?.Items.Count ?? 0) <= 1 ? null : Context.SequenceDefn?.ItemAt(Context.SequenceIndex + 1);
        
        private bool _IsSequenceShown;
        public bool IsSequenceShown
        {
            get { return _IsSequenceShown; }
            private set { SetProperty(ref _IsSequenceShown, value); }
        }

        public SequenceControlViewModel(Context context)
        {
            Context = context;
            PrevCommand = new RelayCommand(_Prev, _CanPrev);
            NextCommand = new RelayCommand(_Next, _CanNext);
            // Set once before subscribing; afterwards it is only recomputed when SequenceDefn
            // changes.
            _UpdateSequenceShown();
            Context.PropertyChanged += Context_PropertyChanged;
        }


        //==================================================


        protected override void Unlink()
        {
            Context.PropertyChanged -= Context_PropertyChanged;
        }
        private void Context_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Context.SequenceDefn))
            {
                OnPropertiesChanged($"{nameof(PrevItem)},{nameof(NextItem)}");
                _UpdateCommands();
                _UpdateSequenceShown();
            }
            else if (e.PropertyName == nameof(Context.SequenceIndex))
            {
                // A move within the same definition only changes the neighbours and the command
                // states, not visibility.
                OnPropertiesChanged($"{nameof(PrevItem)},{nameof(NextItem)}");
                _UpdateCommands();
            }
        }

        private void _UpdateCommands()
        {
            (PrevCommand as RelayCommand)?.InvokeCanExecuteChanged();
            (NextCommand as RelayCommand)?.InvokeCanExecuteChanged();
        }

        private void _UpdateSequenceShown()
        {
            // Hidden when there is no definition or it is single.
            IsSequenceShown = !(Context.SequenceDefn?.IsSingle ?? true);
        }

        private bool _CanPrev() => PrevItem != null;
        private void _Prev() => Context.SequenceItem = PrevItem;

        private bool _CanNext() => NextItem != null;
        private void _Next() => Context.SequenceItem = NextItem;
    }
}
