/*
 * Application kinds numbered 1 to 6, with None at 0 as the default for an unset field.
 */
namespace Gartetix.GartetixX.Data
{
    public enum GartetixApplicationFamily
    {
        None            = 0,
        GartetixXPhenix   = 1,
        GartetixXAdmin    = 2,
        GartetixXTaskManager = 3,
        GartetixXOnline = 4,
        GartetixXApi = 5,
        GartetixXJobStarter = 6,
    }
}
