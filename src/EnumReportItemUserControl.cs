/*
 * Diagnostic kinds, fold panel controls and panels, external sync kinds and genders.
 * FoldPanelControlType names each clickable or editable spot of a panel, grouped by comments into
 * core data, history, report item, involved, images, attachments, chapter, participants, text
 * block and next meeting. No enum here sets explicit values except through aliases, so each number
 * comes from member position, and inserting or moving a member shifts every later value.
 */
using System;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Default is 0, followed by Report, Agenda and NextAgenda as 1 to 3.
    /// </summary>
    public enum DiagnosticType
    {
        Default,
        Report,
        Agenda,
        NextAgenda
    }
    /// <summary>
    /// Values run in declaration order from DeleteButton 0 to Reset 107; for example NoneVisible is
    /// 1, CoreData_WholePanel is 22 and TextBlockArea_TextBlock is 93.
    /// </summary>
    public enum FoldPanelControlType
    {
        //simple
        DeleteButton,
        NoneVisible,

        //Core Data aka Report
        CoreData_CreationDate,
        CoreData_MeetingCompany,
        CoreData_MeetingLeader,
        CoreData_MeetingAuthor,
        CoreData_MeetingSchedule,
        CoreData_MeetingTimeFrom,
        CoreData_MeetingTimeTill,
        CoreData_ReportSubject,
        CoreData_ReportAuthorSign,
        CoreData_MeetingPlaceAndDropZone,
        //Core Data Drop zones
        CoreData_Meeting_CompanyDropZone,
        CoreData_MeetingLeaderDropZone,
        CoreData_AuthorDropZone,
        CoreData_RemoveAuthor,
        CoreData_RemoveMeetingLeader,
        CoreData_EditDocumentNumber,
        CoreData_EditProject,
        CoreData_ReportStatus,
        CoreData_OutgoingMailCode,

        CoreData_AttributeControl,

        CoreData_WholePanel,

        //ReportItem History
        ReportItem_History_ExpandButton,
        ReportItem_History_CollapseButton,
        ReportItem_History_ExpandHidden,
        ReportItem_History_CollapseHidden,
        ReportItem_History_HideNotToBePrinted,
        ReportItem_History_HideNotToBePrintedHidden,

        // ReportItem
        ReportItem_Short,
        ReportItem_Status,
        ReportItem_StatusDate,
        ReportItem_RtfContent,
        ReportItem_RtfFreeText,
        ReportItem_RtfInternalNote,
        ReportItem_ShowCalendarWeeks,

        //Involved
        ReportItem_AddInvolvedDropZone,
        ReportItem_AddInvolvedButton,
        ReportItem_InvolvedDates,
        ReportItem_InvolvedDueDateToBe,
        ReportItem_InvolvedDueDateActual,
        ReportItem_InvolvedBeginDateToBe,
        ReportItem_InvolvedBeginDateActual,
        ReportItem_InvolvedDisplayName,
        ReportItem_DeleteInvolved,
        ReportItem_InvolvedDateStrikethrough,
        ReportItem_SetInvolvedAsResponsible,
        ReportItem_SetInvolvedIsPostAppointment,
        ReportItem_InvolvedName,
        ReportItem_InvolvedSimplifiedButton,
        /// <summary>
        /// InvolvedRow and HistoricInvolvedRow are 50 and 51 and close the involved block that
        /// starts with ReportItem_AddInvolvedDropZone at 36.
        /// </summary>
        ReportItem_InvolvedRow,
        ReportItem_HistoricInvolvedRow,

        //ReportItem Images
        ReportItem_DropZoneImageBefore,
        ReportItem_DropZoneImageAfter,

        //ReportItem Attachements
        ReportItem_DropZoneDocument,
        ReportItem_ImageText,
        ReportItem_Image,
        ReportItem_ReportItemImageId,
        ReportItem_ReportItemHistoricImageId,
        ReportItem_DeleteImage,
        ReportItem_EditImage,
        ReportItem_OpenImageOverview,
        ReportItem_SwitchImagePosition,

        //ReportItem Images
        ReportItem_DoNotPrintImageByHistory,
        ReportItem_CompleteHistory,
        ReportItem_PreviewImage,

        //ReportItem Attachements
        ReportItem_DeleteDocument,
        ReportItem_OpenDocumentLink,

        //Whole ReportItem
        ReportItem_DoNotPrintWholeItem,
        ReportItem_DoNotPrintByHistory,
        ReportItem_ChangeChapter,

        //Extra buttons 
        ReportItem_CopyHistoryTextToClipboard,

        ReportItem_PasteObject,

        ReportItem_WriteComment,

        ReportItem_EstimatedPanelHeight,

        ReportItem_AttributeControl,

        ReportItem_TaskItem,


        ReportItem_Touch_ReportItem,
        ReportItem_Touch_Involved,

        // Chapter
        Chapter_AddItem,
        Chapter_AddItemMenu,

        //Participants
        Participant_AddParticipants,
        Participant_Present,
        Participant_PartiallyPresent,
        Participant_ReceivesMail,
        Participant_AgendaInvitation,
        Participant_Delete,
        Participant_RecurringAppointment,
        Participant_MoveSort,
        Participant_EditEmployeeProjectData,
        Participant_AttendedFrom,
        Participant_AttendedTill,
        Participant_WholePanel,

        // ReportCollectionTextBlockArea
        TextBlockArea_TextBlock,
        
        //NextMeeting
        NextMeeting_Information,
        NextMeeting_Company_DropZone,
        NextMeeting_RemoveCompany,
        NextMeeting_Company_Address,
        NextMeeting_Company_PostalCode,
        NextMeeting_Company_City,
        NextMeeting_Company_CountryCode,
        NextMeeting_Company_Country,
        NextMeeting_MeetingPlaceAndDropZone,
        NextMeeting_MeetingSchedule,
        NextMeeting_MeetingTimeFrom,
        NextMeeting_MeetingTimeTill,
        NextMeeting_ReportSubject,

        /// <summary>
        /// Reset is the last member at 107; members appended after it leave all existing values
        /// unchanged.
        /// </summary>
        Reset,

    }

    /// <summary>
    /// Panel kinds numbered implicitly from Chapter 0, with Unknown last at 5.
    /// </summary>
    public enum FoldPanelType
    {
        Chapter,
        ParticipantsDistributor,
        ReportHeader,
        ReportItem,
        TextBlockArea,
        Unknown
    }


    /// <summary>
    /// None is 0 and the value of an unset field; VCard is 1.
    /// </summary>
    [Serializable]
    public enum ExternalSyncType
    {
        None, VCard
    }

    /// <summary>
    /// The members male to unknown take 0 to 3, and Unknown is a second name for 3, so ToString on
    /// that value may yield either name and Enum.GetValues lists 3 twice.
    /// </summary>
    public enum Gender
    {
        [LocalEnumDescription("Male")]
        male,
        [LocalEnumDescription("Female")]
        female,
        [LocalEnumDescription("Neutral")]
        neutral,
        [LocalEnumDescription("Unknown")]
        unknown,
        // Weiterer Name für unknown, wie er in Teilen des Codes verwendet wird (gleicher Wert)
        Unknown = unknown
    }
}
