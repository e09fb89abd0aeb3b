
/*
 * Implicit values 0 to 2; AllAttributes is 0 and so the default.
 */
namespace Gartetix.GartetixX.Data;
public enum ProjectExport_ExportAttributes
{
    [LocalEnumDescription("AllAttributes")]
    AllAttributes,
    [LocalEnumDescription("OnlyAttributesInUse")]
    OnlyAttributesInUse,
    [LocalEnumDescription("NoAttributes")]
    NoAttributes
}
