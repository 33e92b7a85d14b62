/*
 * Collects problems reported through ClientStatus.Problem and shows them as ClientProblemViewModel
 * items on a dispatcher, keeping SelectedProblem and the counts current. The handler buffers
 * problems in _items under _locker; the first problem into an empty buffer schedules one
 * dispatcher call after 100 ms, and that call drains the whole buffer in _handlePoke. There each
 * problem first removes older matching or dismissed entries, then non-fake problems are appended,
 * and transient ones are dismissed later on a timer. The selection follows new items only when it
 * was already on the last item or empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ELTENOR.Library;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows;

namespace ELTENOR.Client {
    public interface IClientProblemService : IBaseService, INotifyPropertyChanged {
        ObservableCollectionEx<ClientProblemViewModel> Problems { get; }
        ClientProblemViewModel SelectedProblem { get; set; }
        bool IsSelectedProblemLatest { get; }
        bool IsProblem { get; }
        int ProblemCount { get; }
        bool IsCount { get; }
        int Count { get; }
        void Dismiss(IClientProblem problem);
    }
    public class ClientProblemService : BaseService, IClientProblemService {
        public ObservableCollectionEx<ClientProblemViewModel> Problems { get; }
        public ClientProblemViewModel SelectedProblem {
            get => _selectedProblem;
            set {
                this.SetPropertyWithDependants(ref _selectedProblem, value, nameof(IsSelectedProblemLatest), nameof(SelectedProblem));
            }
        }
        private ClientProblemViewModel _selectedProblem;

        /// <summary>
        /// Compares by reference with the last item; false when nothing is selected.
        /// </summary>
        public bool IsSelectedProblemLatest => SelectedProblem != null && SelectedProblem == Problems.LastItem();
        private void _update() {
            Count = Problems.Count;
            // Count covers every item; ProblemCount only those whose type IsProblem.
            ProblemCount = Problems.Count(vm => vm.Problem.Type.IsProblem());
        }
        public bool IsProblem => ProblemCount > 0;
        public int ProblemCount {
            get => _problemCount;
            private set => this.SetPropertyWithDependants(ref _problemCount, value, nameof(IsProblem), nameof(ProblemCount));
        }
        private int _problemCount;

        public bool IsCount => Count > 0;
        public int Count {
            get => _count;
            // The dependants are passed as one comma-joined string; IsSelectedProblemLatest is
            // included because adding or removing items changes which item is last.
            private set => this.SetPropertyWithDependants(ref _count, value, nameof(IsCount) + "," + nameof(IsSelectedProblemLatest), nameof(Count));
        }
        private int _count;


        private System.Windows.Threading.Dispatcher Dispatcher;
        private IClientStatus ClientStatus { get; }
        private Locker _locker = new Locker("ProblemService");
        private List<IClientProblem> _items;
        public ClientProblemService(IClientStatus clientStatus, Dispatcher dispatcher = null) {
            ClientStatus = clientStatus;
            Problems = new ObservableCollectionEx<ClientProblemViewModel>();
            // With no dispatcher given, the constructing thread's dispatcher runs every
            // _handlePoke.
            Dispatcher = dispatcher ?? System.Windows.Threading.Dispatcher.CurrentDispatcher;
            ClientStatus.Problem += ClientStatus_Problem;
        }
        protected override void Unlink() {
            ClientStatus.Problem -= ClientStatus_Problem;
            Problems.Clear();
            SelectedProblem = null;
        }
        /// <summary>
        /// As an async void handler nothing awaits it, so exceptions are traced here; a null _items
        /// means no flush is scheduled, so only the caller that creates the buffer waits and
        /// schedules, and later callers just append, letting a burst be handled in one dispatcher
        /// call.
        /// </summary>
        private async void ClientStatus_Problem(object sender, ClientProblemEventArgs e) {
            try {
                if(e.Problem == null) return;
                using(_locker.Lock()) {
                    var wasPoked = _items == null;
                    if(wasPoked) _items = new List<IClientProblem>();
                    _items.Add(e.Problem);
                    if(!wasPoked) return;
                }
                await Task.Delay(100).ConfigureAwait(false);
                if(IsUnlinked) return;
                _beginPoke();
            } catch(Exception exception) {
                ClientTrace.Source.TraceExceptionFullMessage(exception);
            }
        }

        private void _beginPoke() {
            Dispatcher.BeginInvoke(
                DispatcherPriority.Render,
                new Action(
                    delegate {
                        using(TimerStats.Monitor("ClientProblemService-HandlePoke")) {
                            _handlePoke();
                        }
                    }
                )
            );
        }
        /// <summary>
        /// Passed to RemoveWhere; when the removed item was selected, the item now at its index is
        /// selected, or the last item if the index is past the end, or null if the list is empty:
        /// with Count 4 and index 4, Problems[3] is selected.
        /// </summary>
        private void _removed(int index, ClientProblemViewModel vm) {
            if(vm != SelectedProblem) return;
            var count = Problems.Count;
            if(count < 1) {
                SelectedProblem = null;
                return;
            }
            if(index >= count) {
                SelectedProblem = Problems[count - 1];
                return;
            }
            SelectedProblem = Problems[index];
        }
        private void _handlePoke() {
            try {
                List<IClientProblem> list = null;
                using(_locker.Lock()) {
                    // Taking the buffer and setting _items to null under the lock lets the next
                    // incoming problem schedule a new flush while this list is processed outside
                    // the lock.
                    if(_items == null) return;
                    list = _items;
                    _items = null;
                }
                if(IsUnlinked) return;
                list.ForEach(problem => {
                    HashSet<ClientProblemType> dismiss = problem.DismissTypes?.ToHash();
                    // Matchable problems remove existing entries of the same type, or of any
                    // DismissTypes type, for which IsMatch holds; non-individual problems also
                    // remove every entry of a DismissTypes type, matched or not.
                    if(problem.IsMatchable()) {
                        if(dismiss != null) { Problems.RemoveWhere(vm => (vm.Problem.Type == problem.Type || dismiss.Contains(vm.Problem.Type)) && vm.Problem.IsMatch(problem), _removed); }
                        else { Problems.RemoveWhere(vm => vm.Problem.Type == problem.Type && vm.Problem.IsMatch(problem), _removed); }
                    }
                    if(!problem.IsIndividual && dismiss != null) { Problems.RemoveWhere(vm => dismiss.Contains(vm.Problem.Type), _removed); }
                    // Transient problems are dismissed after 60 seconds if their type IsProblem,
                    // else 30; fake ones are never added, so their Dismiss finds nothing.
                    if(problem.Type.IsTransient()) { TaskUtils.FireAndForget(DismissTransientAsync(problem, problem.Type.IsProblem() ? 60000 : 30000), ClientTrace.Source); }
                });
                // Captured after the removals but before adding, to decide whether the selection
                // should follow the new items.
                var isLastSelected = SelectedProblem == null || SelectedProblem == Problems.LastItem();
                var added = list.Where(problem => !problem.Type.IsFake()).Select(problem => new ClientProblemViewModel(this, problem)).ToList();
                Problems.AddRange(added);
                // Selects the last added problem that is not a retry, falling back to the last
                // added.
                if(isLastSelected && added.Count > 0) SelectedProblem = added.FindLast(vm => !vm.Problem.IsRetry) ?? added.LastItem();
                _update();
            } catch(Exception exception) {
                ClientTrace.Source.TraceExceptionFullMessage(exception);
            }
        }
        /// <summary>
        /// Removes by reference and refreshes the counts only when something was removed.
        /// </summary>
        public void Dismiss(IClientProblem problem) {
            if(Problems.RemoveWhere(vm => vm.Problem == problem, _removed) == 0) return;
            _update();
        }
        /// <summary>
        /// Started from _handlePoke on the dispatcher thread, and the await has no
        /// ConfigureAwait(false), so Dismiss resumes on the captured context rather than a pool
        /// thread.
        /// </summary>
        private async Task DismissTransientAsync(IClientProblem problem, int period) {
            await Task.Delay(period);
            Dismiss(problem);
        }
    }
}
