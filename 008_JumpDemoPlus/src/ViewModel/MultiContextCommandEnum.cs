/*
 * Names commands for multiple contexts: selecting athletes, removing contexts, live or saved
 * views, drag-drop and export.
 */
namespace JumpDemoPlus.ViewModel
{
    public enum MultiContextCommandEnum
    {
        AthleteSelected,
        DeselectAthlete,
        RemoveContext,
        ViewLive,
        ViewSave,
        ViewToggle,
        ContextDrop,
        ContextDropAdd,
        ContextDropDel,
        Export,
        ShowAthleteSelect,
        HideAthleteSelect
    }
}
