/*
 * Filter depths from display name only at 0 up to three properties at 3.
 */
namespace Gartetix.GartetixX.Data
{
    public enum FilterDepth
    {
        OnlyDisplayName = 0,
        IncludePropertyOne = 1,
        IncludePropertyTwo = 2,
        IncludePropertyThree = 3
    }
}
