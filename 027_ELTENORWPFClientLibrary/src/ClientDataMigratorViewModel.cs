/*
 * Drives a data-migration wizard as a page state machine: assigning PageType builds that page's
 * content and slide direction. User commands and PropertyChanged notifications from the client and
 * import services both move between pages. The client service's state decides the login,
 * connecting and permission pages. The import service's running, selecting and result flags decide
 * the source, selection, working and results pages. RunCommand carries out an id only when
 * CanCommand allows it for the current page, so the two switches must be changed together. Log and
 * support are side pages, and _LastPageType lets Return go back to the page that was left.
 */
using ELTENOR.Client;
using ELTENOR.Library;
using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using ELTENOR.WPFLibrary;

namespace ELTENOR.WPFClientLibrary
{
    /// <summary>
    /// Subscribes to both services in the constructor and unsubscribes in Unlink. The first page
    /// comes from the import service's current flags, so a wizard opened mid-migration resumes on
    /// the matching page.
    /// </summary>
    public class ClientDataMigratorViewModel : WizardViewModel
  {
    public IClientSettingsService ClientSettingsService { get; }
    public IClientService ClientService { get; }
    public IClientImportService MigratorService { get; }
    public IFileDialogService DialogService { get; }
    public ISupportService SupportService { get; }
    public IClientDebugService DebugService { get; }
    /// <summary>
    /// When true, Welcome leads to Login and a lost connection returns to Login; when false, the
    /// NoLogin page is used instead while the client is not running.
    /// </summary>
    public bool HasLoginPage { get; }

    private ClientDataMigratorPageType _PageType;
    /// <summary>
    /// Holds the page shown before the most recent real change of PageType; the "last" command
    /// returns to it from a side page.
    /// </summary>
    private ClientDataMigratorPageType _LastPageType;
    private bool _IsExtra;
    /// <summary>
    /// Set once the auto-export CSV folders have been added to the import location; while true,
    /// forward moves go straight to SourceLogin instead of through FindCsvPaths.
    /// </summary>
    private bool _IsCsvPathsAdded;

    /// <summary>
    /// Picks the slide animation for a page change. It returns None for no change or when either
    /// end is None, Down into a side page and Up out of one. Otherwise it returns Left or Right by
    /// enum order. For example, side page to side page gives Down, because the target is tested
    /// before the source.
    /// </summary>
    private TabDirection GetDirection(ClientDataMigratorPageType from, ClientDataMigratorPageType to)
    {
      if ((from == to) || (from == ClientDataMigratorPageType.None) || (to == ClientDataMigratorPageType.None)) return TabDirection.None;
      if (to.IsSidePage()) return TabDirection.Down;
      if (from.IsSidePage()) return TabDirection.Up;
      // Equal pages were already excluded, so <= here only matches targets declared earlier in the
      // enum.
      if (to <= from) return TabDirection.Left;
      return TabDirection.Right;
    }

