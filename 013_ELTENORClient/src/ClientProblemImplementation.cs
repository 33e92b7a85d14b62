using ELTENOR.Library;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using ELTENOR.Model;

namespace ELTENOR.Client {
#region ClientProblem

	/// <summary>
	/// Isolated problem related to an action log item.
	/// <para>From Action Log problem <see cref="IsIndividual"/> is by default <c>False</c>.</para>
	/// </summary>
	public abstract class ClientActionLogProblem : ClientProblem {
		/// <summary>
		/// The associated (non-<c>null</c>) action log item causing this problem.
		/// </summary>
		public ClientActionLogItem Item { get; }

		///<inheritdoc/>
		public ClientActionLogProblem(ClientActionLogItem item) {
			// Item must be non-null because IsRetry and the entity ids read through it.
			Item = item ?? throw new ArgumentNullException(nameof(item));
		}

		///<inheritdoc/>
		public override bool IsRetry => Item.IsRetry;
	}

	/// <summary>
	/// Isolated failure problem specific to an entity related to an action log item.
	/// </summary>
	public abstract class ClientActionLogEntityProblem : ClientActionLogProblem {
		///<inheritdoc/>
		public ClientActionLogEntityProblem(ClientActionLogItem item) : base(item) { }

		///<inheritdoc/>
		public override bool IsIndividual => true;

		///<inheritdoc/>
		public override EntityId LocalId => Item.LocalId;

		///<inheritdoc/>
		public override EntityId MasterId => Item.MasterId;
	}
#endregion

#region ClientActionLogProblems
/// <summary>
/// Isolated error problem related to an action log item.
/// </summary>
	public class ClientErrorProblem : ClientActionLogProblem {
		///<inheritdoc/>
		public override ClientProblemType Type => ClientProblemType.Error;
		///<inheritdoc/>
		public override IEnumerable<ClientProblemType> DismissTypes => new List<ClientProblemType> { ClientProblemType.Error };
		///<inheritdoc/>
		public ClientErrorProblem(ClientActionLogItem item) : base(item) { }
	}

	/// <summary>
	/// Isolated warning problem related to an action log item.
	/// </summary>
	public class ClientWarningProblem : ClientActionLogProblem {
		///<inheritdoc/>
		public override ClientProblemType Type => ClientProblemType.Warning;
		///<inheritdoc/>
		public override IEnumerable<ClientProblemType> DismissTypes => new List<ClientProblemType> { ClientProblemType.Warning };
		///<inheritdoc/>
		public ClientWarningProblem(ClientActionLogItem item) : base(item) { }
	}

	/// <summary>
	/// Isolated working offline problem related to an action log item.
	/// </summary>
	public class ClientWorkOfflineProblem : ClientActionLogProblem {
		///<inheritdoc/>
		public override ClientProblemType Type => ClientProblemType.WorkOffline;
		///<inheritdoc/>
		public override IEnumerable<ClientProblemType> DismissTypes => new List<ClientProblemType> { ClientProblemType.WorkOffline, ClientProblemType.Error };
		///<inheritdoc/>
		public ClientWorkOfflineProblem(ClientActionLogItem item) : base(item) { }
	}

	/// <summary>
	/// Isolated working offline problem related to an action log item.
	/// </summary>
	public class ClientOfflineProblem : ClientActionLogProblem {
		///<inheritdoc/>
		public override ClientProblemType Type => ClientProblemType.Offline;
		///<inheritdoc/>
		public override IEnumerable<ClientProblemType> DismissTypes =>
			new List<ClientProblemType> { ClientProblemType.Offline, ClientProblemType.Undropped, ClientProblemType.Dropped };
		///<inheritdoc/>
		public ClientOfflineProblem(ClientActionLogItem item) : base(item) { }
	}

	/// <summary>
	/// Isolated dropped connection problem related to an action log item.
	/// </summary>
	public class ClientDroppedProblem : ClientActionLogProblem {
		///<inheritdoc/>
		public override ClientProblemType Type => ClientProblemType.Dropped;
		///<inheritdoc/>
		public override IEnumerable<ClientProblemType> DismissTypes =>
			new List<ClientProblemType> { ClientProblemType.Dropped, ClientProblemType.Undropped, ClientProblemType.Offline };
		///<inheritdoc/>
		public ClientDroppedProblem(ClientActionLogItem item) : base(item) { }
	}

	/// <summary>
	/// Isolated dropped connection problem related to an action log item.
	/// </summary>
	public class ClientUndroppedProblem : ClientActionLogProblem {
		///<inheritdoc/>
		public override ClientProblemType Type => ClientProblemType.Undropped;
		///<inheritdoc/>
		public override IEnumerable<ClientProblemType> DismissTypes =>
			new List<ClientProblemType> { ClientProblemType.Undropped, ClientProblemType.Dropped, ClientProblemType.Offline };
		///<inheritdoc/>
		public ClientUndroppedProblem(ClientActionLogItem item) : base(item) { }
	}

