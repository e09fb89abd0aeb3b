/*
 * Printable entities 1 to 4, with None at 0 as the default.
 */
namespace Gartetix.GartetixX.Data;
public enum PrintEntity
{
    None = 0,
    Report = 1,
    Reporting = 2,
    PrepareReport = 3,
    Agenda = 4
}
