
/*
 * Implicit values 0 to 2; AllAttachmentsToDB is 0 and so the default of an unset field.
 */
namespace Gartetix.GartetixX.Data
{
    public enum ProjectExport_ExportAttachments
    {
        [LocalEnumDescription("AllAttachmentsToDB")]
        AllAttachmentsToDB,
        [LocalEnumDescription("OnlyDBAttachments")]
        OnlyDBAttachments,
        [LocalEnumDescription("NoAttachments")]
        NoAttachments
    }
}
