/*
 * Dialog and control kinds an editor can open, and the document kinds they apply to.
 * DialogControlType is numbered implicitly, so None is 0 and the value of an unset field.
 */
namespace Gartetix.GartetixX.Data
{
    public enum DialogControlType
    {
        None,
        ButtonClick,
        FileDialog,
        TextEdit,
        DateEdit,
        DateAndTimeRange,
        RichTextDialog,
        ReportItemStatusDialog,
        ChapterDialog,
        InvolvedPopUp,
        ImageAndAttachmentPopup,
        InvolvedDateAppointments,
        InvolvedDisplayNameSetting,
        AttributeControl,
        CopyHistoricContent,
        TaskSelectDialog,
        ReportStatusDialog,
        SortingGrid,
        Address,
        ImageGallery,
        EntityCommentControl,
        ItemHistory,
        Container
    }
    /// <summary>
    /// Numbering starts at 1, so 0 is no named document type; each member carries a
    /// LocalEnumDescription key.
    /// </summary>
    public enum DocumentType
    {
        [LocalEnumDescription("ReportItem")]
        ReportItem = 1,
        [LocalEnumDescription("Report")]
        Report = 2,
        [LocalEnumDescription("Task")]
        TaskItem = 3,
        [LocalEnumDescription("Comment")]
        Comment = 4
    }
}
