/*
 * PDF permission codes numbered 0 to 9 consecutively rather than as bit flags, so 1 | 2 gives 3,
 * DegradedPrintingNotAllowed.
 */
namespace Gartetix.GartetixX.Data
{
    public enum Status_PdfPermissions
    {
        NothingSet = 0,
        AssemblyNotAllowed = 1,
        CopyNotAllowed = 2,
        DegradedPrintingNotAllowed = 3,
        FillInNotAllowed = 4,
        ModifyAnnotationsNotAllowed = 5,
        ModifyContentsNotAllowed = 6,
        PrintingNotAllowed = 7,
        ScreenReadersNotAllowed = 8,
        NotAppendable = 9
    }
}
