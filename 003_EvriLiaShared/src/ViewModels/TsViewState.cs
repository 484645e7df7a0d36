/*
 * View states passed to IBaseViewModel's Refresh and RefreshAsync. These are implicitly numbered 0
 * to 16 in declaration order, so reordering changes their values.
 */
namespace EvriLia.Shared.ViewModels;

public enum TsViewState
{
    Loading,
    Refreshing,
    Empty,
    Success,
    Error,
    Saving,
    Busy,
    Content,
    Initializing,
    Loaded,
    MainView,
    None,
    Normal,
    Ok,
    PreserveOld,
    Ready,
    Working
}
