/*
 * Implicit values 0 to 3, with None at 0 as the default.
 */
namespace Gartetix.GartetixX.Data;

public enum OpenItemsForReport_OrderType
{
    None,
    OrderByChapter,
    OrderByReportItemCode,
    OrderByStatus
}
