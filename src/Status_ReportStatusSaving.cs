/*
 * Save results for a report status: 0 means no errors, 1 success and 2 to 8 errors, parallel to
 * the collection setting codes.
 */
namespace Gartetix.GartetixX.Data
{
    public enum Status_ReportStatusSaving
    {
        NoErrors = 0,
        Successfull = 1,
        Error_ReportStatusNotFound = 2,
        Error_FetchingReportStatusFromDatabase = 3,
        Error_PreparingProperties = 4,
        Error_ContextSaving = 5,
        Error_SavingWorkLogs = 6,
        Error_CommittingTransaction = 7,
        Error_Unspecified = 8,
    }
}
