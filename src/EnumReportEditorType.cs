/*
 * Editor kinds for report fields, numbered implicitly from Default 0 to DeleteButton 15.
 */
namespace Gartetix.GartetixX.Data
{
    public enum EnumReportEditorType
    {
        Default,
        CreationDate,
        MeetingSchedule,
        MeetingTimeFrom,
        MeetingTimeTill,
        MeetingPlace,
        ReportSubject,
        ProjectNumber,
        DocumentNumber,
        MeetingLeader,
        Author,
        AuthorSign,
        Number,
        Company,
        Address,
        DeleteButton,
    }

}
