// Eigener Support-Code des Projekts, nachgetragen, weil er im ersten Commit fehlte.
namespace Gartetix.GartetixX.Log
{
    /// <summary>
    /// Modul der Anwendung, zu dem ein Eintrag im Arbeitsprotokoll (WorkLogger) gehoert.
    /// </summary>
    public enum WorkLogModule
    {
        Addressbook,
        Agenda,
        Attribute,
        Collection,
        Involved,
        Licence,
        Login,
        Participant,
        Printing,
        Project,
        Report,
        ReportCollection,
        ReportFact,
        ReportImage,
        ReportItem,
        ReportingSetting,
        Rights,
        Setting,
        StoredDocument,
        TaskItem,
        Templates,
        User
    }

    /// <summary>
    /// Art der Benutzeraktion, die ins Arbeitsprotokoll (WorkLogger) geschrieben wird.
    /// </summary>
    public enum WorkLogMethod
    {
        None,
        Unknown,
        New,
        Edit,
        Modified,
        Delete,
        Flow,
        Print,
        ReportItemLoaded
    }
}
