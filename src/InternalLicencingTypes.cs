/*
 * Licence kinds, each with a LocalEnumDescription key; NotDetermined is 0 and so the value of an
 * unset InternalLicenceType.
 */
namespace Gartetix.GartetixX.Data
{
    public enum InternalLicenceType
    {
        [LocalEnumDescription("LicenceType_NotDetermined")]
        NotDetermined,
        [LocalEnumDescription("LicenceType_Desktop")]
        Desktop,
        [LocalEnumDescription("LicenceType_Laptop")]
        Laptop,
        [LocalEnumDescription("LicenceType_Collab")]
        Collab,
        [LocalEnumDescription("LicenceType_Job")]
        Job
    }

}
