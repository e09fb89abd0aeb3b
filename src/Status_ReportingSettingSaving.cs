/*
 * Save results for reporting settings; 0 means no errors, 1 to 5 are errors, and there is no
 * success member.
 */
namespace Gartetix.GartetixX.Data
{
    public enum Status_ReportingSettingSaving
    {
        NoErrors = 0,
        Error_ReportingSettingNotFound = 1,
        Error_Saving_ToPhenix = 2,
        Error_CommittingTransaction = 3,
        Error_Unspecified = 4,
        Error_SavingWorkLog = 5
    }
}
