/*
 * Outcome of saving a report collection; 0 means no errors.
 */
namespace Gartetix.GartetixX.Data
{
    public enum Status_ReportCollectionSaving
    {
        NoErrors = 0,
        Error_ReportCollectionNotFound = 1,
        Error_FetchingReportCollectionFromDatabase = 2
    }
}
