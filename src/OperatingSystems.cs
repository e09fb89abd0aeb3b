/*
 * Unknown is 0, and the named systems run from 1 to 8, from the newest name to the oldest.
 */
namespace Gartetix.GartetixX.Data
{
    public enum OperatingSystems
    {
        Unknown            = 0,
        Windows10_Server2016  = 1,
        Windows81_Server2012R2 = 2,
        Windows8_Server2012    = 3,
        Windows7_Server2008R2 = 4,
        WindowsVista_Server2008 = 5,
        Server2003         = 6,
        WindowsXP          = 7,
        Windows2000        = 8
    }
}