    public ClientDataMigratorPageType PageType
    {
      get => _PageType;
      // Every page change goes through this setter: it records the previous page, computes the
      // direction and builds a new WizardPageViewModel, so content view models are created afresh
      // on each visit.
      private set
      {
        ClientDataMigratorPageType from = _PageType;
        // Returns before touching _LastPageType when SetProperty reports no change, so reassigning
        // the current page neither rebuilds it nor overwrites the remembered page.
        if (!SetProperty(ref _PageType, value, nameof(PageType))) return;
        _LastPageType = from;
        TabDirection direction = GetDirection(from, _PageType);
        switch (PageType)
        {
          case ClientDataMigratorPageType.Welcome:
            SetPage(new WizardPageViewModel("Welcome",
              null,
              "Welcome to the LorreTra Data Migrator. Please click 'Next' to begin the process of copying previously acquired data."), direction);
            break;

          case ClientDataMigratorPageType.NoLogin:
            SetPage(new WizardPageViewModel("Not Logged In",
              null,
              "You must be logged in to the import destination to continue."), direction);
            break;

          case ClientDataMigratorPageType.Login:
            SetPage(new WizardPageViewModel("Destination Credentials",
              new ClientDataMigratorLoginContentViewModel(this),
              "Please log in to the destination, where you would like your data to be copied into.",
              "GeneralIconBrushLogin"), direction);
            break;

          case ClientDataMigratorPageType.Connecting:
            SetPage(new WizardPageViewModel("Connecting",
              new ClientDataMigratorConnectingContentViewModel(this),
              "Please wait, while the destination is connected."), direction);
            break;

          case ClientDataMigratorPageType.Permissions:
            SetPage(new WizardPageViewModel("Insufficient Permissions",
              null,
              "You do not have sufficient permissions to perform a data migration. Please log in with a user account that has sufficient permissions or ask for your user account to be granted the required permissions."), direction);
            break;

          case ClientDataMigratorPageType.FindCsvPaths:
            SetPage(new WizardPageViewModel("Finding CSV Paths",
              null,
              "Please wait, while the previously acquired CSV data file paths are found."), direction);
            // Starts the CSV search without awaiting it; the search itself moves on to
            // SourceLogin. If paths are already present it never awaits, so that assignment runs
            // re-entrantly inside this setter and _LastPageType becomes FindCsvPaths.
            TaskUtils.FireAndForget(FindCsvPathsAsync());
            break;

          case ClientDataMigratorPageType.SourceLogin:
            SetPage(new WizardPageViewModel("Source Selection",
              new ClientDataMigratorSourceLoginContentViewModel(this),
              "Please select the data source, where you would like your data to be copied from."), direction);
            break;

          case ClientDataMigratorPageType.SourceOptions:
            SetPage(new WizardPageViewModel("Options",
              new ClientDataMigratorSourceOptionsContentViewModel(this),
              "Please specify the extra options, before starting the migration process."), direction);
            break;

          case ClientDataMigratorPageType.SourceConnecting:
            SetPage(new WizardPageViewModel("Source Connecting",
              new ClientDataMigratorSourceConnectingContentViewModel(this),
              "Please wait, while the source is connected."), direction);
            break;

          case ClientDataMigratorPageType.SourceTeamSelect:
            SetPage(new WizardPageViewModel("Select Source Team",
              new ClientDataMigratorSourceTeamSelectContentViewModel(this),
              "Please select the required source team."), direction);
            break;

          case ClientDataMigratorPageType.Select:
            SetPage(new WizardPageViewModel("Select",
              new ClientDataMigratorSelectContentViewModel(this),
              "Please select the records to copy."), direction);
            break;

          case ClientDataMigratorPageType.NoSelect:
            // The message is chosen from MigratorService.IsSelection at the moment the page is
            // entered.
            SetPage(new WizardPageViewModel("Nothing Migrated",
              null,
              MigratorService.IsSelection ? "Nothing selected for migration." : "Source data already exists in the destination."), direction);
            break;

          case ClientDataMigratorPageType.Working:
            SetPage(new WizardPageViewModel("Copying",
              new ClientDataMigratorWorkingContentViewModel(this),
              "Please wait, while the data migration progresses."), direction);
            break;

          case ClientDataMigratorPageType.Results:
            SetPage(new WizardPageViewModel("Migration Results",
              new ClientDataMigratorResultsContentViewModel(this),
              "Please check that the required data has been copied successfully."), direction);
            break;

          case ClientDataMigratorPageType.ClientLog:
            SetPage(new WizardPageViewModel("Client Log",
              new ClientDataMigratorClientLogContentViewModel(this),
              null,
              "GeneralIconBrushLog",
              true), direction);
            break;

          case ClientDataMigratorPageType.Support:
            SetPage(new WizardPageViewModel("Support",
              new ClientDataMigratorSupportContentViewModel(this),
              "You may generate a support file from here."), direction);
            break;

          default:
            // None and any unlisted value clear the page with no animation; Unlink relies on this
            // to drop the current content.
            SetPage(null, TabDirection.None);
            break;
        }
      }
    }

    public bool IsExtra { get => _IsExtra;
      set
      {
        // Outside advanced mode any assigned value is coerced to false, so IsExtra can only be
        // true while IsAdvancedMode is on.
        if (!MigratorService.IsAdvancedMode) value = false;
        SetProperty(ref _IsExtra, value, nameof(IsExtra));
      }
    }

    public bool IsCsvPathsAdded { get => _IsCsvPathsAdded; set => SetProperty(ref _IsCsvPathsAdded, value, nameof(IsCsvPathsAdded)); }

