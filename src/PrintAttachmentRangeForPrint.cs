
/*
 * Which reports' attachments are printed, numbered 0 to 3; CurrentReport is 0 and so the default.
 */
namespace Gartetix.GartetixX.Data;

public enum PrintAttachmentRangeForPrint
{
    [LocalEnumDescription("OnlyCurrentReport")]
    CurrentReport = 0,
    [LocalEnumDescription("FromAllReports")]
    FromAllReports = 1,
    [LocalEnumDescription("LastAttachment")]
    LastAttachment = 2,
    [LocalEnumDescription("FromSelectedReport")]
    FromSelectedReport = 3
}
