/*
 * Print targets 1 to 9 with None at 0; PrintPreview and Preview are distinct values.
 */
namespace Gartetix.GartetixX.Data;
public enum PrintType
{
    None = 0,
    PrintPreview = 1,
    PrintAsPdf = 2,
    PrintAsRtf = 3,
    Preview = 4,
    Email = 5,
    PrintAsXlsx = 6,
    PrintAsPdfOptional = 7,
    PrintAsRtfForEditing = 8,
    PrintToDatabase = 9
}
