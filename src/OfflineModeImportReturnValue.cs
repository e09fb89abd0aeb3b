/*
 * Import outcomes numbered 1 to 4. No member has the value 0, which is the default of an unset
 * variable.
 */
namespace Gartetix.GartetixX.Data
{

    public enum OfflineModeImportReturnValue
    {
        Unsuccessful = 1,
        Success = 2,
        LocksNotMatching = 3,
        WrongPassword = 4
    }
}
