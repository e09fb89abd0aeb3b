/*
 * Action codes that say what to do with a protocol element: redraw and caching steps, structure
 * and comment checks, requests to draw a single control, requests to open forms, save operations,
 * clipboard handling, structure changes, dialog requests and focusing. Members are grouped into
 * numeric blocks by kind, each with an explicit number, and the blocks leave gaps between them.
 * Because every value is written out, adding a member never shifts another, but C# accepts a
 * repeated number silently and would make two names equal, so a new number must be checked against
 * all blocks.
 */
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Reserve ranges:
    /// 
    /// 101 - 150
    /// 151 - 200
    /// 
    /// For 'Redraw_Control' and 'Save_Control' messages 
    /// 
    /// </summary>
    public enum ProtocolElementAction
    {
        /// <summary>
        /// Zero, so an unset ProtocolElementAction field reads as None.
        /// </summary>
        None                                = 0,

        /// <summary>
        /// Values 1 to 14 form the general block for redraw, removal, reload, refresh, notification
        /// and history visibility, with no gaps; the next value used is 25.
        /// </summary>
        RedrawAndCache                      = 1,
        CleanUpAfterRedraw                  = 2,
        NewItemAdded                        = 3,

        RemoveElement                       = 4,
        RemoveReportItemAndChilds           = 5,

        ReloadProtocolStructure             = 6,
        UnlockProtocol                      = 7,

        RefreshChilds                       = 8,
        RefreshAndRedrawItemSet             = 9,

        ShowNotification                    = 10,

        HistoryShowHideNotToBePrinted       = 11,
        SetHistoryExpandInfo                = 12,
        SetElementVisibility                = 13,

        HistoryShowNotToBePrinted           = 14,
       
        #region Sonderbehandlung Drag & Drop von Reports im Report-Manager
        /// <summary>
        /// CheckChapterVisibility at 25 and CheckChapterPrintableContent at 26 each sit in their
        /// own region and are the only members between 15 and 49.
        /// </summary>
        CheckChapterVisibility              = 25,
        #endregion Sonderbehandlung

        #region Sonderbehandlung ausgedruckte Kapitel im Report-Manager (nur wenn Option "Dieses Kapitel als Info-Eintrag anzeigen" an ist)
        CheckChapterPrintableContent        = 26,
        #endregion Sonderbehandlung

        /// <summary>
        /// The check actions form their own block at 50 to 52; numbers 53 to 74 are free.
        /// </summary>
        CheckCacheRelevancy                 = 50,
        CheckProtocolStructure              = 51,
        CheckChapterStructure               = 52,

        /// <summary>
        /// Unread-comment actions use 75 to 77: one check, one add and one remove.
        /// </summary>
        CheckForUnreadComments              = 75,
        AddElementToUnreadComments          = 76,
        RemoveElementFromUnreadComments     = 77,

        #region Redraw

        /// <summary>
        /// Every RequestControl_ member lies between 101 and 197, inside the reserve ranges in the
        /// summary, grouped as 101–104, 151–152, 161–175, 181–194 and 195–197 under their section
        /// comments.
        /// </summary>
        RequestControl_ReportItemInvolvedEntity = 101, //201#1#0#1 (=moderator/2=all)
        RequestControl_ReportItemImage          = 102, //2#2#0
        RequestControl_ReportItemDocument       = 103, //2#3#0
        RequestControl_CoreDataInvolved         = 104, //2#1#150#0#0

        // Allgemeine Bereich (151-200)
        RequestControl_Short                    = 151, //15#1
        RequestControl_ElementAttributes        = 152, //15#2

        // Bereich von eigentlichen Controls (200+)
        RequestControl_ReportItemContent        = 161, //2#1#0
        RequestControl_ReportItemFreeText       = 162, //,2#1#30#0
        RequestControl_ReportItemInternalNote   = 163, //2#1#100#0
        RequestControl_ReportItemStatus         = 164, //2#1#50#0
        RequestControl_ReportItemInvolvedDisplayNameSetting = 165, //2#1#2#0
        RequestControl_ReportItemInvolvedDateAppointments = 166, //2#1#3#0
        RequestControl_ReportItemChangeChapter = 167, //17#1#0
        RequestControl_ReportItemClipboardCopyHistory = 168,
        /// <summary>
        /// 169 is skipped between ClipboardCopyHistory at 168 and LinkTask at 170.
        /// </summary>
        RequestControl_ReportItemLinkTask       = 170, //16#1#30#0
        RequestControl_ReportItemHistory        = 171, //1#2#30#0 - new Label (und Convert_EntityHistory.OldHistory | .OldHistoryDeleted)
        RequestControl_ReportItemImageName      = 172, //18#2#50#0
        RequestControl_ReportItemAttachmentName = 173, //18#2#50#0
        RequestControl_ReportItemItemLogs       = 174, //17#4#200
        RequestControl_ReportItemImageGallery   = 175, //27#3#200

        // BasisData-Control bereich
        RequestControl_CoreDataSubject                      = 181, //2#1#150#0
        RequestControl_CoreDataMeetingPlace                 = 182, //2#1#150#0
        RequestControl_CoreDataOutgoingMailCode             = 183, //2#1#50#0
        RequestControl_CoreDataAuthorSign                   = 184, //2#1#50#0
        RequestControl_CoreDataCreationDate                 = 185, //2#1#0
        RequestControl_CoreDataMeetingSchedule_Date         = 186, //2#1#0
        RequestControl_CoreDataMeetingSchedule_FromTime     = 187, //2#1#0
        RequestControl_CoreDataMeetingSchedule_TillTime     = 188, //2#1#0
        RequestControl_CoreDataReportStatus                 = 189, //601#1#10
        /// <summary>
        /// 190 is unused; the next-meeting group starts at 191, right after ReportStatus at 189.
        /// </summary>
        RequestControl_CoreDataNextMeetingSubject           = 191, //2#1#150
        RequestControl_CoreDataNextMeetingPlace             = 192, //2#1#50
        RequestControl_CoreDataNextMeetingSchedule_Date     = 193, //2#1#0
        RequestControl_CoreDataNextMeetingCompany           = 194, //2#1#50#0

        // Participants control bereich
        RequestControl_ParticipantsSorting                  = 195, //3#1#0
        RequestControl_ParticipantsPresentFrom              = 196, //2#1#0
        RequestControl_ParticipantsPresentTill              = 197, //2#1#0
        #endregion Redraw

        #region Forms
        /// <summary>
        /// Form requests take 201 to 210 and then 240 and 245; 205 is not used.
        /// </summary>
        RequestForm_ImageViewer             = 201,
        RequestForm_AttachmentViewer        = 202,
        RequestForm_ReportItemImageEditor   = 203,
        RequestForm_LoadReportItems         = 204,
        RequestForm_ImportReportItems       = 206,
        RequestForm_NewItemFromTask         = 207,
        RequestForm_TaskControl             = 208,
        RequestForm_CommentOverView         = 209,
        RequestForm_CoreDataDocumentNumber  = 210,

        RequestForm_EntityComment           = 240,
        RequestForm_FileSystem_Paste        = 245,
        #endregion Forms

        #region Save
        /// <summary>
        /// Save_Short, Save_ReportItemContent, Save_ReportItemFreeText and
        /// Save_ReportItemInternalNote are exactly 100 above their RequestControl_ counterparts
        /// (151 to 251, 161 to 261, 162 to 262, 163 to 263). Other save codes do not keep that
        /// offset; for example Save_ReportItemStatus is 266 while RequestControl_ReportItemStatus
        /// is 164, so a save code cannot be derived from a request code by adding 100.
        /// </summary>
        Save_Short                                  = 251, //15#1
        Save_ImagesFromFile                         = 252, //1#2#1
        Save_ModifiedImages                         = 253, //1#2#1
        Save_DeleteImages                           = 254,
        Save_AttachmentFromFile                     = 255, //0#2#0
        Save_DeleteAttachments                      = 256,
        Save_AttributeValues                        = 257, //1#2#7
        Save_LinkTask                               = 258, //0#1#160#0
        /// <summary>
        /// The first save block ends here at 259; 260 is unused, and report-item saves begin at
        /// 261.
        /// </summary>
        Save_EntityComments                         = 259, //30#0

        Save_ReportItemContent                      = 261, //2#1#0
        Save_ReportItemFreeText                     = 262, //0#1#30
        Save_ReportItemInternalNote                 = 263, //9#1#200

        /// <summary>
        /// The two print toggles take 264 and 265, so the status save sits at 266 rather than 264.
        /// </summary>
        Save_ReportItemToggleDoNotPrintWholeItem    = 264,
        Save_ReportItemToggleDoNotPrintHistory      = 265,

        Save_ReportItemStatus                       = 266, //0#1#50#0
        Save_ReportItemChapterChange                = 267, //0#1#0
        Save_ReportItemAddInvolved                  = 268, //2#1#0
        Save_ReportItemDayFormat                    = 269, //0#1#0, 0#2#0, 0#3#0
        Save_ReportItemExpandHistory                = 270, //2#3#1 - history added (WSD)
        Save_ReportItemCollapseHistory              = 271, //2#4#1 - history changed (WSD)
        Save_ReportItemSetExpandedHistory           = 272, //2#3#1

        Save_ReportItemImageDoNotPrint              = 273, //2#4#1
        
        /// <summary>
        /// Image position and layout switches take 274 and 275, between the image print toggle at
        /// 273 and the sub-item save at 276.
        /// </summary>
        Save_ReportItemImageSwitchPosition          = 274, //3#2#1
        Save_ReportItemImageSwitchLayout            = 275, //3#4#1
        
        Save_ReportItemNewSubItem                   = 276, //255#

        Save_ReportItemDelete                       = 277, //271#270#269#268#100#5#2#1#0
        Save_ReportItemImageName                    = 278, //1#2#6
        Save_ReportItemAttachmentName               = 279, //0#2#7
        Save_ReportItemLinkUnlinkTask               = 280,
        Save_ReportItemReadComments                 = 281,

        /// <summary>
        /// Reset, completion and historic visibilities continue the item block at 282 to 284, after
        /// the comment-read save at 281.
        /// </summary>
        Save_ReportItemResetStatusDisplayText       = 282, //271#269#268#1#0
        Save_ReportItemCompleteEntry                = 283, //META_LastVersionDate
        Save_ReportItemHistoricVisibilities         = 284,

        /// <summary>
        /// Involved-person saves use 290 to 292, and Save_NewItemInChapter stands alone at 295.
        /// </summary>
        Save_InvolvedBaseInformation                = 290, //2#1#0
        Save_InvolvedDateStrikethrough              = 291,
        Save_InvolvedDisplayNameSetting             = 292, //2#1#2

        Save_NewItemInChapter                       = 295,

        #region ParticipantsList -> participant related values
        /// <summary>
        /// Participant saves run from 300 to 312, with 308 and 309 unused.
        /// </summary>
        Save_ParticipantsList                       = 300, //3#1#0
        Save_ParticipantDelete                      = 301,
        Save_ParticipantTogglePresent               = 302, //306#307#308#309#310#311#350#351#352#353#0
        Save_ParticipantTogglePartiallyPresent      = 303, //306#307#308#309#310#311#350#351#352#353#0
        Save_ParticipantToggleReceivesMail          = 304, //306#307#308#309#310#311#350#351#352#353#0
        Save_ParticipantToggleStandardDistributor   = 305, //306#350#351#0
        Save_ParticipantToggleExcused               = 306,
        Save_ParticipantToggleInvitation            = 307,
        Save_ParticipantAddAllInvolved              = 310, 
        Save_ParticipantSortingBy                   = 311, //3#1#0
        Save_ParticipantPresentFromTill             = 312, //330#331
        #endregion

        #region Core data values
        /// <summary>
        /// Core-data saves use 351 to 363 for the current meeting and 371 to 375 for the next one;
        /// 364 to 370 are free.
        /// </summary>
        Save_CoreDataSubject                        = 351, //2#1#150#0
        Save_CoreDataMeetingPlace                   = 352, //2#1#150#0
        Save_CoreDataOutgoingMailCode               = 353, //2#1#50#0
        Save_CoreDataAuthorSign                     = 354, //2#1#50#0
        Save_CoreDataCreationDate                   = 355, //2#1#0
        Save_CoreDataMeetingSchedule                = 356, //2#1#0
        Save_CoreDataMeetingLeader                  = 357, //EintragsBeteiligterDaten
        Save_CoreDataMeetingAuthor                  = 358, //EintragsBeteiligterDaten
        Save_CoreDataMeetingCompanyAndPlace         = 359,
        Save_CoreDataDocumentNumber                 = 360, //2#1#50#0
        Save_CoreDataRemoveMeetingLeader            = 361,
        Save_CoreDataRemoveAuthor                   = 362,
        Save_CoreDataReportStatus                   = 363, //601#1#10#1#0#0

        Save_CoreDataNextMeetingSubject             = 371, //2#1#150#0
        Save_CoreDataNextMeetingPlace               = 372, //2#1#50#0
        Save_CoreDataNextMeetingSchedule            = 373, //2#1#0
        Save_CoreDataNextMeetingCompany             = 374, //2#1#50#0
        Save_CoreDataNextMeetingPosition            = 375, //2#1#50#0
        #endregion

        #region Other
        /// <summary>
        /// Nested inside the Save region although it is filed under Other; its number 376 follows
        /// directly after the core-data block.
        /// </summary>
        HandleDeferredAndResubmission               = 376,
        #endregion Other

        #region Clipboard
        /// <summary>
        /// The clipboard actions 381 to 383 are also nested in the Save region, which closes right
        /// after them.
        /// </summary>
        Clipboard_CopyPlainText                     = 381,
        Clipboard_CopyRichText                      = 382,
        Clipboard_Paste                             = 383,
        #endregion Clipboard

        #endregion Save

        #region Structure Change
        /// <summary>
        /// Structure changes start a new block at 501, well apart from every save code.
        /// </summary>
        StructureChange_ChapterChanged      = 501,
        #endregion Structure Change

        #region Request
        /// <summary>
        /// Dialog and tab requests start at 1000; 1009 and 1010 are unused, and the agenda-tab pair
        /// takes 1011 and 1012.
        /// </summary>
        Request_ProtocolRefresh         = 1000,

        Request_PrintDialog             = 1001,
        Request_PrepareMeetingDialog    = 1002,
        Request_EmailDialog             = 1003,
        Request_StoredDocumentsDialog   = 1004,

        Request_ManageChapterDialog     = 1005,
        Request_ManageReportDialog      = 1006,
        Request_ManageTextblockTemplateDialog = 1007,
        
        Request_ManageItemSorting       = 1008,

        Request_CurrentAgendaTab        = 1011, // PrepareToPrint
        Request_NextAgendaTab           = 1012, 
        #endregion Request

        /// <summary>
        /// Focus a control of an element
        /// </summary>
        FocusElement = 1101,
    }
}
