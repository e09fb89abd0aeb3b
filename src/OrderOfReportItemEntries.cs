
/*
 * Ascending is implicitly 0 and the default; Descending is 1.
 */
namespace Gartetix.GartetixX.Data
{
    public enum OrderOfReportItemEntries
    {
        [LocalEnumDescription("Ascending")]
        Ascending,
        [LocalEnumDescription("Descending")]
        Descending
    }
}
