namespace Gartetix.GartetixX.Data
{
    /// <summary>The types of date, Involved can have and can be shown in fold panel
    /// </summary>
    public enum InvolvedDateType
    {
        /// <summary>
        /// Values are implicit, so DueDate is 0 and is the default.
        /// </summary>
        DueDate,
        ActualCompleteDate,
        ToBeBeginDate,
        ActualBeginDate
    }

    /// <summary>How is a due date shown to the user (normal, red, bold, ...)
    /// </summary>
    public enum InvolvedDate_DueType
    {
        /// <summary>
        /// Default is 0 and its description key is StringEmpty. NothingSet is last, at 4.
        /// </summary>
        [LocalEnumDescription("StringEmpty")]
        Default,
        [LocalEnumDescription("ReportCollectionManagerItemScheduleColorsOverdueBold")]
        OverDue,
        [LocalEnumDescription("ReportCollectionManagerItemScheduleColorsDueBold")]
        Due,
        [LocalEnumDescription("ReportCollectionManagerItemScheduleColorsNotDueBold")]
        NotDue,
        [LocalEnumDescription("NoDue")]
        NothingSet
    }
}