    /// <summary>
    /// The settings, client and import services are required and throw ArgumentNullException when
    /// null; the dialog, support and debug services may be null. hasLogPage only decides whether
    /// the Log header button exists.
    /// </summary>
    public ClientDataMigratorViewModel(IClientSettingsService clientSettingsService, IClientService clientService, IClientImportService migratorService, IFileDialogService dialogService, ISupportService supportService, IClientDebugService debugService, bool hasLoginPage, bool hasLogPage) : base("PrirarelLogoBrush96")
    {
      ClientSettingsService = clientSettingsService ?? throw new ArgumentNullException(nameof(clientSettingsService));
      ClientService = clientService ?? throw new ArgumentNullException(nameof(clientService));
      MigratorService = migratorService ?? throw new ArgumentNullException(nameof(migratorService));
      DialogService = dialogService;
      SupportService = supportService;
      DebugService = debugService;
      HasLoginPage = hasLoginPage;

    if (hasLogPage) HeaderButtons.Add(new ClientDataMigratorButtonViewModel(this,
      "log",
      "Log",
      "Client log"
    ));

    if (SupportService != null) HeaderButtons.Add(new ClientDataMigratorButtonViewModel(this,
      "support",
      "Support",
      "Support and version info"
    ));

    // Return is added only when a side page (log or support) can be reached, since its sole use is
    // leaving one.
    if ((hasLogPage) || (SupportService != null)) HeaderButtons.Add(new ClientDataMigratorButtonViewModel(this,
      "last",
      "Return",
      "Return to wizard"
    ));

    // Results and Options are always added; CanCommand decides when they are enabled.
    HeaderButtons.Add(new ClientDataMigratorButtonViewModel(this,
      "results",
      "Results",
      "Return to results"
    ));

    HeaderButtons.Add(new ClientDataMigratorButtonViewModel(this,
      "options",
      "Options",
      "Extra options"
    ));

      FooterButtons.Add(new ClientDataMigratorButtonViewModel(this,
        "cancel",
        "Cancel",
        "Cancel the started import",
        "AppRemoveButtonStyle"
      ));

      FooterButtons.Add(new ClientDataMigratorButtonViewModel(this,
        "prev",
        "Back",
        "Go back"
      ));

      FooterButtons.Add(new ClientDataMigratorButtonViewModel(this,
        "next",
        "Next",
        "Move on",
        "AppPrimaryButtonStyle"
      ));

      // Defaults are reset only while the import service is idle, so reopening the wizard during
      // selection, a run, a cancel or with results pending keeps the options already in use.
      if ((!MigratorService.IsRunning) &&
          (!MigratorService.IsResult) &&
          (!MigratorService.IsCancelling) &&
          (!MigratorService.IsSelecting))
      {
        MigratorService.Options.IsManualChoice = true;
        MigratorService.Options.IsSelectAll = true;
        // Each fresh migration starts with the source location type set to a fixed database type.
        MigratorService.Location.Type = LorreTra.ClientModel.ClientLocationType.MelvoZoDatabase;
      }

      // Goes through the IsExtra setter, so it follows the advanced-mode flag.
      IsExtra = MigratorService.IsAdvancedMode;

      // Subscribed before the first page is chosen; both handlers are removed again in Unlink.
      ClientService.PropertyChanged += ClientService_PropertyChanged;
      MigratorService.PropertyChanged += MigratorService_PropertyChanged;

        // Order matters: team selection is checked before record selection, then running, then
        // results, and only an idle service starts on Welcome. For example, a service that is both
        // running and selecting opens on Select, not Working.
        if (MigratorService.IsSelectingTeam) PageType = ClientDataMigratorPageType.SourceTeamSelect;
        else if (MigratorService.IsSelecting) PageType = ClientDataMigratorPageType.Select;
        else if (MigratorService.IsRunning) PageType = ClientDataMigratorPageType.Working;
        else if (MigratorService.IsResult) PageType = ClientDataMigratorPageType.Results;
        else PageType = ClientDataMigratorPageType.Welcome;
    }

    protected override void Unlink()
    {
      MigratorService.PropertyChanged -= MigratorService_PropertyChanged;
      ClientService.PropertyChanged -= ClientService_PropertyChanged;
      // Handlers are detached first so no notification can move the page afterwards; setting None
      // then clears the page through the setter's default branch.
      PageType = ClientDataMigratorPageType.None;

      base.Unlink();
    }

