/*
 * Load and refresh states of a fold panel, numbered implicitly from 0.
 */
namespace Gartetix.GartetixX.Data
{
    public enum EnumFoldPanelLoadStatus
    {
        NotApplicable,
        NotLoaded,
        Loading,
        Loaded,
        ForceRefresh,
        Refreshing,
        NotFoldpanel
    }
}
