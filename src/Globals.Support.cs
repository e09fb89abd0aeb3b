/*
 * Declares shared enumerations for the data layer: setting choices, UI modes, rights and toolbar
 * image keys. Members without an explicit value count up from zero in listed order, so the first
 * member is what an unset field, default(T) or a stored zero becomes. Many members carry a
 * LocalEnumDescription key, a plain string that often differs from the member name. Some enums
 * give extra names to an existing value; these aliases share its number, so the value cannot show
 * which name was used.
 */
using System;
using System.Windows.Forms;

namespace Gartetix.GartetixX.Data
{
    #region ApplicationMode

    /// <summary>
    /// Light is 0, so an unset mode reads as Light; Premium is 1 and Custom is 2.
    /// </summary>
    public enum ApplicationMode
    {
        Light,
        Premium,
        Custom
    }

    #endregion

    #region CopyProjectDataMode

    public enum CopyProjectDataMode
    {
        CopyAll,
        CopyWithoutProjectPartners,
        UserSelect
    }

    #endregion

    #region AddressPrintSorting

    public enum AddressPrintSorting
    {
        [LocalEnumDescription("Default")]
        Default,
        [LocalEnumDescription("BySortingNumbers")]
        BySortingNumbers
    }

    #endregion

    #region Alignment

    /// <summary>
    /// Numbering starts at 1, so default(Alignment) is 0, which matches no member; Enum.IsDefined
    /// returns false for it, and a switch over these members reaches only its default branch.
    /// </summary>
    public enum Alignment
    {
        [LocalEnumDescription("AlignLeft")]
        Left = 1,
        [LocalEnumDescription("AlignMiddle")]
        Middle = 2,
        [LocalEnumDescription("AlignRight")]
        Right = 3,
        [LocalEnumDescription("AlignJustify")]
        Justify = 4
    }

    #endregion

    #region AgendaNameSuggestion

    public enum AgendaNameSuggestion
    {
        [LocalEnumDescription("AgendaSuggestionAgenda")]
        Agenda,
        [LocalEnumDescription("AgendaSuggestionInvitation")]
        Invitation,
        [LocalEnumDescription("AgendaSuggestionTraktanden")]
        Traktanden,
        [LocalEnumDescription("AgendaSuggestionTODO")]
        ToDo
    }

    #endregion

    #region ApplicationSpecialLaunchMode

    /// <summary>
    /// None is 0, so a normal launch needs no value to be set; DatabaseInitiation is 1.
    /// </summary>
    public enum ApplicationSpecialLaunchMode
    {
        None,
        DatabaseInitiation
    }

    #endregion

    #region AfterPrintAction

    /// <summary>
    /// NoAction is 0 and thus the default; the thirteen other members count up from 1 in listed
    /// order, so inserting one in the middle changes the number of every later member wherever
    /// these values are kept as integers.
    /// </summary>
    public enum AfterPrintAction 
    { 
        NoAction,
        OpenStoredDocDialogForReport, 
        OpenStoredDocDialogForCollectionReport,
        OpenStoredDocDialogForCollectionAgenda,
        OpenStoredDocDialogForReportAgenda,
        OpenStoredDocDialogForProjectAddresses,
        OpenStoredDocDialogForCentralAddresses,
        OpenStoredDocDialogForProjectReporting, 
        OpenStoredDocDialogForGlobalReporting, 
        OpenStoredDocDialogForPreparedReport,
        OpenStoredDocDialogForTaskList, 
        OpenStoredDocDialogForProjectAddressExport, 
        OpenStoredDocDialogForCentralAddressExport, 
        OpenStoredDocDialogForCockpitCalendar
    };

    #endregion

    #region AddressPanelModes

    public enum AddressPanelModes
    {
        CentralMode,
        ProjectShowingCentralAB, 
        ProjectWithoutEmployeeGroups, 
        ProjectFullMode,
        ProtocolMode
    }

    #endregion

    #region CollectionType

    /// <summary>
    /// None is the last member with value 3, so default(CollectionType) is FotoDok (0), not None;
    /// meaning no collection takes an explicit None. FotoDok carries the key FotoDoc, spelled
    /// differently.
    /// </summary>
    public enum CollectionType
    {
        [LocalEnumDescription("FotoDoc")]
        FotoDok,
        [LocalEnumDescription("Maengel")]
        Maengel,
        [LocalEnumDescription("Reports")]
        Reports,
        [LocalEnumDescription("None")]
        None
    }