	/// <summary>
	/// Isolated connection sync problem related to an action log item.
	/// </summary>
	public class ClientSyncProblem : ClientActionLogEntityProblem {
		///<inheritdoc/>
		public override ClientProblemType Type => ClientProblemType.Sync;
		///<inheritdoc/>
		public ClientSyncProblem(ClientActionLogItem item) : base(item) { }
	}

	/// <summary>
	/// Isolated host merge problem related to an action log item.
	/// </summary>
	public class ClientMergeProblem : ClientActionLogEntityProblem {
		///<inheritdoc/>
		public override ClientProblemType Type => ClientProblemType.Merge;
		///<inheritdoc/>
		public ClientMergeProblem(ClientActionLogItem item) : base(item) { }
		///<inheritdoc/>
		public override IEnumerable<ClientProblemType> DismissTypes =>
			new List<ClientProblemType> { ClientProblemType.Sync, ClientProblemType.Individual, ClientProblemType.Merge, ClientProblemType.Notify };
	}

	/// <summary>
	/// Isolated host notification problem related to an action log item.
	/// </summary>
	public class ClientNotification : ClientActionLogEntityProblem {
		///<inheritdoc/>
		public override ClientProblemType Type => ClientProblemType.Notify;
		///<inheritdoc/>
		public ClientNotification(ClientActionLogItem item) : base(item) { }
		///<inheritdoc/>
		public override IEnumerable<ClientProblemType> DismissTypes =>
			new List<ClientProblemType> { ClientProblemType.Sync, ClientProblemType.Individual, ClientProblemType.Merge, ClientProblemType.Notify };
	}

	/// <summary>
	/// Isolated host specific username and password required problem related to an action log item.
	/// </summary>
	public class ClientIndividualProblem : ClientActionLogEntityProblem {
		///<inheritdoc/>
		public override ClientProblemType Type => ClientProblemType.Individual;
		///<inheritdoc/>
		public ClientIndividualProblem(ClientActionLogItem item) : base(item) { }
	}
#endregion

#region ClientNotLogProblems
/// <summary>
/// Isolated remove all problems problem.
/// </summary>
	public class ClientRemoveProblem : ClientProblem {
		///<inheritdoc/>
		public override ClientProblemType Type => ClientProblemType.Remove;
		///<inheritdoc/>
		public override IEnumerable<ClientProblemType> DismissTypes =>
			new List<ClientProblemType> { ClientProblemType.Error, ClientProblemType.WorkOffline, ClientProblemType.Undropped,
				ClientProblemType.Dropped, ClientProblemType.Offline, ClientProblemType.Sync,
				ClientProblemType.Individual, ClientProblemType.Merge, ClientProblemType.Notify };
		///<inheritdoc/>
		public ClientRemoveProblem() : base() { }
	}

	/// <summary>
	/// Isolated remove all problems on an entity problem.
	/// </summary>
	public class ClientRemoveIndividualProblem : ClientActionLogEntityProblem {
		///<inheritdoc/>
		public override ClientProblemType Type => ClientProblemType.RemoveIndividual;
		///<inheritdoc/>
		public ClientRemoveIndividualProblem(ClientActionLogItem item) : base(item) { }
		///<inheritdoc/>
		public override IEnumerable<ClientProblemType> DismissTypes =>
			new List<ClientProblemType> { ClientProblemType.Sync, ClientProblemType.Individual, ClientProblemType.Merge, ClientProblemType.Notify };
	}

#endregion

#region ClientProblemViewModel

	/// <summary>
	/// View model wrapping access a client service problem.
	/// </summary>
	public class ClientProblemViewModel {
		/// <summary>
		/// The associated problem service.
		/// </summary>
		public IClientProblemService Service { get; }

		/// <summary>
		/// The associated problem instance.
		/// </summary>
		public IClientProblem Problem { get; }

		/// <summary>
		/// Command and view binding to dismiss associated <see cref="Problem"/> from <see cref="Service"/>.
		/// </summary>
		public ICommand DismissCommand { get; }

		///<inheritdoc/>
		public ClientProblemViewModel(IClientProblemService service, IClientProblem problem) {
			Service = service ?? throw new ArgumentNullException(nameof(service));
			Problem = problem ?? throw new ArgumentNullException(nameof(problem));
			// The command captures this view model's problem, so dismissing removes exactly that
			// instance.
			DismissCommand = new RelayCommand(() => Service.Dismiss(Problem));
		}
	}
#endregion
}
