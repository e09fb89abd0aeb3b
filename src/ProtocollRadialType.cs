/*
 * Identifies the sections of a protocol output; None is 0 and the rest number implicitly from 1,
 * so Default_Header is 1 and CoreData_Involved is 14.
 */
namespace Gartetix.GartetixX.Data
{
    public enum ProtocollRadialType
    {
        None = 0,
        Default_Header,
        Default_CoreData,
        Default_Participants,
        Default_Textblock,
        Default_Textblock_OnCover,
        Default_Textblock_BeforeItems,
        Default_Textblock_EndOfReport,
        Default_Chapter,
        Default_ReportItemHeader,
        Default_ReportItem,
        Default_ReportItemInvolved,
        Default_ReportItemImageAndAttachment,
        Default_Footer,
        CoreData_Involved
    }
}
