/*
 * Fields a template can place, numbered 0 to 24 with no gaps, with Unknown at 0 as the default.
 * Members 1 to 7 each join two field names with Or under a single value.
 */
namespace Gartetix.GartetixX.Data;
public enum Gartetix7TemplateFields
{
    Unknown = 0,
    EmployeeShortOrReportItemCode = 1,
    EmployeeLongOrReportItemShortContent = 2,
    EmployeeAbbrevationOrIsResponsible = 3,
    EmployeeFunctionShortOrInvolved = 4,
    EmployeeFunctionLongOrDueDate = 5,
    CompanyShortOrAttributeShort = 6,
    CompanyLongOrAttributeLong = 7,
    CompanyFunctionShort = 8,
    CompanyFunctionLong = 9,
    CompanyPhone = 10,
    ProjectPhone = 11,
    EmployeePhone = 12,
    CompanyFax = 13,
    EmployeeFax = 14,
    CompanyMail = 15,
    EmployeeMail = 16,
    Attendance = 17,
    AttendedFrom = 18,
    AttendanceTill = 19,
    PartialAttendance = 20,
    Distribute = 21,
    Invitation = 22,
    Comment = 23,
    EmployeePosition = 24
}
