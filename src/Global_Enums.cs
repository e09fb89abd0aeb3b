/*
 * Print options for report items: which of eighteen date formats a column uses, a matching set of
 * eighteen format descriptions, how many items per report are printed, and how those items are
 * sorted. Every member except NoneAssigned carries a LocalEnumDescription key, and the
 * System.ComponentModel import supplies the DefaultValue attribute used on the last two enums.
 */
using System.ComponentModel;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Members have no explicit values, so they are numbered 0 to 17: DateFormatOne is 0 and
    /// DateFormatEighteen is 17. Appending a member keeps the existing numbers, but inserting one
    /// in the middle shifts every member after it.
    /// </summary>
    public enum ItemDateFormatForColumns
    {
        /// <summary>
        /// To keep this enum matched by position with ItemDateFormatForColumnsDescription, a new
        /// format needs a counterpart there as well.
        /// </summary>
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatOne")]
        DateFormatOne,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatTwo")]
        DateFormatTwo,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatThree")]
        DateFormatThree,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatFour")]
        DateFormatFour,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatFive")]
        DateFormatFive,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatSix")]
        DateFormatSix,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatSeven")]
        DateFormatSeven,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatEight")]
        DateFormatEight,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatNine")]
        DateFormatNine,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatTen")]
        DateFormatTen,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatEleven")]
        DateFormatEleven,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatTwelve")]
        DateFormatTwelve,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatThirteen")]
        DateFormatThirteen,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatFourteen")]
        DateFormatFourteen,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatFifteen")]
        DateFormatFifteen,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatSixteen")]
        DateFormatSixteen,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatSeventeen")]
        DateFormatSeventeen,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatEighteen")]
        DateFormatEighteen
    }

    /// <summary>
    /// Runs in step with ItemDateFormatForColumns. The same word, One through Eighteen, ends each
    /// member name and key, and implicit numbering gives both enums the values 0 to 17, so
    /// DateFormatDescFive and DateFormatFive both equal 4.
    /// </summary>
    public enum ItemDateFormatForColumnsDescription
    {
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatDescriptionOne")]
        DateFormatDescOne,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatDescriptionTwo")]
        DateFormatDescTwo,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatDescriptionThree")]
        DateFormatDescThree,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatDescriptionFour")]
        DateFormatDescFour,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatDescriptionFive")]
        DateFormatDescFive,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatDescriptionSix")]
        DateFormatDescSix,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatDescriptionSeven")]
        DateFormatDescSeven,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatDescriptionEight")]
        DateFormatDescEight,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatDescriptionNine")]
        DateFormatDescNine,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatDescriptionTen")]
        DateFormatDescTen,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatDescriptionEleven")]
        DateFormatDescEleven,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatDescriptionTwelve")]
        DateFormatDescTwelve,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatDescriptionThirteen")]
        DateFormatDescThirteen,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatDescriptionFourteen")]
        DateFormatDescFourteen,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatDescriptionFifteen")]
        DateFormatDescFifteen,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatDescriptionSixteen")]
        DateFormatDescSixteen,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatDescriptionSeventeen")]
        DateFormatDescSeventeen,
        [LocalEnumDescription("ReportCollectionManagerItemDateFormatForColumnsFormatDescriptionEighteen")]
        DateFormatDescEighteen
    }

    /// <summary>
    /// DefaultValue(1) is given as an int, and here 1 is Everything. No member has the value 0, so
    /// default(ItemExpansionForReport) names none of the four members.
    /// </summary>
    [DefaultValue(1)]
    public enum ItemExpansionForReport
    {
        [LocalEnumDescription("SettingForGartetix7_PrintEverything")]
        Everything = 1,
        /// <summary>
        /// Implicitly 2, one above Everything; OnlyLast_X follows at 3 and
        /// OnlyLastItemFromCurrentReport at 4.
        /// </summary>
        [LocalEnumDescription("SettingForGartetix7_onlylastItemFromEachReport")]
        OnlyLastFromEachReport,
        [LocalEnumDescription("SettingForGartetix7_onlyLast_X")]
        OnlyLast_X,
        [LocalEnumDescription("SettingForGartetix7_onlyLastItemFromCurrentReport")]
        OnlyLastItemFromCurrentReport
    }

    /// <summary>
    /// DefaultValue(1) matches ByItemNumber here, not NoneAssigned, which holds the language
    /// default of 0.
    /// </summary>
    [DefaultValue(1)]
    public enum ItemSortingForReport
    {
        // Noch keine Sortierung gewählt (Spaltenwert 0)
        NoneAssigned = 0,
        /// <summary>
        /// Unlike NoneAssigned, each of the three sorting members carries a LocalEnumDescription
        /// key.
        /// </summary>
        [LocalEnumDescription("SortByReportItemNumber")]
        ByItemNumber = 1,
        /// <summary>
        /// Implicitly 2, and FreeSortingInChapter implicitly 3, counting on from the explicit 1
        /// above.
        /// </summary>
        [LocalEnumDescription("SortByChapter")]
        ByChapter,
        [LocalEnumDescription("SortByFreeSortingInChapter")]
        FreeSortingInChapter
    }
}
