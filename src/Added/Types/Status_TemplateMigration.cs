// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Enum der Status für die Migration der Standard-Vorlagen (ausgewertet in ControllerErrorHandling.CheckForTemplateMigrationStatus).
    /// </summary>
    public enum Status_TemplateMigration
    {
        NoErrors = 0,
        DefaultMissing_TemplateReportItemChains = 1,
        DefaultMissing_TemplateChapters = 2,
        DefaultMissing_TemplateParticipants = 3,
        DefaultMissing_TemplateReportCoreData = 4,
        NoTemplates_ReportItemChains = 5,
        NoTemplates_Chapters = 6,
        NoTemplates_Participants = 7,
        NoTemplates_ReportCoreData = 8
    }
}
