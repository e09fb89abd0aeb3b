
/*
 * Footer page count layouts with keyed descriptions; Default is 0 and UseXFromY is 1.
 */
namespace Gartetix.GartetixX.Data;

public enum PrintLayoutForFooterPageCount
{
    [LocalEnumDescription("PrintLayoutForFooterPageCount_Default")]
    Default = 0,
    [LocalEnumDescription("PrintLayoutForFooterPageCount_UseXFromY")]
    UseXFromY = 1
}
