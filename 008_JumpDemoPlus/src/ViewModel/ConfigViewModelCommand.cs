/*
 * Implements one WPF command whose behaviour depends on the ConfigCommandEnum value fixed at
 * construction, acting on a ConfigViewModel that many such commands can share. CanExecute first
 * defers to the base check, then decides availability from the current View, from whether
 * configuration sections differ from their defaults, and, for drag-and-drop variants, from the
 * dragged data. The drop checks also write the allowed drag effect and AllowParent onto the
 * DropCommandParameter they receive. Execute mostly delegates to view-model methods, sometimes
 * switching View afterwards, and the drop variants read the dragged data again instead of reusing
 * what CanExecute found. Requery notifications come from the view model's UpdateCommandSuggested
 * event rather than from the command itself.
 */
using JumpDemoPlus.Model;
using JumpDemoPlus.Service;
using ELTENOR.Evaluation;
using ELTENOR.WPFLibrary;
using System;
using System.Collections.Generic;
using JumpDemoPlus.Properties;
using static ELTENOR.Library.ProgressState;

namespace JumpDemoPlus.ViewModel
{
    /// <summary>
    /// One instance exists per command type; all state it reads or changes lives on the shared view
    /// model.
    /// </summary>
    internal class ConfigViewModelCommand : BaseCommand
    {
        /// <summary>
        /// Every check and action goes through this view model, including its ConfigService,
        /// Config, SelectedJumpType and navigation services.
        /// </summary>
        private readonly ConfigViewModel _vm;
        /// <summary>
        /// Selects the branch taken in both CanExecute and Execute; it cannot change after
        /// construction.
        /// </summary>
        private readonly ConfigCommandEnum _type;

        public ConfigViewModelCommand(ConfigViewModel vm, ConfigCommandEnum type)
        {
            _vm = vm;
            _type = type;
        }
        #region Command

        /// <summary>
        /// Handlers are attached straight to the view model's event, so raising
        /// UpdateCommandSuggested makes every command built on that view model requery at once. A
        /// handler is only removed if the same delegate instance is passed to remove.
        /// </summary>
        public override event EventHandler CanExecuteChanged
        {
            add { _vm.UpdateCommandSuggested += value; }
            remove { _vm.UpdateCommandSuggested -= value; }
        }

