// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Druckoption für Leerraum bei Berichtspunkten (Spalte WhiteSpacePrintingOptionForItems, int).
    /// Der Code verwendet keinen benannten Wert.
    /// </summary>
    public enum WhiteSpacePrintingOption
    {
    }
}
