/*
 * Image quality levels ordered from Min 0 to High 3, so a larger value means a higher level.
 */
namespace Gartetix.GartetixX.Data
{
    public enum ImageQualitySetting
    {
        [LocalEnumDescription("ImageQuality_Min")]
        Min = 0,
        [LocalEnumDescription("ImageQuality_Low")]
        Low = 1,
        [LocalEnumDescription("ImageQuality_Medium")]
        Medium = 2,
        [LocalEnumDescription("ImageQuality_High")]
        High = 3
    }
}
