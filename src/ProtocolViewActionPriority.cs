/*
 * Priority levels for protocol view actions on a scale from 0 to 100, spaced in steps of five or
 * ten with room between levels. Saving user input (50) sits numerically above every redraw, cache
 * and control-request level.
 */
namespace Gartetix.GartetixX.Data
{
    public enum ProtocolViewActionPriority
    {
        Lowest                          = 0,

        HoldActionUntilAfterRefresh     = 5,

        AutomaticRedrawAndCache         = 10,

        CheckCacheRelevancy             = 15,
        CacheIrrelevantNeedUpdate       = 20,

        CheckBeforeRelevancyAndCache    = 25,
        UserTriggeredRedrawAndCache     = 30,

        UserRequestsControl             = 40,

        SaveUserInput                   = 50,

        Highest                         = 100
    }
}