        public override bool CanExecute(object parameter)
        {
            // When the base check refuses, none of the type-specific rules below are consulted.
            if (!base.CanExecute(parameter))
                return false;

            switch (_type)
            {
                // Factory reset needs three things: the Defaults page is showing, a factory
                // configuration exists, and the current configuration is not already the factory
                // one.
                case ConfigCommandEnum.FactoryReset:
                    return _vm.View == ConfigViewTypeEnum.Defaults && _vm.ConfigService.IsFactoryConfigAvailable && !_vm.ConfigService.IsFactoryConfig;
                // Each Def* and Update* command for the same section uses the same condition: it
                // is enabled only while that section differs from its default. The full variants
                // also require the Defaults page, while the section variants work from any page.
                case ConfigCommandEnum.DefFull:
                    return _vm.View == ConfigViewTypeEnum.Defaults && !_vm.ConfigService.IsDefaultConfig;
                case ConfigCommandEnum.DefPlatform:
                    return !_vm.ConfigService.IsDefaultConfigPlatform;
                case ConfigCommandEnum.DefLayout:
                    return !_vm.ConfigService.IsDefaultConfigLayout;
                case ConfigCommandEnum.DefLists:
                    return !_vm.ConfigService.IsDefaultConfigList;
                case ConfigCommandEnum.DefCharts:
                    return !_vm.ConfigService.IsDefaultConfigChart;
                case ConfigCommandEnum.DefWeight:
                    return !_vm.ConfigService.IsDefaultConfigWeight;
                case ConfigCommandEnum.DefMisc:
                    return !_vm.ConfigService.IsDefaultConfigMisc;

                // The Update* conditions mirror the Def* ones above, so both buttons for a section
                // become enabled and disabled together.
                case ConfigCommandEnum.UpdateFull:
                    return _vm.View == ConfigViewTypeEnum.Defaults && !_vm.ConfigService.IsDefaultConfig;
                case ConfigCommandEnum.UpdatePlatform:
                    return !_vm.ConfigService.IsDefaultConfigPlatform;
                case ConfigCommandEnum.UpdateLayout:
                    return !_vm.ConfigService.IsDefaultConfigLayout;
                case ConfigCommandEnum.UpdateLists:
                    return !_vm.ConfigService.IsDefaultConfigList;
                case ConfigCommandEnum.UpdateCharts:
                    return !_vm.ConfigService.IsDefaultConfigChart;
                case ConfigCommandEnum.UpdateWeight:
                    return !_vm.ConfigService.IsDefaultConfigWeight;
                case ConfigCommandEnum.UpdateMisc:
                    return !_vm.ConfigService.IsDefaultConfigMisc;

                // Export and Import are offered only on the Defaults page; choosing the
                // auto-export path is offered only on the Platform page.
                case ConfigCommandEnum.Export:
                    return _vm.View == ConfigViewTypeEnum.Defaults;
                case ConfigCommandEnum.Import:
                    return _vm.View == ConfigViewTypeEnum.Defaults;
                case ConfigCommandEnum.AutoExportPath:
                    return _vm.View == ConfigViewTypeEnum.Platform;

                // Each Reset* command is enabled while its value differs from the default. Execute
                // copies the default value across, so after the next requery the same check
                // returns false and the button disables itself.
                case ConfigCommandEnum.ResetZoom:
                    return _vm.Config.Zoom != _vm.ConfigService.DefaultConfig.Zoom;
                case ConfigCommandEnum.ResetInitialTimeRange:
                    return _vm.Config.InitialTimeRange != _vm.ConfigService.DefaultConfig.InitialTimeRange;
                case ConfigCommandEnum.ResetScrollTimeRange:
                    return _vm.Config.ScrollTimeRange != _vm.ConfigService.DefaultConfig.ScrollTimeRange;
                case ConfigCommandEnum.ResetTrialSelectPausePeriod:
                    return _vm.Config.TrialSelectPausePeriod != _vm.ConfigService.DefaultConfig.TrialSelectPausePeriod;

                // Resetting one jump type's list depends on SelectedJumpTypeId, so changing the
                // selected jump type can change this result without any other edit.
                case ConfigCommandEnum.DefList:
                    return _vm.View == ConfigViewTypeEnum.ModList && !_vm.ConfigService.IsDefaultJumpTypeConfigList(_vm.Config.SelectedJumpTypeId);
                case ConfigCommandEnum.AddList:
                    // The pattern match returns false for a null or non-source parameter. A source
                    // that is already listed is refused here.
                    return parameter is DashboardSource source && !source.IsListed;
                case ConfigCommandEnum.ToggleList:
                    return parameter is DashboardSource;
                case ConfigCommandEnum.DelList:
                    // Removal takes the DashboardItem wrapper rather than the source, and requires
                    // that the item's source is still marked as listed.
                    return parameter is DashboardItem sourceItem && sourceItem.Src.IsListed;
                case ConfigCommandEnum.DropList:
                    // A drop onto an existing list entry either reorders the list or inserts a
                    // source. Effects is set to Move before the Context check, so it stays Move
                    // even when the drop target turns out not to be an item.
                    if (!(parameter is DropCommandParameter dropCommandParam))
                        return false;
                    var jumpType = _vm.SelectedJumpType;
                    if (jumpType == null)
                        return false;
                    dropCommandParam.Effects = System.Windows.DragDropEffects.Move;
                    if (!(dropCommandParam.Context is DashboardItem item))
                        return false;
                    // A dragged DashboardItem means a reorder inside the list. It is accepted
                    // unless the item is dropped on itself, and Effects stays Move.
                    var dropItem = DragDropBehaviour.GetDataObject<DashboardItem>(dropCommandParam.Args.Data);
                    if (dropItem != null)
                        return !Equals(item, dropItem);
                    // Otherwise the effect becomes Copy and a dragged DashboardSource is accepted
                    // only if the selected jump type's Listed collection does not already contain
                    // it. Dragging an already-listed source returns false.
                    dropCommandParam.Effects = System.Windows.DragDropEffects.Copy;
                    var dropSource = DragDropBehaviour.GetDataObject<DashboardSource>(dropCommandParam.Args.Data);
                    if (dropSource != null && !jumpType.Listed.ContainsSource(dropSource))
                        return true;
                    return false;
                // Dropping onto the list area as a whole always uses the Copy effect and accepts
                // only a source that is not yet listed for the selected jump type.
                case ConfigCommandEnum.DropAddList:
                    if (!(parameter is DropCommandParameter dropAddListCommandParam))
                        return false;
                    var dropAddListJumpType = _vm.SelectedJumpType;
                    if (dropAddListJumpType == null)
                        return false;
                    dropAddListCommandParam.Effects = System.Windows.DragDropEffects.Copy;
                    var dropAddListSource = DragDropBehaviour.GetDataObject<DashboardSource>(dropAddListCommandParam.Args.Data);
                    return dropAddListSource != null && !dropAddListJumpType.Listed.ContainsSource(dropAddListSource);
                // Dropping onto the removal target disables AllowParent and uses Move. It succeeds
                // if the dragged item is in Listed, or if the dragged source is in Listed;
                // anything else is refused.
                case ConfigCommandEnum.DropDelList:
                    if (!(parameter is DropCommandParameter dropDelListCommandParam))
                        return false;
                    var dropDelJumpType = _vm.SelectedJumpType;
                    if (dropDelJumpType == null)
                        return false;
                    dropDelListCommandParam.Effects = System.Windows.DragDropEffects.Move;
                    dropDelListCommandParam.AllowParent = false;
                    var dropDelItem = DragDropBehaviour.GetDataObject<DashboardItem>(dropDelListCommandParam.Args.Data);
                    if (dropDelItem != null && dropDelJumpType.Listed.Contains(dropDelItem))
                        return true;
                    var dropDelSource = DragDropBehaviour.GetDataObject<DashboardSource>(dropDelListCommandParam.Args.Data);
                    if (dropDelSource != null && dropDelJumpType.Listed.ContainsSource(dropDelSource))
                        return true;
                    return false;
                // The single source can come from a dragged item, chart or source, checked in that
                // order. A candidate that equals the current SingleSource does not stop the
                // search; the next kind of data is still tried. Static Equals copes with a null
                // SingleSource, so with none set, any dragged candidate is accepted.
                case ConfigCommandEnum.DropSingleSource:
                    if (!(parameter is DropCommandParameter dropSingleSourceCommandParam))
                        return false;
                    var dropSingleSourceJumpType = _vm.SelectedJumpType;
                    if (dropSingleSourceJumpType == null)
                        return false;
                    dropSingleSourceCommandParam.Effects = System.Windows.DragDropEffects.Copy;
                    dropSingleSourceCommandParam.AllowParent = false;
                    var dropSingleSourceItem = DragDropBehaviour.GetDataObject<DashboardItem>(dropSingleSourceCommandParam.Args.Data);
                    if (dropSingleSourceItem != null && !Equals(dropSingleSourceJumpType.SingleSource, dropSingleSourceItem.Src))
                        return true;
                    var dropSingleSourceChart = DragDropBehaviour.GetDataObject<DashboardChart>(dropSingleSourceCommandParam.Args.Data);
                    if (dropSingleSourceChart != null && !Equals(dropSingleSourceJumpType.SingleSource, dropSingleSourceChart.Src))
                        return true;
                    var dropSingleSourceSource = DragDropBehaviour.GetDataObject<DashboardSource>(dropSingleSourceCommandParam.Args.Data);
                    if (dropSingleSourceSource != null && !Equals(dropSingleSourceJumpType.SingleSource, dropSingleSourceSource))
                        return true;
                    return false;
                // Same rules as the single-source drop, applied to LeaderboardSource. Dropping the
                // source that is already the leaderboard source is refused unless another kind of
                // data in the same drag differs.
                case ConfigCommandEnum.DropLeaderboardSource:
                    if (!(parameter is DropCommandParameter dropLeaderboardSourceCommandParam))
                        return false;
                    var dropLeaderboardSourceJumpType = _vm.SelectedJumpType;
                    if (dropLeaderboardSourceJumpType == null)
                        return false;
                    dropLeaderboardSourceCommandParam.Effects = System.Windows.DragDropEffects.Copy;
                    dropLeaderboardSourceCommandParam.AllowParent = false;
                    var dropLeaderboardSourceItem = DragDropBehaviour.GetDataObject<DashboardItem>(dropLeaderboardSourceCommandParam.Args.Data);
                    if (dropLeaderboardSourceItem != null && !Equals(dropLeaderboardSourceJumpType.LeaderboardSource, dropLeaderboardSourceItem.Src))
                        return true;
                    var dropLeaderboardSourceChart = DragDropBehaviour.GetDataObject<DashboardChart>(dropLeaderboardSourceCommandParam.Args.Data);
                    if (dropLeaderboardSourceChart != null && !Equals(dropLeaderboardSourceJumpType.LeaderboardSource, dropLeaderboardSourceChart.Src))
                        return true;
                    var dropLeaderboardSourceSource = DragDropBehaviour.GetDataObject<DashboardSource>(dropLeaderboardSourceCommandParam.Args.Data);
                    if (dropLeaderboardSourceSource != null && !Equals(dropLeaderboardSourceJumpType.LeaderboardSource, dropLeaderboardSourceSource))
                        return true;
                    return false;

                // Resetting one jump type's charts is offered only on the ModChart page, and only
                // while that jump type's chart configuration differs from its default.
                case ConfigCommandEnum.DefChart:
                    return _vm.View == ConfigViewTypeEnum.ModChart && !_vm.ConfigService.IsDefaultJumpTypeConfigChart(_vm.Config.SelectedJumpTypeId);
                // Unlike AddList, adding a chart does not check whether the source is already
                // charted; any DashboardSource parameter enables it.
                case ConfigCommandEnum.AddChart:
                    return parameter is DashboardSource;
                case ConfigCommandEnum.ToggleChart:
                    return parameter is DashboardSource;
                case ConfigCommandEnum.DelChart:
                    // Removal takes a DashboardChart and requires that its source is still marked
                    // as charted.
                    return parameter is DashboardChart sourceChart && sourceChart.Src.IsCharted;
                // Unlike DropList, this check reads no SelectedJumpType and, for a dragged source,
                // does no containment check, so any source dropped on a chart entry is accepted.
                case ConfigCommandEnum.DropChart:
                    if (!(parameter is DropCommandParameter dropCommandParam2))
                        return false;
                    dropCommandParam2.Effects = System.Windows.DragDropEffects.Move;
                    if (!(dropCommandParam2.Context is DashboardChart item2))
                        return false;
                    // A dragged chart means a reorder. Dropping a chart on itself is refused, and
                    // the Move effect is kept.
                    var dropItem2 = DragDropBehaviour.GetDataObject<DashboardChart>(dropCommandParam2.Args.Data);
                    if (dropItem2 != null)
                        return !Equals(item2, dropItem2);
                    dropCommandParam2.Effects = System.Windows.DragDropEffects.Copy;
                    var dropSource2 = DragDropBehaviour.GetDataObject<DashboardSource>(dropCommandParam2.Args.Data);
                    if (dropSource2 != null)
                        return true;
                    return false;
                // Dropping onto the chart area accepts any dragged source with the Copy effect,
                // with no jump-type or duplicate check.
                case ConfigCommandEnum.DropAddChart:
                    if (!(parameter is DropCommandParameter dropAddChartCommandParam))
                        return false;
                    dropAddChartCommandParam.Effects = System.Windows.DragDropEffects.Copy;
                    var dropChartSource = DragDropBehaviour.GetDataObject<DashboardSource>(dropAddChartCommandParam.Args.Data);
                    return dropChartSource != null;
                // Mirrors DropDelList for charts: Move effect, AllowParent off, and acceptance
                // only when the dragged chart, or the dragged source, is found in the selected
                // jump type's Charted collection.
                case ConfigCommandEnum.DropDelChart:
                    if (!(parameter is DropCommandParameter dropDelChartCommandParam))
                        return false;
                    var dropDelChartJumpType = _vm.SelectedJumpType;
                    if (dropDelChartJumpType == null)
                        return false;
                    dropDelChartCommandParam.Effects = System.Windows.DragDropEffects.Move;
                    dropDelChartCommandParam.AllowParent = false;
                    var dropDelChart = DragDropBehaviour.GetDataObject<DashboardChart>(dropDelChartCommandParam.Args.Data);
                    if (dropDelChart != null && dropDelChartJumpType.Charted.Contains(dropDelChart))
                        return true;
                    var dropDelChartSource = DragDropBehaviour.GetDataObject<DashboardSource>(dropDelChartCommandParam.Args.Data);
                    if (dropDelChartSource != null && dropDelChartJumpType.Charted.ContainsSource(dropDelChartSource))
                        return true;
                    return false;

                // This only works on the Analysis page. If the options are null, the negation of
                // the null-conditional result is null, and the null-coalescing operator turns that
                // into false. Non-default options give true.
                case ConfigCommandEnum.AnalysisReset:
                    return _vm.View == ConfigViewTypeEnum.Analysis
                        ? (!_vm.SquatJumpEvaluatorOptions?.IsDefault ?? false)
                        : false;

                // Viewing the client log and finishing configuration are always enabled once the
                // base check passes.
                case ConfigCommandEnum.ViewClientLog:
                case ConfigCommandEnum.Complete:
                    return true;
                // Enum values with no case here are never executable.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Execute does not repeat the CanExecute rules. Each branch relies on the caller having
        /// checked them, or guards only against null itself.
        /// </summary>
        public override void Execute(object parameter)
        {
            // Shared by all drop branches, and assigned in each of them by an as-cast that yields
            // null for any other parameter type.
            DropCommandParameter dropCommandParam;

            switch (_type)
            {
                case ConfigCommandEnum.FactoryReset:
                    _vm.FactoryReset();
                    break;
                case ConfigCommandEnum.DefFull:
                    _vm.DefFull();
                    break;
                // Each section reset is followed by switching View to the page that shows that
                // section, so the user sees the restored values. DefFull and DefMisc leave View
                // unchanged.
                case ConfigCommandEnum.DefPlatform:
                    _vm.DefPlatform();
                    _vm.View = ConfigViewTypeEnum.Platform;
                    break;
                case ConfigCommandEnum.DefLayout:
                    _vm.DefLayout();
                    _vm.View = ConfigViewTypeEnum.Layout;
                    break;
                case ConfigCommandEnum.DefLists:
                    _vm.DefLists();
                    _vm.View = ConfigViewTypeEnum.ModList;
                    break;
                case ConfigCommandEnum.DefCharts:
                    _vm.DefCharts();
                    _vm.View = ConfigViewTypeEnum.ModChart;
                    break;
                case ConfigCommandEnum.DefWeight:
                    _vm.DefWeight();
                    _vm.View = ConfigViewTypeEnum.Analysis;
                    break;
                case ConfigCommandEnum.DefMisc:
                    _vm.DefMisc();
                    break;

                // The Update* actions only delegate to the view model; the page shown does not
                // change.
                case ConfigCommandEnum.UpdateFull:
                    _vm.UpdateFull();
                    break;
                case ConfigCommandEnum.UpdatePlatform:
                    _vm.UpdatePlatform();
                    break;
                case ConfigCommandEnum.UpdateLayout:
                    _vm.UpdateLayout();
                    break;
                case ConfigCommandEnum.UpdateLists:
                    _vm.UpdateLists();
                    break;
                case ConfigCommandEnum.UpdateCharts:
                    _vm.UpdateCharts();
                    break;
                case ConfigCommandEnum.UpdateWeight:
                    _vm.UpdateWeight();
                    break;
                case ConfigCommandEnum.UpdateMisc:
                    _vm.UpdateMisc();
                    break;

                case ConfigCommandEnum.Export:
                    _vm.Export();
                    break;
                case ConfigCommandEnum.Import:
                    _vm.Import();
                    break;
                case ConfigCommandEnum.AutoExportPath:
                    _vm.AutoExportPathDialog();
                    break;
                
                // These copy single values from the default configuration into the live Config.
                // This makes the matching CanExecute condition false.
                case ConfigCommandEnum.ResetZoom:
                    _vm.Config.Zoom = _vm.ConfigService.DefaultConfig.Zoom;
                    break;
                case ConfigCommandEnum.ResetInitialTimeRange:
                    _vm.Config.InitialTimeRange = _vm.ConfigService.DefaultConfig.InitialTimeRange;
                    break;
                case ConfigCommandEnum.ResetScrollTimeRange:
                    _vm.Config.ScrollTimeRange = _vm.ConfigService.DefaultConfig.ScrollTimeRange;
                    break;
                case ConfigCommandEnum.ResetTrialSelectPausePeriod:
                    _vm.Config.TrialSelectPausePeriod = _vm.ConfigService.DefaultConfig.TrialSelectPausePeriod;
                    break;

                // Resetting the selected jump type's list also brings the ModList page into view.
                case ConfigCommandEnum.DefList:
                    _vm.DefList();
                    _vm.View = ConfigViewTypeEnum.ModList;
                    break;
                case ConfigCommandEnum.AddList:
                    // The as-cast passes null to the view model when the parameter is not a
                    // DashboardSource.
                    _vm.AddList(parameter as DashboardSource);
                    break;
                case ConfigCommandEnum.ToggleList:
                    _vm.ToggleList(parameter as DashboardSource);
                    break;
                case ConfigCommandEnum.DelList:
                    _vm.DelList(parameter as DashboardItem);
                    break;
                case ConfigCommandEnum.DropList:
                    // Both lookups run independently. If the drag data yields both an item and a
                    // source, both DropList overloads run, the item reorder first. The item is
                    // taken from Context without a check here; if Context is not a DashboardItem,
                    // the view model receives null.
                    if ((dropCommandParam = parameter as DropCommandParameter) != null)
                    {
                        DashboardItem item = dropCommandParam.Context as DashboardItem,
                            dropItem = DragDropBehaviour.GetDataObject<DashboardItem>(dropCommandParam.Args.Data);
                        if (dropItem != null)
                            _vm.DropList(dropItem, item, false);
                        DashboardSource dropSource = DragDropBehaviour.GetDataObject<DashboardSource>(dropCommandParam.Args.Data);
                        if (dropSource != null)
                            _vm.DropList(dropSource, item);
                    }
                    break;
                case ConfigCommandEnum.DropAddList:
                    // The source is passed on without a null check; only CanExecute guards against
                    // a drag that carries no source.
                    if ((dropCommandParam = parameter as DropCommandParameter) != null)
                    {
                        DashboardSource dropSource = DragDropBehaviour.GetDataObject<DashboardSource>(dropCommandParam.Args.Data);
                        _vm.AddList(dropSource);
                    }
                    break;
                case ConfigCommandEnum.DropDelList:
                    // An item and a source are each removed if present. Data carrying both
                    // triggers two DelList calls, the item first.
                    if ((dropCommandParam = parameter as DropCommandParameter) != null)
                    {
                        DashboardItem dropItem = DragDropBehaviour.GetDataObject<DashboardItem>(dropCommandParam.Args.Data);
                        if (dropItem != null)
                            _vm.DelList(dropItem);
                        DashboardSource dropSource = DragDropBehaviour.GetDataObject<DashboardSource>(dropCommandParam.Args.Data);
                        if (dropSource != null)
                            _vm.DelList(dropSource);
                    }
                    break;
                case ConfigCommandEnum.DropSingleSource:
                    // The three assignments run in sequence and each overwrites the previous one,
                    // so when several kinds of data are present, a dragged source wins over a
                    // chart, which wins over an item. The value is assigned even when it equals
                    // the current SingleSource.
                    if ((dropCommandParam = parameter as DropCommandParameter) != null)
                    {
                        var dropSingleSourceJumpType = _vm.SelectedJumpType;
                        if (dropSingleSourceJumpType != null)
                        {
                            var dropSingleSourceItem = DragDropBehaviour.GetDataObject<DashboardItem>(dropCommandParam.Args.Data);
                            if (dropSingleSourceItem != null)
                                dropSingleSourceJumpType.SingleSource = dropSingleSourceItem.Src;
                            var dropSingleSourceChart = DragDropBehaviour.GetDataObject<DashboardChart>(dropCommandParam.Args.Data);
                            if (dropSingleSourceChart != null)
                                dropSingleSourceJumpType.SingleSource = dropSingleSourceChart.Src;
                            var dropSingleSourceSource = DragDropBehaviour.GetDataObject<DashboardSource>(dropCommandParam.Args.Data);
                            if (dropSingleSourceSource != null)
                                dropSingleSourceJumpType.SingleSource = dropSingleSourceSource;
                        }
                    }
                    break;
                case ConfigCommandEnum.DropLeaderboardSource:
                    // Same sequence as the single-source drop: later matches overwrite earlier
                    // ones, so a dragged source takes precedence for LeaderboardSource.
                    if ((dropCommandParam = parameter as DropCommandParameter) != null)
                    {
                        var dropLeaderboardSourceJumpType = _vm.SelectedJumpType;
                        if (dropLeaderboardSourceJumpType != null)
                        {
                            var dropLeaderboardSourceItem = DragDropBehaviour.GetDataObject<DashboardItem>(dropCommandParam.Args.Data);
                            if (dropLeaderboardSourceItem != null)
                                dropLeaderboardSourceJumpType.LeaderboardSource = dropLeaderboardSourceItem.Src;
                            var dropLeaderboardSourceChart = DragDropBehaviour.GetDataObject<DashboardChart>(dropCommandParam.Args.Data);
                            if (dropLeaderboardSourceChart != null)
                                dropLeaderboardSourceJumpType.LeaderboardSource = dropLeaderboardSourceChart.Src;
                            var dropLeaderboardSourceSource = DragDropBehaviour.GetDataObject<DashboardSource>(dropCommandParam.Args.Data);
                            if (dropLeaderboardSourceSource != null)
                                dropLeaderboardSourceJumpType.LeaderboardSource = dropLeaderboardSourceSource;
                        }
                    }
                    break;

                // Resetting the selected jump type's charts also brings the ModChart page into
                // view.
                case ConfigCommandEnum.DefChart:
                    _vm.DefChart();
                    _vm.View = ConfigViewTypeEnum.ModChart;
                    break;
                case ConfigCommandEnum.AddChart:
                    // Non-source parameters reach the view model as null through the as-cast.
                    _vm.AddChart(parameter as DashboardSource);
                    break;
                case ConfigCommandEnum.ToggleChart:
                    _vm.ToggleChart(parameter as DashboardSource);
                    break;
                case ConfigCommandEnum.DelChart:
                    _vm.DelChart(parameter as DashboardChart);
                    break;
                case ConfigCommandEnum.DropChart:
                    // Works like the DropList branch: a chart reorder, then a source insert, each
                    // attempted independently against a Context that may be null.
                    if ((dropCommandParam = parameter as DropCommandParameter) != null)
                    {
                        DashboardChart item = dropCommandParam.Context as DashboardChart,
                            dropItem = DragDropBehaviour.GetDataObject<DashboardChart>(dropCommandParam.Args.Data);
                        if (dropItem != null)
                            _vm.DropChart(dropItem, item, false);
                        DashboardSource dropSource = DragDropBehaviour.GetDataObject<DashboardSource>(dropCommandParam.Args.Data);
                        if (dropSource != null)
                            _vm.DropChart(dropSource, item);
                    }
                    break;
                case ConfigCommandEnum.DropAddChart:
                    // Any dragged source is handed to AddChart without a null check, matching the
                    // looser CanExecute rule for this command.
                    if ((dropCommandParam = parameter as DropCommandParameter) != null)
                    {
                        DashboardSource dropSource = DragDropBehaviour.GetDataObject<DashboardSource>(dropCommandParam.Args.Data);
                        _vm.AddChart(dropSource);
                    }
                    break;
                case ConfigCommandEnum.DropDelChart:
                    // A dragged chart and a dragged source are removed by separate DelChart
                    // overloads. Both run when both are present.
                    if ((dropCommandParam = parameter as DropCommandParameter) != null)
                    {
                        DashboardChart dropItem = DragDropBehaviour.GetDataObject<DashboardChart>(dropCommandParam.Args.Data);
                        if (dropItem != null)
                            _vm.DelChart(dropItem);
                        DashboardSource dropSource = DragDropBehaviour.GetDataObject<DashboardSource>(dropCommandParam.Args.Data);
                        if (dropSource != null)
                            _vm.DelChart(dropSource);
                    }
                    break;

                case ConfigCommandEnum.AnalysisReset:
                    // This replaces the whole options object with the Default value rather than
                    // resetting individual fields, which makes the AnalysisReset check false.
                    _vm.SquatJumpEvaluatorOptions = SquatJumpEvaluatorOptions.Default;
                    break;

                case ConfigCommandEnum.ViewClientLog:
                    // Opening the client log is routed through the window service rather than
                    // through navigation.
                    _vm.WindowService.ShowWindow(WindowTypeEnum.ClientLog);
                    break;
                case ConfigCommandEnum.Complete:
                    // With validation errors present, the user stays on the configuration page and
                    // sees a message listing them. The singular or plural resource is chosen from
                    // the count, then formatted with the count and the errors joined by newlines;
                    // two errors, for example, use the plural text with 2 and two lines. The
                    // message's button is wired to ActionConfigCommand.
                    if (_vm.HasErrors)
                    {
                        List<string> errors = _vm.GetAllErrors();
                        _vm.NavigateService.ShowMessage(new MessageContext("Error",
                            Resources.WINDOW_TITLE_INVALID_SETTINGS,
                            string.Format(errors.Count == 1 ? Resources.MESSAGE_INVALID_SETTING : Resources.MESSAGE_INVALID_SETTINGS, errors.Count, string.Join("\n", errors)),
                            Error, new MessageContextButton(Resources.BTN_FIX_SETTINGS, _vm.CommandService.ActionConfigCommand,
                                MessageContextButtonTypeEnum.Dialog, null, MessageContextButtonPosition.Middle)));
                        // This break skips navigation, so invalid settings never reach the live
                        // view.
                        break;
                    }
                    // With no errors, the live view is set up from the current AppState.
                    _vm.NavigateService.SetLiveViewModel(_vm.AppState, true);
                    break;
            }
        }

        /// <summary>
        /// Returns the enum name, which identifies the command when the instance is shown or
        /// logged.
        /// </summary>
        public override string ToString() => _type.ToString();

        #endregion
    }
}
