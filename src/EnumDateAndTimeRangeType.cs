/*
 * Parts of a date-and-time range, and a parse mode that chooses whether a time is included.
 */
namespace Gartetix.GartetixX.Data
{
    public enum DateAndTimeRangePart
    {
        Default = 0,
        Date = 1,
        FromTime = 2,
        TillTime = 3
    }

    public enum DateTimeParseFormat
    {
        FormatWithoutTime = 0,
        FormatWithTime = 1
    }
}
