/*
 * Licence usage codes: 0 means no errors, 1 committing, 2 success, and 3 to 5 are errors.
 */
namespace Gartetix.GartetixX.Data
{
    public enum Status_LicenceUsage
    {
        NoErrors = 0,
        Committing = 1,
        Successfull = 2,
        Error_SettingDeleted = 3,
        Error_SaveChanges = 4,
        Error_CommittingTransaction = 5
    }
}
