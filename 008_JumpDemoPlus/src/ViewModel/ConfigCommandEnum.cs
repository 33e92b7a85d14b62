/*
 * Names every configuration command as one enum: whole and per-section defaults and updates,
 * import and export, resets, and list, chart and analysis actions.
 */
namespace JumpDemoPlus.ViewModel
{
    public enum ConfigCommandEnum
    {
        /// <summary>
        /// Values are implicit and sequential, so FactoryReset is 0 and DefFull 1; inserting a
        /// member renumbers all later ones.
        /// </summary>
        FactoryReset,
        // Full configuration
        DefFull,
        DefPlatform,
        DefLayout,
        DefLists,
        DefCharts,
        DefWeight,
        DefMisc,
        /// <summary>
        /// The Update members pair with the Def members of the same suffix, Full through Misc.
        /// </summary>
        UpdateFull,
        UpdatePlatform,
        UpdateLayout,
        UpdateLists,
        UpdateCharts,
        UpdateWeight,
        UpdateMisc,
        Export,
        Import,
        AutoExportPath,
        ResetZoom,
        ResetInitialTimeRange,
        ResetScrollTimeRange,
        ResetTrialSelectPausePeriod,
        // Lists
        DefList,
        AddList,
        ToggleList,
        DelList,
        DropList,
        DropAddList,
        DropDelList,
        DropSingleSource,
        DropLeaderboardSource,
        // Charts
        DefChart,
        AddChart,
        ToggleChart,
        DelChart,
        DropChart,
        DropAddChart,
        DropDelChart,
        // Analysis
        AnalysisReset,
        ViewClientLog,
        Complete

    }
}
