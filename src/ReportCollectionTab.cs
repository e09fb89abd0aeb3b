
/*
 * Identifies the tabs of the report collection settings, numbered explicitly from 0 to 26 without
 * gaps; blank lines split them into a global group and groups that each start with a Tree member.
 */
namespace Gartetix.GartetixX.Data
{
    public enum ReportCollectionTab
    {
        RCM0_Global_CollectionSettings = 0,
        RCM1_Global_Common = 1,
        RCM2_Global_Document = 2,
        RCM3_Global_Header = 3,
        RCM4_Global_Footer = 4,
        RCM5_Global_Center = 5,

        /// <summary>
        /// The RCMn prefixes restart in each group, so RCM1 appears several times; only the
        /// explicit value tells the members apart.
        /// </summary>
        RCM1_CoverPage_Tree = 6,
        RCM1_Cover_Common = 7,
        RCM2_Cover_ParticipantMailing = 8,

        RCM2_ReportContent_Tree = 9,
        RCM1_Content_Common = 10,
        RCM2_Content_Chapter = 11,
        RCM3_Content_TextblocksNextMeeting = 12,
        RCM4_Content_ReportStatus = 13,

        RCM3_ReportItem_Tree = 14,
        RCM1_ReportItem_Common = 15,
        RCM2_ReportItem_Involved = 16,
        RCM3_ReportItem_PrintingConfig = 17,
        RCM4_ReportItem_ScheduleColors = 18,
        RCM5_ReportItem_Status = 19,
        RCM6_ReportItem_TemplateFont = 20,
        RCM4_Mailing = 21,
        RCM1_Mailing_Textblocks = 22,
        RCM2_Agenda_Mailing_Textblocks = 23,
        RCM3_Agenda_Textblocks = 24,

        RCM5_Templates = 25,
        RCM1_Templates_Common = 26,
    }
}
