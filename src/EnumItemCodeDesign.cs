/*
 * Code layout choices with explicit values from 0 to 4.
 */
namespace Gartetix.GartetixX.Data
{
    /// <summary>Used for id codes
    /// </summary>
    public enum ItemCodeDesign
    {
        [LocalEnumDescription("ItemDesignReportCollectionShort")]
        ReportCollectionShort = 0,
        [LocalEnumDescription("ItemDesignChapterCode")]
        ChapterCode = 1,
        [LocalEnumDescription("ItemDesignOnlyReportAndItemCode")]
        ReportandReportItemCode = 2,
        /// <summary>
        /// NoItemCode is 3 and NoReportCodeOnlyItemCode is 4; because the values are explicit,
        /// reordering members keeps stored numbers.
        /// </summary>
        [LocalEnumDescription("ItemDesignNoItemCode")]
        NoItemCode = 3,
        [LocalEnumDescription("ItemDesignNoReportCodeOnlyItemCode")]
        NoReportCodeOnlyItemCode = 4
    }
}
