/*
 * Status codes for gathering a report's open items: NoErrors is 0 and every other member is an
 * Error_ value, numbered implicitly from 1 to 21.
 */
namespace Gartetix.GartetixX.Data
{
    public enum Status_GetAllOpenItemsForReport
    {
        NoErrors = 0,
        /// <summary>
        /// No member names success apart from NoErrors, and adding a member here shifts the numbers
        /// of all members that follow.
        /// </summary>
        Error_CouldNotLoadReport,
        Error_ContextWasNull,
        Error_GetOpenItems,
        Error_IncludeInProgressItems,
        Error_IncludePermanentInfoItems,
        Error_IncludeResubmissionItemsWithDate,
        Error_IncludeResubmissionItemsWithoutDate,
        Error_IncludeDeferredItemsWithDate,
        Error_IncludeDeferredItemsWithoutDate,
        Error_IncludeSubItems,
        Error_GetDataForSubItems,
        Error_GetInvolvedEmployeeProjectData,
        Error_GetInvolvedEmployeeProjectDataLayers,
        Error_GetInvolvedEmployeeProjectDataGroupLayers,
        Error_GetInvolvedCompanyProjectDataLayers,
        Error_GetInvolvedEmployeeProjectDataBasicLayers,
        Error_GetInvolvedEmployeeProjectDataGroupBasicLayers,
        Error_GetInvolvedCompanyProjectDataBasicLayers,
        Error_OrderingByChapter,
        Error_OrderingByReportItemCode,
        Error_OrderingByStatus
    }
}
