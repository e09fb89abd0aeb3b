/*
 * Save results for collection settings: 0 means no errors, 1 success and 2 to 8 errors, in the
 * same order as Status_ReportStatusSaving.
 */
namespace Gartetix.GartetixX.Data
{
    public enum Status_ReportCollectionSettingSaving
    {
        NoErrors = 0,
        Successfull = 1,
        Error_ReportCollectionSettingNotFound = 2,
        Error_FetchingReportCollectionSettingFromDatabase = 3,
        Error_PreparingSettings = 4,
        Error_ContextSaving = 5,
        Error_SavingWorkLogs = 6,
        Error_CommittingTransaction = 7,
        Error_Unspecified = 8,
    }
}