    #endregion

    #region AttachmentType

    /// <summary>
    /// AttachToEmail is 0, so an unset value means attach to the email rather than DoNotSend (2).
    /// </summary>
    public enum  AttachmentType 
    {
        AttachToEmail, 
        MixIntoPdf, 
        DoNotSend 
    }

    #endregion

    #region CockpitMainTab

    /// <summary>
    /// Hide is 0 and thus the default; the tabs run from Scheduler at 1 to Reporting at 7.
    /// </summary>
    public enum CockpitMainTab
    { 
        Hide, 
        Scheduler, 
        ManageTasks, 
        Communication, 
        Projects, 
        ManageMyself, 
        Charts, 
        Reporting 
    };

    #endregion

    #region DatabaseType

    public enum BBDatabaseType
    {
        MSSQL,
        Access
    }

    #endregion

    #region ChainPositionRelation

    /// <summary>
    /// Path Item Position Relation
    /// </summary>
    public enum ChainPositionRelation
    {
        /// <summary>
        /// Values run from Root 0 to Last 4 in listed order, so comparing two members with &lt; or
        /// &gt; compares their positions in this list.
        /// </summary>
        Root,
        Previous,
        Current,
        Next,
        Last
    }

    #endregion

    #region AttributeInheritance

    /// <summary>
    /// The attribute only records the number 2, FromContainer, as metadata for code that reads it;
    /// default(AttributeInheritance) and any unset field are still 0, None.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute(2)]
    public enum AttributeInheritance
    {
        [LocalEnumDescription("Inheritance_None")]
        None = 0, 
        [LocalEnumDescription("Inheritance_FromProject")]
        FromProject = 1, 
        [LocalEnumDescription("Inheritance_FromContainer")]
        FromContainer = 2, 
        [LocalEnumDescription("Inheritance_FromParent")]
        FromParent = 3,
        [LocalEnumDescription("Inheritance_FromPredecessor")]
        FromPredecessor = 4
    };

    #endregion

    #region AttributeProjectInheritance

