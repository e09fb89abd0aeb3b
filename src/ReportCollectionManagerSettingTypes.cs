
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Die verschiedenen Typen von Einstellungen des Berichtsmanagers. <para/>
    /// Hintergrund ist, den Setzwert mit Hilfe der Reflektion zu ermitteln,
    /// denn die Properties heißen gleich wie der Enum-Typ,
    /// d.h. Reflektion ist dann einfacher anzuwenden.
    /// </summary>
    public enum ReportCollectionManagerSettingTypes
    {
        /// <summary>
        /// Member names must stay equal to the setting properties they select, because reflection
        /// finds the property by name. Renaming either side breaks the lookup.
        /// </summary>
        [LocalEnumDescription("BasicData")]
        BasicData = 0,
        [LocalEnumDescription("Sub_BasicData_1")]
        Sub_BasicData_1 = 1,
        [LocalEnumDescription("Sub_BasicData_2")]
        Sub_BasicData_2 = 2,
        [LocalEnumDescription("OtherData")]
        OtherData = 3,
        [LocalEnumDescription("Sub_OtherData_1")]
        Sub_OtherData_1 = 4,
    }
}
