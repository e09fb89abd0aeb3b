
/*
 * Implicit values 0 to 2; AllFunctions is 0 and so the default.
 */
namespace Gartetix.GartetixX.Data;
public enum ProjectExport_ExportFunctions
{
    [LocalEnumDescription("AllFunctions")]
    AllFunctions,
    [LocalEnumDescription("OnlyFunctionsInUse")]
    OnlyFunctionsInUse,
    [LocalEnumDescription("NoFunctions")]
    NoFunctions
}