    /// <summary>
    /// Records 1, ProjectToCollection, as metadata in the same way; the language default of this
    /// type stays None (0).
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute(1)]
    public enum AttributeProjectInheritance
    {
        [LocalEnumDescription("Inheritance_None")]
        None = 0, 
        [LocalEnumDescription("Inheritance_ProjectToCollection")]
        ProjectToCollection = 1, 
        [LocalEnumDescription("Inheritance_FolderToCollection")]
        FolderToCollection = 2
    };

    #endregion

    #region AttributeValueCollectionType

    /// <summary>
    /// Members run from Folder 0 to TaskItem 13; Item is declared last but takes Folder's value 0,
    /// so it adds no new number and has no description key.
    /// </summary>
    public enum AttributeValueCollectionType
    {
        [LocalEnumDescription("Folder")]
        Folder, 
        [LocalEnumDescription("Project")]
        Project, 
        [LocalEnumDescription("Image")]
        Image, 
        [LocalEnumDescription("Plan")]
        Plan,
        [LocalEnumDescription("ReportCollection")]
        ReportCollection, 
        [LocalEnumDescription("ImageCollection")]
        ImageCollection, 
        [LocalEnumDescription("PlanCollection")]
        PlanCollection,
        [LocalEnumDescription("Company")]
        Company,
        [LocalEnumDescription("Employee")]
        Employee,
        [LocalEnumDescription("QRCode")]
        QRCode,
        [LocalEnumDescription("Report")]
        Report,
        [LocalEnumDescription("ReportItem")]
        ReportItem,
        [LocalEnumDescription("Marker")]
        Marker,
        [LocalEnumDescription("TaskItem")]
        TaskItem,
        // Weiterer Name für Folder, wie er in Teilen des Codes verwendet wird (gleicher Wert)
        Item = Folder
    };

    #endregion

    #region AttributeDataType

    /// <summary>
    /// The distinct types run from FixedList 0 to Incremental 10, for example String 2, Int64 4,
    /// DateTime 7 and Rtf 8; every name after Incremental is an alias of 0, so ToString on 0 may
    /// return any of them and code should compare values, not names.
    /// </summary>
    public enum AttributeDataType
    {
        [LocalEnumDescription("DataTypeFixedList")]
        FixedList,
        [LocalEnumDescription("DataTypeEditableList")]
        EditableList,
        [LocalEnumDescription("DataTypeString")]
        String,
        [LocalEnumDescription("DataTypeMemo")]
        Memo, 
        [LocalEnumDescription("DataTypeInt64")]
        Int64,
        [LocalEnumDescription("DataTypeFloat")]
        Float, 
        [LocalEnumDescription("DataTypeBoolean")]
        Boolean,
        [LocalEnumDescription("DataTypeDateTime")]
        DateTime, 
        [LocalEnumDescription("DataTypeRtf")]
        Rtf,
        [LocalEnumDescription("DataTypePair")]
        Pair,
        [LocalEnumDescription("DataTypeIncremental")]
        Incremental,
        // Weitere Namen für die feste Liste, wie sie in Teilen des Codes verwendet werden (gleicher Wert)
        List = FixedList,
        StaticList = FixedList,
        DropDownList = FixedList,
        MultipleChoice_One = FixedList,
        Standard = FixedList,
        /// <summary>
        /// None, Undefined and Unknown equal FixedList too, so a test against any of them is also
        /// true for every fixed list, and an unset value reads as FixedList.
        /// </summary>
        None = FixedList,
        Undefined = FixedList,
        Unknown = FixedList
    }

    #endregion

    #region AttributeComplexOrFlat

    public enum AttributeComplexOrFlat
    {
        Complex, 
        Flat, 
        Both
    }

    #endregion

    #region CurrentReportMainMode

    public enum CurrentReportMainMode 
    {
        ReportMain, 
        ReportItemEditor, 
        ParticipantMailingEditor
    }

    #endregion

    #region Comparision

    /// <summary>
    /// Values are 0, 1 and 2, not the -1, 0 and 1 that CompareTo returns, so casting a CompareTo
    /// result directly gives no member for -1 and Smaller for 0.
    /// </summary>
    public enum Comparision 
    { 
        Smaller, 
        Same, 
        Larger 
    }

    #endregion

    #region CopyConfirmSelectedOptions

    public enum CopyConfirmSelectedOptions { CopyAttributes, CopyCompanyContactData, CopyFunctions }

    #endregion

    #region CompanyInProject

    public enum CompanyInProject { No, WithNoOrSomeEmployees, WithAllEmployees }

    #endregion

    #region AlwaysNeverAskeverytime

    /// <summary>
    /// NotSetYet is 0, so a setting never chosen stays apart from AskEverytime (1), Always (2) and
    /// Never (3).
    /// </summary>
    public enum AlwaysNeverAskeverytime
    {
        [LocalEnumDescription("Enum_NotSetYet")]
        NotSetYet,
        [LocalEnumDescription("Enum_AskEverytime")]
        AskEverytime, 
        [LocalEnumDescription("Enum_Always")]
        Always, 
        [LocalEnumDescription("Enum_Never")]
        Never
    }

    #endregion

    #region AlwaysNeverReportItemDefined

    /// <summary>
    /// Same layout as above, with AsDefinedInReportItem at 1 where AskEverytime was; Always is 2
    /// and Never 3.
    /// </summary>
    public enum AlwaysNeverReportItemDefined
    {
        [LocalEnumDescription("Enum_NotSetYet")]
        NotSetYet, 
        [LocalEnumDescription("Enum_AsDefinedInReportItem")]
        AsDefinedInReportItem,
        [LocalEnumDescription("Enum_Always")]
        Always, 
        [LocalEnumDescription("Enum_Never")]
        Never
    }

    #endregion

    #region ContentRadioButtonSelectedIndex

    public enum ContentRadioButtonSelectedIndex { PerInvolved, AllSelected }

    #endregion

    #region BasicProjectRight

    /// <summary>
    /// Values run 0 to 5 without the Flags attribute, so rights cannot be combined with |: IsOwner
    /// (1) | IsEntityAdmin (2) gives 3, which is AllowRead.
    /// </summary>
    public enum BasicProjectRight { None, IsOwner, IsEntityAdmin, AllowRead, AllowEdit, AllowContentCreation }

    #endregion

    #region CentralRight

    /// <summary>
    /// There is no None member; IsRightsAdmin is 0, so default(CentralRight) is IsRightsAdmin, and
    /// values 0 to 6 are plain numbers, not bit flags.
    /// </summary>
    public enum CentralRight
    {
        IsRightsAdmin,
        CreateProjects, 
        DeleteProjects, 
        ModifyLayout, 
        AssignLayout, 
        CentralAddressbook, 
        IsCollab
    }

    #endregion

    #region ChapterLinePrintSetting

    public enum ChapterLinePrintSetting { DoNotPrint, PrintAboveChapter, PrintBelowChapter }

    #endregion

    #region Action_ProtocollView_AddMenu

    public enum Action_ProtocollView_AddMenu { Nothing, AddItemToChapter, AddSubItemToItem, LoadItem, ImportItem, CreateFromTask }

    #endregion

    #region AgendaType

    /// <summary>
    /// Default is the only named value and, being 0, also equals default(AgendaType).
    /// </summary>
    public enum AgendaType
    {
        Default
    };

    #endregion

    #region CoorSyncID

    /// <summary>
    /// Member names are lower case, so ToString yields fachnummer or promanid while the description
    /// keys are FachNummer and GartetixID; fachnummer is 0 and the default.
    /// </summary>
    public enum CoorSyncID
    {
        [LocalEnumDescription("FachNummer")]
        fachnummer,
        [LocalEnumDescription("GartetixID")]
        promanid
    }

    #endregion

    #region BarItemImage

    /// <summary>
    /// None is 0 and thus the default; the other members count up by one in listed order, so
    /// inserting or removing a member changes the number of every member after it.
    /// </summary>
    public enum BarItemImage
    {
        None,
        Locked,
        Unlocked,
        DisplayName_Involved,
        DisplayName_Image,
        Involveds,
        Reload,
        Revert,
        Delete,
        Responsible,
        PostAppointment,
        DateAppointments,
        DateStrikethrough,
        DisplayNameSetting,
        ChangeChapter,
        History,
        HistoryExpand,
        HistoryCollapse,
        HistoryHideNotToBePrinted,
        HistoryShowNotToBePrinted,
        HistoryEditVisibility,
        ImageManager,
        ImageEditor,
        ImageLayout,
        ImageLayout_Textsize,
        ImageLayout_Span,
        ImageLayout_Full,
        ImageLayout_MultiRow2,
        ImageLayout_MultiRow4,
        ImageLayout_Thumbnail,
        ShowImage,
        DoNotPrintImage,
        SwitchImagePosition,
        ImageGallery,
        AddReportItemInChapter,
        EditElementAttributes,
        AddNewItem,
        AddSimple,
        AddSubItem,
        AddImportItem,
        AddLoadItem,
        AddItemFromTask,
        DeleteReportItem,
        Clipboard,
        ClipboardCopyPlain,
        ClipboardCopyRichText,
        ClipboardCopyPlainHistoric,
        ClipboardCopyRichTextHistoric,
        ClipboardCopyFromHistory,
        ClipboardPaste,
        FileSystemPaste,
        HistoryCollapseAll,
        HistoryExpandAll,
        HideAllElements,
        ShowAllElements,
        ManageReport,
        ManageTextblockTemplates,
        ReportStatus,
        EditShort,
        EditReportItem,
        EditContent,
        EditFreeText,
        EditComment,
        EditStatus,
        ResetStatusDisplayText,
        LinkedTask,
        TaskIsLinked,
        TaskIsUnlinked,
        CreateLink,
        RemoveLink,
        OpenTask,
        AddPersons,
        ToggleForAllParticipants,
        ToggleAllPresent,
        ToggleAllPartiallyPresent,
        ToggleAllExcused,
        ToggleAllReceivesMail,
        ToggleAllStdDistributor,
        ToggleAllInvitation,
        SetPresentTime,
        SortParticipantsByProjectPartners,
        SortParticipantsByLastReport,
        SortParticipantsByAlphabetAsc,
        SortParticipantsByAlphabetDesc,
        SortParticipantsByManual,
        Sorting,
        NextMeetingSubject,
        NextMeetingSchedule,
        NextMeetingPlace,
        NextMeetingCompany,
        NextMeetingPosition,
        NextMeetingPositionTop,
        NextMeetingPositionBottom,
        NextMeetingPositionNoPrint,
        EntityComment,
        CommentsOverview,
        CommentsOverviewWithUnread,
        UnreadComments,
        GoToComment,
        CommentsMarkAsUnread,
        ItemLogs,
        ItemSorting
    }

    #endregion

}
