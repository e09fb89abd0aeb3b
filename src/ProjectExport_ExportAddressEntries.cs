
/*
 * Implicit values 0 to 2; AllAddressEntries is 0 and so the default of an unset field.
 */
namespace Gartetix.GartetixX.Data
{
    public enum ProjectExport_ExportAddressEntries
    {
        [LocalEnumDescription("AllAddresses")]
        AllAddressEntries,
        [LocalEnumDescription("OnlyUsedAddressEntries")]
        OnlyUsedAddressEntries,
        [LocalEnumDescription("NoAddresses")]
        NoAddressEntries
    }
}
