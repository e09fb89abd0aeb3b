/*
 * Photo quality choices, with noChange as 0 and each member tagged with a LocalEnumDescription
 * key.
 */
namespace Gartetix.GartetixX.Data
{
    public enum FotoDokImageQuality
    {
        [LocalEnumDescription("NoChange")]
        noChange,
        [LocalEnumDescription("QualityLow")]
        low,
        [LocalEnumDescription("QualityMedium")]
        medium,
        [LocalEnumDescription("QualityHigh")]
        high
    }
}
