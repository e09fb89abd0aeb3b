/*
 * Status, entity kinds and copy options for an Excel import, all numbered implicitly from 0.
 */
namespace Gartetix.GartetixX.Data
{
    public enum ImportStatus
    {
        [LocalEnumDescription("NotExisting")]
        NotExisting,
        [LocalEnumDescription("Existing")]
        Existing,
        [LocalEnumDescription("Modified")]
        Modified,
        [LocalEnumDescription("MultipleDuplicate")]
        MultipleDuplicate
    }
    public enum ImportEntityType
    {
        [LocalEnumDescription("Company")]
        Firma,
        [LocalEnumDescription("Employee")]
        Mitarbeiter
    }
    /// <summary>
    /// The implicit values 0 to 5 make these plain indices, not combinable bit flags.
    /// </summary>
    public enum DuplicateMode
    {
        CopyBasic,
        CopyContact,
        CopyPicture,
        CopyFunctions,
        CopyAttributes,
        CopyDepartments
    }
}
