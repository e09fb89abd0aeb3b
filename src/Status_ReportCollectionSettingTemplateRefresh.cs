/*
 * Progress and result codes for refreshing the templates of a collection setting, ending with
 * Successfull at 19.
 */
namespace Gartetix.GartetixX.Data
{
    public enum Status_ReportCollectionSettingTemplateRefresh
    {
        NoErrors = 0,
        LoadingCoreDataTemplate = 1,
        LoadingParticipantsTemplate = 2,
        LoadingChapterTemplate = 3,
        LoadingReportItemChainsTemplate = 4,
        LoadingReportItemTemplate = 5,
        LoadingInvolvedTemplate = 6,
        LoadingHeaderFooterTemplate = 7,
        /// <summary>
        /// Each Refreshing value is its Loading counterpart plus 7; for example,
        /// LoadingChapterTemplate 3 pairs with RefreshingChapterTemplate 10.
        /// </summary>
        RefreshingCoreDataTemplate = 8,
        RefreshingParticipantsTemplate = 9,
        RefreshingChapterTemplate = 10,
        RefreshingReportItemChainsTemplate = 11,
        RefreshingReportItemTemplate = 12,
        RefreshingInvolvedTemplate = 13,
        RefreshingHeaderFooterTemplate = 14,
        CreatingReturnList = 15,
        TemplateNotSelected = 16,
        NoCollectionProvided = 17,
        UnspecifiedError = 18,
        Successfull = 19
    }
}
