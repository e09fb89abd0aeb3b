
/*
 * The reverse of the other export choices: NoTaskItems is 0 and the default.
 */
namespace Gartetix.GartetixX.Data
{
    public enum ProjectExport_ExportTaskItems
    {
        [LocalEnumDescription("NoTaskItems")]
        NoTaskItems,
        [LocalEnumDescription("AllTaskItems")]
        AllTaskItems
    }
}
