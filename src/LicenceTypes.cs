
namespace Gartetix.GartetixX.Data;
/// <summary>
/// Values 0 to 5 are fixed. Each attribute string is passed to LocalEnumDescription unchanged.
/// </summary>
public enum LicenceTypes
{
    /// <summary>
    /// Standard mobile Workstation
    /// </summary>
    [LocalEnumDescription("Gartetix7LicenseTypeMobiler_Arbeitsplatz")]
    Mobiler_Arbeitsplatz = 0,

    /// <summary>
    /// Standard Workstation
    /// </summary>
    [LocalEnumDescription("Gartetix7LicenseType_Arbeitsplatz")]
    Arbeitsplatz = 1,

    /// <summary>
    /// Network license
    /// </summary>
    [LocalEnumDescription("Gartetix7LicenseType_Netzlizenz")]
    Netzlizenz = 2,

    /// <summary>
    /// Web licence
    /// </summary>
    [LocalEnumDescription("Gartetix7LicenseType_Weblizenz")]
    Weblizenz = 3,
    /// <summary>
    /// Unknown (4) and GartetixSupportLogin (5) have no summary. Their numbers follow the four
    /// workstation and network types.
    /// </summary>
    [LocalEnumDescription("Gartetix7LicenseType_Unknown")]
    Unknown = 4,
    [LocalEnumDescription("GartetixSupportLogin")]
    GartetixSupportLogin = 5,
}
