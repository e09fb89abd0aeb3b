
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Enumeration für die Zusatzoperatoren.
    /// </summary>
    public enum ReportingAndOr
    {
        /// <summary>
        /// Kein Operator für diesen Filter verwendet.
        /// </summary>
        [LocalEnumDescription("StringEmpty")]
        None = 0,
        /// <summary>
        /// Und-Operator für diesen Filter verwendet.
        /// </summary>
        [LocalEnumDescription("And")]
        And = 1,
        /// <summary>
        /// Oder-Operator für diesen Filter verwendet.
        /// </summary>
        [LocalEnumDescription("Or")]
        Or = 2
    }
}
