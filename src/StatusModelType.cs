/*
 * Selects which status model applies: report item, report or technical.
 */
namespace Gartetix.GartetixX.Data
{
    public enum StatusModelType
    {
        ReportItemStatus = 0,
        ReportStatus = 1,
        TechnicalStatus = 2
    }
}