    /// <summary>
    /// Reads the auto-export folder setting on a worker thread, splits it at semicolons and adds
    /// the paths to the import location; "a;b" yields "a" and "b". A null setting passes null to
    /// AddCsvPaths. The read is skipped when paths were added before and the location still reports
    /// CSV paths.
    /// </summary>
    private async Task FindCsvPathsAsync()
    {
      if (!IsCsvPathsAdded || !MigratorService.Location.IsCsvPaths)
      {
        var csvpaths = default(string);

        await Task.Run(() => csvpaths = ConfigFileUtils.ReadAutoExportFolderSettings());

        MigratorService.Location.AddCsvPaths(csvpaths?.Split(";"));

        IsCsvPathsAdded = true;
      }

      // Reached after the read or directly when it is skipped; this is how FindCsvPaths moves on,
      // since Next is not enabled there.
      this.PageType = ClientDataMigratorPageType.SourceLogin;
    }

    /// <summary>
    /// Moves through the destination-login pages as the client's ServiceState changes, and leaves
    /// Permissions once import permission is granted.
    /// </summary>
    private void ClientService_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(IClientStatus.ServiceState))
      {
        // Online is tested first, so on Login or NoLogin it leads to Connecting; the next branch
        // advances from Connecting or the login pages once the state counts as running.
        if ((ClientService.ServiceState == ClientStateEnum.Online) &&
          ((this.PageType == ClientDataMigratorPageType.Login) ||
          (this.PageType == ClientDataMigratorPageType.NoLogin)))
        {
          this.PageType = ClientDataMigratorPageType.Connecting;
        }
        else if ((this.ClientService.ServiceState.IsRunning()) &&
          ((this.PageType == ClientDataMigratorPageType.Connecting) ||
          (this.PageType == ClientDataMigratorPageType.Login) ||
          (this.PageType == ClientDataMigratorPageType.NoLogin)))
        {
          // Running with import permission goes to SourceLogin if CSV paths were already added,
          // else to FindCsvPaths; without permission it stops on Permissions.
          this.PageType = ClientService.IsImportPermission ?
                (IsCsvPathsAdded ? ClientDataMigratorPageType.SourceLogin : ClientDataMigratorPageType.FindCsvPaths) :
                ClientDataMigratorPageType.Permissions;
        }
        else if ((!this.ClientService.ServiceState.IsRunning()) &&
            (!this.ClientService.ServiceState.IsStarting()) &&
          (this.PageType != ClientDataMigratorPageType.Welcome))
        {
          // A state that is neither running nor starting sends any page other than Welcome back to
          // the login step, including source, working and side pages.
          this.PageType = (this.HasLoginPage) ? ClientDataMigratorPageType.Login : ClientDataMigratorPageType.NoLogin;
        }
      }
      else if ((e.PropertyName == nameof(IClientPermission.IsImportPermission)) && (this.PageType == ClientDataMigratorPageType.Permissions) && (ClientService.IsImportPermission))
      {
        // Permission granted while the Permissions page is shown resumes the flow without a new
        // login.
        this.PageType = IsCsvPathsAdded ? ClientDataMigratorPageType.SourceLogin : ClientDataMigratorPageType.FindCsvPaths;
      }

