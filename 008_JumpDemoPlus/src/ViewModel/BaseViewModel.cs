/*
 * Gives view models a shared base whose service properties forward to AppControl on each read, so
 * derived classes hold no service references of their own. Config and AppState are in turn read
 * through ConfigService and AppStateService. It also derives a tab caption from the runtime type
 * name and builds a debug string from that caption, the tab location and the disposed flag.
 */
using JumpDemoPlus.Model;
using JumpDemoPlus.Service;
using ELTENOR.Client;
using ELTENOR.ImportExport;
using ELTENOR.Library;
using System;

namespace JumpDemoPlus.ViewModel;

public abstract class BaseViewModel : ELTENOR.WPFLibrary.BaseViewModel, IBaseViewModel, ITabContent, IDisposable
{
  public IClientSettingsService ClientSettingsService => AppControl.ClientSettingsService;

  public IClientService ClientService => AppControl.ClientService;

  public IClientActionLogService ClientActionLogService => AppControl.ClientActionLogService;

  public IClientProblemService ClientProblemService => AppControl.ClientProblemService;

  public IClientPendingService ClientPendingService => AppControl.ClientPendingService;

  public IClientConsoleService ClientConsoleService => AppControl.ClientConsoleService;

  public IClientDebugService DebugService => AppControl.DebugService;

  public IBannerService BannerService => AppControl.BannerService;

  public IMonitorService MonitorService => AppControl.MonitorService;

  public IActionService ActionService => AppControl.ActionService;

  public IConfigService ConfigService => AppControl.ConfigService;

  public ICacheService CacheService => AppControl.CacheService;

  public IAppInitService AppInitService => AppControl.AppInitService;

  public IAppStateService AppStateService => AppControl.AppStateService;

  public ICommandService CommandService => AppControl.CommandService;

  public IDataService DataService => AppControl.DataService;

  public IWindowService WindowService => AppControl.WindowService;

  public INavigateService NavigateService => AppControl.NavigateService;

  public IDialogService DialogService => AppControl.DialogService;

  public IAthleteSelectService AthleteSelectService => AppControl.AthleteSelectService;

  public IRecordingExporter ExportService => AppControl.ExportService;

  public IAttributesService AttributesService => AppControl.AttributesService;

  /// <summary>
  /// Resolved through ConfigService on every read, so it reflects whichever Config that service
  /// currently holds.
  /// </summary>
  public Config Config => this.ConfigService.Config;

  public AppState AppState => this.AppStateService.AppState;

  public TabLocation TabLocation { get; set; }

  public string TabLabel
  {
    get
    {
      // Keeps the last dot-separated segment of the runtime type name. For example,
      // JumpDemoPlus.ViewModel.LeaderboardWindowViewModel becomes LeaderboardWindowViewModel.
      string fullTypeName = this.GetType().ToString();
      string[] strArray = fullTypeName.Split(".");
      if (strArray.Length != 0)
        fullTypeName = strArray[strArray.Length - 1];
      // Strips a trailing "ViewModel" only when something precedes it: LeaderboardWindowViewModel
      // gives LeaderboardWindow, while a type named exactly ViewModel (length 9) is left
      // unchanged.
      if (fullTypeName.Length > 9 && fullTypeName.Substring(fullTypeName.Length - 9) == "ViewModel")
        fullTypeName = fullTypeName.Substring(0, fullTypeName.Length - 9);
      return fullTypeName;
    }
  }

  public override string ToString()
  {
    // Produces text such as "LeaderboardWindow, Location=..., DISPOSED". The location part is left
    // out when TabLocation is null, and the suffix appears only when IsDisposed is set.
    return $"{this.TabLabel}{((object) this.TabLocation == null ? "" : $", Location={this.TabLocation}")}{(this.IsDisposed ? ", DISPOSED" : "")}";
  }
}
