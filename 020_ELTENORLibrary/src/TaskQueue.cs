using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ELTENOR.Library
{
	/// <summary>Represents task queue.</summary>
	public class TaskQueue<T, R> where T : class where R : new()
	{
		/// <summary>Initializes a new instant of the TaskQueue</summary>
		public TaskQueue()
		{
		}

		/// <summary>Extends the internal completion with a task for the given queue item.</summary>
		/// <param name="item">the queue item being scheduled.</param>
		/// <param name="task">the new last task.</param>
		/// <returns>True if the item was queued.</returns>
		public bool Add(T item, out Task<R> task)
		{
			// A null item never touches the lock or queue state; the caller gets an
			// already-faulted task instead of a throw.
			if (item == null)
			{
				task = Task.FromException<R>(new ArgumentNullException(nameof(item)));
				return false;
			}

			using (_Locker.Lock())
			{
				// While an override is pending, every caller shares the override completion and
				// nothing is recorded per item.
				if (_IsOverride)
				{
					// no queueing should be added while an override is in effect.
					task = _LastTask();
					return false;
				}

				if (_Queue == null)
				{
					// The first item starts a fresh batch, so a new completion is created only if
					// the previous one was handed out by Extract or Clear.
					_Queue = new List<Tuple<T, TaskCompletionSource<R>>>() { Tuple.Create<T, TaskCompletionSource<R>>(item, null) };
					_Seen = new HashSet<T>() { item };
					_Count = 1;
					_EnsureCompletion();
					task = _LastTask();
					return true;
				}

				else if (!_Seen.Add(item))
				{
					// items already exist that will calculate the result.
					task = _Queue.SkipWhile(q => !Equals(q.Item1, item))
						.SkipWhile(q => q.Item2 == null)
						.FirstOrDefault()?.Item2?.Task
						?? _LastTask();
					return false;
				}

				// After an immediate marker, the next ordinary item needs a new completion so it
				// is not resolved by the immediate's completion.
				if (_IsImmediate && _CompletionReplaceable)
				{
					// the previous addition was an immediate item.
					// now that we have a new addition, we clear the completion so that the previous immediate addition will become more clear that it has been queued.
					_EnsureCompletion();
				}

				// Ordinary items carry a null completion; they resolve with whatever completion
				// follows them, or the shared last one.
				_Queue.Add(Tuple.Create<T, TaskCompletionSource<R>>(item, null));
				++_Count;

				task = _LastTask();

				return true;
			}
		}

		/// <summary>Extends the internal completion with an immediate completion.</summary>
		/// <returns>True if an immediate plane addition can be appended.</returns>
		public bool AddImmediate()
		{
			using (_Locker.Lock())
			{
				// An immediate needs at least one queued item to attach to; with no queue there is
				// nothing to flush early.
				if (_IsOverride || _Queue == null)
				{
					// no immediate plane additions should be added while an override is in effect.
					return false;
				}

				_EnsureCompletion();
				// A null item with a completion marks the cut point Extract uses to hand back
				// items queued before it.
				_Queue.Add(Tuple.Create<T, TaskCompletionSource<R>>(null, _Completion));
				// Marking the completion replaceable means the next Add or AddImmediate starts a
				// new completion instead of sharing this one.
				_CompletionReplaceable = true;
				_IsImmediate = true;

				return true;
			}
		}

		/// <summary>Returns true if the item is queued.</summary>
		/// <param name="item">the queue item to look for.</param>
		public bool Contains(T item)
		{
			if (item == null)
				return false;

			using (_Locker.Lock())
			{
				return _Seen != null && _Seen.Contains(item);
			}
		}

		/// <summary>Extends the internal completion with a override completion.</summary>
		/// <param name="task">the new last task.</param>
		/// <returns>True if an override started.</returns>
		public bool AddOverride(out Task<R> task)
		{
			using (_Locker.Lock())
			{
				if (_IsOverride)
				{
					task = _LastTask();
					return false;
				}

				// An override discards all queued items; their callers still hold the current
				// completion, which the override keeps if it is not replaceable.
				_IsOverride = true;
				_IsImmediate = false;

				_Queue = null;
				_Seen = null;
				_Count = 0;

				_EnsureCompletion();
				task = _LastTask();

				return true;
			}
		}

		/// <summary>Returns true if an override has been extended.</summary>
		public bool IsOverride { get { using (_Locker.Lock()) { return _IsOverride; } } }
		/// <summary>Returns true if an immediate has been extended.</summary>
		public bool IsImmediate { get { using (_Locker.Lock()) { return _IsImmediate; } } }

		/// <summary>Returns the queued items without any extracting the task completions.</summary>
		public List<T> Queued
		{
			get { using (_Locker.Lock()) { return _IsOverride ? new List<T>() : _Queue?.Where(i => i.Item1 != null).Select(i => i.Item1).ToList() ?? new List<T>(); } }
		}

		/// <summary>Clears the queue and completions.</summary>
		public void Clear(bool clearCompletion)
		{
			using (_Locker.Lock())
			{
				_IsImmediate = false;
				_IsOverride = false;

				// Only immediate markers hold completions in the queue, so this cancels callers
				// waiting on an immediate flush.
				if (clearCompletion && _Queue != null)
					foreach (var completion in _Queue.Select(q => q.Item2).Where(c => c != null))
						if (!completion.Task.IsCompleted)
							completion.TrySetCanceled();
				_Queue = null;
				_Seen = null;

				_Count = 0;

				if (clearCompletion)
				{
					if (_Completion != null)
					{
						if (!_Completion.Task.IsCompleted)
							_Completion.TrySetCanceled();
						_Completion = null;
					}

					// Even when the completion is kept, the next batch will start its own
					// completion.
					_CompletionReplaceable = true;
				}
			}
		}

		/// <summary>Returns true if a schedule is available.</summary>
		public bool IsAvailable { get { using (_Locker.Lock()) { return !_CompletionReplaceable || _IsOverride || _Queue != null; } } }

		/// <summary>Returns the number of items in the queue.</summary>
		public int Count { get { using (_Locker.Lock()) { return _Count; } } }

		/// <summary>Returns the queued task.</summary>
		public Task<R> LastTask { get { using (_Locker.Lock()) { return _LastTask(); } } }

		/// <summary>Extracts the queued items and the completion.</summary>
		public Tuple<List<T>, TaskCompletionSource<R>> Extract()
		{
			using (_Locker.Lock())
			{
				// extracts immediate addition until the next completion is found.

				var immediate = _IsImmediate && !_IsOverride && _Queue != null
					? _Queue.FindIndex(i => i.Item1 == null && i.Item2 != null) : -1;
				// An immediate marker takes priority: only items before the first marker are
				// returned, with that marker's completion.
				if (immediate >= 0)
				{
					var queued = _Queue
						.Take(immediate)
						.Select(i => i.Item1)
						.ToList();

					var completion = _Queue[immediate].Item2;

					// Leading immediate markers right after the cut are dropped because they would
					// hold no items.
					var remaining = immediate < _Queue.Count - 1
						? _Queue.Skip(immediate + 1).SkipWhile(i => i.Item1 == null).ToList()
						: null;
					_Queue = remaining != null && remaining.Count > 0 ? remaining : null;
					_Seen = _Queue?.Select(i => i.Item1).Where(i => i != null).ToHash();
					_Count = _Seen?.Count ?? 0;
					// Seen and Count are rebuilt from what remains so duplicate detection stays
					// consistent with the new queue.
					_IsImmediate = _Queue?.Any(i => i.Item2 != null) ?? false;

					if (_Queue == null)
					{
						_CompletionReplaceable = true;
					}

					return Tuple.Create(queued, completion);
				}

				// extracts queue

				var queue = _IsOverride
					? null
					: _Queue?.Where(i => i.Item1 != null).Select(i => i.Item1).ToList() ?? new List<T>();

				// An empty non-override extract returns no completion, so callers are not resolved
				// by an extract that did no work; an override extract returns a null list with the
				// completion.
				var completionNotImmediate = queue == null || queue.Count > 0 ? _Completion : null;

				_Seen = null;
				_Queue = null;
				_Count = 0;
				_IsOverride = false;

				// The next Add after an extract must create a new completion, leaving the returned
				// one to the caller to complete.
				_CompletionReplaceable = true;

				return Tuple.Create(queue, completionNotImmediate);
			}
		}

		public override string ToString()
		{
			using (_Locker.Lock())
				return _IsOverride ? "Override" : (_Count == 0 ? "Empty" : $"Queued ({_Count})") + (_IsImmediate ? ", Immediate" : "");
		}


		// PRIVATE

		private void _EnsureCompletion()
		{
			if (!_CompletionReplaceable)
				return;
			_Completion = new TaskCompletionSource<R>();
			_CompletionReplaceable = false;
		}

		/// <summary>Gets the last queued task.</summary>
		private Task<R> _LastTask() => _Completion?.Task ?? _Completed;

		/// <summary>
		/// Shared by all callers when no completion exists, so it resolves at once with a
		/// default-constructed R.
		/// </summary>
		private static Task<R> _Completed { get; } = Task.FromResult<R>(new R());

		private Locker _Locker { get; } = new Locker(nameof(TaskQueue<T, R>));
		private List<Tuple<T, TaskCompletionSource<R>>> _Queue;
		private HashSet<T> _Seen;
		private int _Count;
		private bool _IsOverride;
		private bool _IsImmediate;
		private TaskCompletionSource<R> _Completion;
		private bool _CompletionReplaceable = true;
	}
}
