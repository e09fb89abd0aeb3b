/*
 * Font style slots for report output; Standard is 1 and the ReportCollectionSetting entries run
 * from 2 to 11, so 0 is unnamed.
 */
namespace Gartetix.GartetixX.Data
{
    public enum FontStyleType
    {
        Standard = 1,
        ReportCollectionSetting_Cover = 2,
        ReportCollectionSetting_History = 3,
        ReportCollectionSetting_Participant = 4,
        ReportCollectionSetting_ScheduleDue = 5,
        ReportCollectionSetting_NotDue = 6,
        ReportCollectionSetting_OverDue = 7,
        ReportCollectionSetting_TextAndHeader = 8,
        ReportCollectionSetting_ShortAndCode = 9,
        ReportCollectionSetting_Reschedule = 10,
        ReportCollectionSetting_Closed = 11
    }
}
