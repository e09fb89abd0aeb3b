/*
 * Usage states 0 to 5; Unknown is 0 and so the unset default.
 */
namespace Gartetix.GartetixX.Data;
public enum LicenceUsageStatus
{
    Unknown = 0,
    OK = 1,
    LicencesAllInUse = 2,
    Error = 3,
    DemoPeriodOver = 4,
    NoLogin= 5

}
