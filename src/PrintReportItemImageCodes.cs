/*
 * How the image codes of report items are printed. DefaultValue names
 * ContinuousNumerationPerEntry_Image, which is 0 and so also the language default; the figure
 * variant sits last at 3, after DoNotPrint at 2.
 */
using System.ComponentModel;

namespace Gartetix.GartetixX.Data;

[DefaultValue(PrintReportItemImageCodes.ContinuousNumerationPerEntry_Image)]
public enum PrintReportItemImageCodes
{
    [LocalEnumDescription("PrintReportItemImageCodes_ContinuousNumeratingPerEntry_Image")]
    ContinuousNumerationPerEntry_Image = 0,
    [LocalEnumDescription("PrintReportItemImageCodes_PrintDefaultImageCode")]
    PrintDefaultImageCode = 1,
    [LocalEnumDescription("PrintReportItemImageCodes_DoNotPrint")]
    DoNotPrint = 2,
    [LocalEnumDescription("PrintReportItemImageCodes_ContinuousNumeratingPerEntry_ImageAlternative")]
    ContinuousNumerationPerEntry_Figure = 3
}
