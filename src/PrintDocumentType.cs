
/*
 * Kinds of printable or sendable documents, numbered 0 to 14 with no gaps, each with a
 * LocalEnumDescription key. All is 0 and therefore the default.
 */
namespace Gartetix.GartetixX.Data;

public enum PrintDocumentType
{
    [LocalEnumDescription("PrintTypeAll")]
    All = 0,
    [LocalEnumDescription("Report")]
    Report = 1,
    [LocalEnumDescription("PrintTypeEMailReport")]
    Email = 2,
    [LocalEnumDescription("Agenda")]
    Agenda = 3,
    [LocalEnumDescription("Reporting")]
    Reporting = 4,
    [LocalEnumDescription("Addresses")]
    Addresses = 5,
    [LocalEnumDescription("PreparedReport")]
    PreparedReport = 6,
    [LocalEnumDescription("TaskList")]
    TaskList = 7,
    [LocalEnumDescription("AddressExport")]
    AddressExport = 8,
    [LocalEnumDescription("CockpitCalendar")]
    CockpitCalendar = 9,
    /// <summary>
    /// Mail variants are spread across the range: Email is 2, EmailEml 10, EmailAgenda 11,
    /// EmailEmlAgenda 12, TailoredEMailEml 13 and TailoredEMail 14.
    /// </summary>
    [LocalEnumDescription("EMailEmlFilesReport")]
    EmailEml = 10,
    [LocalEnumDescription("PrintTypeEMailAgenda")]
    EmailAgenda = 11,
    [LocalEnumDescription("EMailEmlFilesAgenda")]
    EmailEmlAgenda = 12,
    [LocalEnumDescription("TailoredEMailEml")]
    TailoredEMailEml = 13,
    [LocalEnumDescription("TailoredEMail")]
    TailoredEMail = 14
}
