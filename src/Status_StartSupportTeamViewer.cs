/*
 * Start states for TeamViewer support; MethodInitializing is 0, the default.
 */
namespace Gartetix.GartetixX.Data
{
    public enum Status_StartSupportTeamViewer
    {
        MethodInitializing = 0,
        StartOldVersion = 1,
        StartActualVersion = 2,
        TeamViewerNotFound = 3,
        Error_Unspecified = 4
    }
}