      // Runs for every notification, whichever property changed, so command availability is
      // refreshed even when the page stays.
      _UpdateCommands();
    }

    /// <summary>
    /// Follows the import run. A start goes to SourceConnecting, and a stop while cancelling
    /// returns to SourceLogin. A stop with results while on Working goes to Results. Team and
    /// record selection requests open their pages, and the end of selection picks Working or
    /// NoSelect.
    /// </summary>
    private void MigratorService_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(MigratorService.IsRunning))
      {
        if (MigratorService.IsRunning)
        {
          this.PageType = ClientDataMigratorPageType.SourceConnecting;
        }
        else if (MigratorService.IsCancelling)
        {
          this.PageType = ClientDataMigratorPageType.SourceLogin;
        }
        else if ((MigratorService.IsResult) && (this.PageType == ClientDataMigratorPageType.Working))
        {
          // Only from Working, so a run that finishes while another page is shown does not jump to
          // Results.
          this.PageType = ClientDataMigratorPageType.Results;
        }
      }
      else if (e.PropertyName == nameof(MigratorService.IsSelectingTeam))
      {
        if (MigratorService.IsSelectingTeam)
        {
          this.PageType = ClientDataMigratorPageType.SourceTeamSelect;
        }
      }
      else if (e.PropertyName == nameof(MigratorService.IsSelecting))
      {
        if (MigratorService.IsSelecting)
        {
          this.PageType = ClientDataMigratorPageType.Select;
        }
        else if ((this.PageType == ClientDataMigratorPageType.Select) && (!MigratorService.IsCancelling) && (MigratorService.IsRunning))
        {
          // Selection ended during a live, uncancelled run: IsSelected decides between copying
          // (Working) and the NoSelect page.
          this.PageType = MigratorService.IsSelected ? ClientDataMigratorPageType.Working : ClientDataMigratorPageType.NoSelect;
        }
      }
      else if (e.PropertyName == nameof(MigratorService.IsAdvancedMode))
      {
        IsExtra = MigratorService.IsAdvancedMode;
      }

      _UpdateCommands();
    }

    /// <summary>
    /// Returns whether a command id is enabled for the current page; any id or page not listed
    /// returns false. Pages where Next stays disabled, such as Login, Permissions, FindCsvPaths and
    /// SourceLogin, move on only through service notifications or their own content.
    /// </summary>
    public override bool CanCommand(string id)
    {
      switch (id)
      {
        case "next":

          switch (this.PageType)
          {
            case ClientDataMigratorPageType.Welcome:
            case ClientDataMigratorPageType.SourceOptions:
              return true;

            case ClientDataMigratorPageType.NoLogin:
            case ClientDataMigratorPageType.Connecting:
              // NoLogin and Connecting allow Next only once the client service reports a running
              // state.
              return ClientService.ServiceState.IsRunning();

            case ClientDataMigratorPageType.SourceTeamSelect:
              return MigratorService.IsSelectingTeam;

            case ClientDataMigratorPageType.Select:
              return MigratorService.IsSelecting;

            case ClientDataMigratorPageType.Working:
              // On Working, Next becomes available once the run has stopped and results exist.
              return (!MigratorService.IsRunning) && (MigratorService.IsResult);

            default:
              break;
          }

          break;

        case "prev":

          switch (this.PageType)
          {
            case ClientDataMigratorPageType.NoLogin:
            case ClientDataMigratorPageType.Login:
            case ClientDataMigratorPageType.Connecting:
            case ClientDataMigratorPageType.Permissions:
              return true;


            case ClientDataMigratorPageType.SourceLogin:
            case ClientDataMigratorPageType.SourceConnecting:
            case ClientDataMigratorPageType.SourceTeamSelect:
            case ClientDataMigratorPageType.Select:
            case ClientDataMigratorPageType.NoSelect:
            case ClientDataMigratorPageType.Working:
            case ClientDataMigratorPageType.Results:
              // Back from any source-side page is blocked while the import service reports it is
              // running.
              return !MigratorService.IsRunning;

            default:
              break;

          }

          break;

        case "log":

          switch (this.PageType)
          {
            case ClientDataMigratorPageType.None:
            case ClientDataMigratorPageType.Welcome:
            case ClientDataMigratorPageType.ClientLog:
            case ClientDataMigratorPageType.Support:
              // The log opens from any flow page after Welcome, but not from the side pages
              // themselves or when no page is set.
              return false;

            default:
              return true;
          }

        case "support":

          return this.PageType == ClientDataMigratorPageType.Welcome;

        case "last":

          // Return is offered only on a side page, and only when a previous page was recorded.
          return ((this.PageType.IsSidePage()) && (_LastPageType != ClientDataMigratorPageType.None));

        case "options":

          return (MigratorService.IsAdvancedMode) && (this.PageType == ClientDataMigratorPageType.SourceLogin);

        case "cancel":

          return MigratorService.IsRunning && (!MigratorService.IsCancelling);

        case "results":

          // The Results jump needs results from a stopped run, and the user must be elsewhere in
          // the main flow.
          return MigratorService.IsResult && !MigratorService.IsRunning &&
            this.PageType != ClientDataMigratorPageType.Results &&
            !this.PageType.IsSidePage();

        default:
          break;
      }

      return false;
    }

    public override void RunCommand(string id)
    {
      // CanCommand is re-checked first, so an id is carried out only when its button would be
      // enabled for the current page.
      if (!CanCommand(id)) return;

      switch (id)
      {
        case "next":

          switch (this.PageType)
          {
            case ClientDataMigratorPageType.Welcome:
              // With a login page Next goes to Login. Otherwise a running client goes to
              // SourceLogin if CSV paths were already added, or else to FindCsvPaths. A stopped
              // client goes to NoLogin.
              this.PageType = HasLoginPage ? ClientDataMigratorPageType.Login :
                 ClientService.ServiceState.IsRunning() ? IsCsvPathsAdded ? ClientDataMigratorPageType.SourceLogin : ClientDataMigratorPageType.FindCsvPaths : ClientDataMigratorPageType.NoLogin;
              break;

            case ClientDataMigratorPageType.NoLogin:
            case ClientDataMigratorPageType.Connecting:
              this.PageType = IsCsvPathsAdded ? ClientDataMigratorPageType.SourceLogin : ClientDataMigratorPageType.FindCsvPaths;
              break;

            case ClientDataMigratorPageType.Login:
            case ClientDataMigratorPageType.Permissions:
            case ClientDataMigratorPageType.FindCsvPaths:
              break;

            case ClientDataMigratorPageType.SourceLogin:
            case ClientDataMigratorPageType.SourceConnecting:
              break;

            case ClientDataMigratorPageType.SourceOptions:
              this.PageType = ClientDataMigratorPageType.SourceLogin;
              break;

            case ClientDataMigratorPageType.SourceTeamSelect:
              // Confirms the team choice through the service; no page is set here, so any move
              // comes from the service's notifications.
              MigratorService.PerformSelectTeam(true);
              break;

            case ClientDataMigratorPageType.Select:
              MigratorService.PerformSelect(true);
              break;

            case ClientDataMigratorPageType.NoSelect:
              break;

            case ClientDataMigratorPageType.Working:
              this.PageType = ClientDataMigratorPageType.Results;
              break;

            default:
              break;

          }
          break;

        case "prev":

          switch (this.PageType)
          {
            case ClientDataMigratorPageType.NoLogin:
            case ClientDataMigratorPageType.Login:
              this.PageType = ClientDataMigratorPageType.Welcome;
              break;

            case ClientDataMigratorPageType.Connecting:
            case ClientDataMigratorPageType.Permissions:
            case ClientDataMigratorPageType.SourceLogin:
              // Back from Connecting, Permissions or SourceLogin goes to Login when there is a
              // login page, else to Welcome if the client is running or NoLogin if not.
              this.PageType = HasLoginPage ? ClientDataMigratorPageType.Login : ClientService.ServiceState.IsRunning() ? ClientDataMigratorPageType.Welcome : ClientDataMigratorPageType.NoLogin;
              break;

            case ClientDataMigratorPageType.FindCsvPaths:
              break;

            case ClientDataMigratorPageType.SourceConnecting:
            case ClientDataMigratorPageType.SourceTeamSelect:
            case ClientDataMigratorPageType.Select:
            case ClientDataMigratorPageType.NoSelect:
            case ClientDataMigratorPageType.Working:
            case ClientDataMigratorPageType.Results:
              // Every later page steps back to SourceLogin, where the source part of the flow
              // begins.
              this.PageType = ClientDataMigratorPageType.SourceLogin;
              break;

            case ClientDataMigratorPageType.SourceOptions:
              break;

            default:
              break;

          }
          break;

        case "log":

          this.PageType = ClientDataMigratorPageType.ClientLog;

          break;

        case "support":

          this.PageType = ClientDataMigratorPageType.Support;

          break;

        case "last":

          // Returns to the page recorded before the side page; the setter then records the side
          // page as the new last page.
          this.PageType = _LastPageType;

          break;

        case "options":

          if (this.PageType == ClientDataMigratorPageType.SourceLogin)
            this.PageType = ClientDataMigratorPageType.SourceOptions;

          break;

        case "cancel":

          // Only requests cancellation; the page moves when the service stops running while
          // IsCancelling is set.
          MigratorService.CancelUpload();

          break;

        case "results":

          this.PageType = ClientDataMigratorPageType.Results;

          break;

        default:
          break;

      }
    }
  }
}
