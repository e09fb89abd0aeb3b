// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Art einer gespeicherten Vorlage (XControllerSave.SaveTemplateX).
    /// </summary>
    public enum TemplateType
    {
        /// <summary>
        /// NoneSelected is 0, the default of an unset TemplateType value.
        /// </summary>
        NoneSelected,
        HeaderAndFooter,
        AddressExport
    }
}
