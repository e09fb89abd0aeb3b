/*
 * Licence core save codes: 0 means no errors, 1 committing, 2 success, and 3 to 6 are errors.
 */
namespace Gartetix.GartetixX.Data
{
    public enum Status_LicenceCoreSave
    {
        NoErrors = 0,
        Committing = 1,
        Successfull = 2,
        Error_SettingCreation = 3,
        Error_Unspecified = 4,
        Error_SaveChanges = 5,
        Error_CommittingTransaction = 6
    }
}
