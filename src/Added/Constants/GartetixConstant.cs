// Eigener Support-Code des Projekts: ergänzt, weil der erste Commit diesen Typ nicht enthielt.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Gartetix.GartetixX.Constants
{
    /// <summary>
    /// Globale Konstanten (Datenbank-Mindestdatum, Makro-Variablen, Datumsformat, Tabellenlisten).
    /// </summary>
    public static class GartetixConstant
    {
        /// <summary>
        /// Kleinster Wert, den SQL Server im Typ datetime speichern kann (1.1.1753).
        /// </summary>
        public static readonly DateTime DateTimeDbMinValue = new DateTime(1753, 1, 1);

        /// <summary>
        /// Alle Makros der Dokumentnummer, in der Reihenfolge von Report.CreateDocumentNumberMacroList.
        /// Die Einträge werden von RichtextConverter direkt als Regex-Muster verwendet (keine Sonderzeichen).
        /// </summary>
        public static readonly string[] AllMacroVariables = new string[]
        {
            "<<ProjectShort>>", "<<PROJECTSHORTC>>",
            "<<ProjectLong>>", "<<PROJECTLONGC>>",
            "<<ProjectShortDesc>>", "<<PROJECTSHORTDESCC>>",
            "<<ProjectAuthorCode>>", "<<PROJECTAUTHORCODEC>>",
            "<<ProjectAuthor>>", "<<PROJECTAUTHORC>>",
            "<<ProjectClient>>", "<<PROJECTCLIENTC>>",
            "<<CollectionLong>>", "<<COLLECTIONLONGC>>",
            "<<CollectionShort>>", "<<COLLECTIONSHORTC>>",
            "<<ReportCode>>", "<<ReportCodeNoPadding>>",
            "<<ReportMeetingLeader>>", "<<ReportMeetingLeaderFull>>",
            "<<ReportAuthor>>", "<<ReportAuthorFull>>",
            "<<ReportSubject>>", "<<ReportVersion>>",
            "<<ReportStatus>>", "<<REPORTSTATUSC>>",
            "<<PredecessorReportCode>>", "<<PredecessorReportCodeNoPadding>>",
            "<<ReportAuthorSign>>",
            "<<ReportCreationDate>>", "<<ReportCreationDateLeadingZero>>",
            "<<RCD_Year>>", "<<RCD_YearShort>>", "<<RCD_Month>>", "<<RCD_Day>>",
            "<<ReportMeetingDate>>", "<<ReportMeetingDateLeadingZero>>",
            "<<RMD_Year>>", "<<RMD_YearShort>>", "<<RMD_Month>>", "<<RMD_Day>>",
            "<<CollectionGlobalTitle>>", "<<COLLECTIONGLOBALTITLEC>>",
            "<<OutgoingMailCode>>",
            "<<NM_Date>>", "<<NM_ReportCode>>", "<<NM_Place>>", "<<NM_Subject>>", "<<NM_Time>>",
            "<<AG_Date>>", "<<AG_DateLeadingZero>>",
            "<<AG_Date_Year>>", "<<AG_Date_YearShort>>", "<<AG_Date_Month>>", "<<AG_Date_Day>>",
            "<<AG_Time>>", "<<AG_Title>>", "<<AG_TITLEC>>", "<<AG_Type>>", "<<AG_CompanyShort>>"
        };

        /// <summary>
        /// Support-Masterpasswörter (als Hash, siehe LoginManager). Bewusst leer: es werden keine Schlüssel
        /// oder Passwörter erfunden; ohne Eintrag ist keine Anmeldung per Masterpasswort möglich.
        /// </summary>
        public static readonly IReadOnlyList<string> MasterPasswords = new List<string>().AsReadOnly();

        /// <summary>
        /// Datumswert im Speicherformat von Attribute.ConvertAttributeDateToValue (ISO 8601, Format "s":
        /// yyyy-MM-ddTHH:mm:ss), optional mit Sekundenbruchteil und Zeitzone.
        /// </summary>
        public static readonly Regex RegexDateTimeFormatISO8601 =
            new Regex(@"^\d{4}-\d{2}-\d{2}T\d{2}:\d{2}:\d{2}(\.\d{1,7})?(Z|[+-]\d{2}:\d{2})?$", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        // Tabellenlisten für XControllerFixes.ReplaceUserWithSameName (UPDATE … SET <Spalte> = neue UserID).
        // Abgeleitet aus den Migrationen unter src (CreateTable/AddColumn/DropTable der gebauten Migrationen),
        // abgeglichen mit den DbSets von Entities, damit nur Tabellen des aktuellen Modells erscheinen.
        // Tabellennamen ohne Schema "dbo.", damit die Anweisungen auch unter SQL CE laufen.

        /// <summary>
        /// Tabellen mit CreatedByID, LastModifiedByID und DeletedByID: die 80 Tabellen, denen migration_26 die
        /// ModelBase-Spalte Guid gab, ohne die später gelöschten (Roles, RightsAssignments, Todoes), dazu die später
        /// mit diesen drei Spalten angelegten Tabellen des Modells.
        /// </summary>
        public static readonly IReadOnlyList<string> AllModelBaseTables = new string[]
        {
            "Agenda", "AgendaProjectDatas", "AgendaTextBlocks", "AttributeOptions", "Attributes",
            "BinaryDocuments", "BinaryImages", "Chapters", "Companies", "CompanyAttributeValues",
            "CompanyFunctions", "CompanyMailAddresses", "CompanyProjectDataMailAddresses", "CompanyProjectDataTelephones", "CompanyProjectDatas",
            "CompanyTelephones", "Departments", "EmailDiagnosticDocumentAttachments", "EmailDiagnosticRecipients", "EmailDiagnostics",
            "EmployeeAttributeValues", "EmployeeFunctions", "EmployeeMailAddresses", "EmployeeProjectDataGroups", "EmployeeProjectDataMailAddresses",
            "EmployeeProjectDataTelephones", "EmployeeProjectDatas", "EmployeeTelephones", "Employees", "FinalizedReports",
            "FolderAttributeValues", "FolderLocks", "Folders", "Functions", "ImageAttributeValues",
            "ImageCollectionAttributeValues", "ImageCollections", "Images", "InvolvedEntities", "MarkerAttributeValues",
            "Markers", "ParticipantMailingItems", "PlanAttributeValues", "PlanCollectionAttributeValues", "PlanCollections",
            "PlanVersions", "Plans", "ProjectAttributeValues", "ProjectHeaderFooterImages", "ProjectLocks",
            "Projects", "QRCodeAttributeValues", "QRCodes", "ReportAttributeValues", "ReportCollectionAttributeValues",
            "ReportCollectionDefaultAgendaTextblocks", "ReportCollectionDefaultMailTextblocks", "ReportCollectionDefaultTextblocks", "ReportCollectionHeaderFooterImages", "ReportCollectionLocks",
            "ReportCollectionSettings", "ReportCollections", "ReportItemAttributeValues", "ReportItemComments", "ReportItemDocuments",
            "ReportItemImages", "ReportItemLogs", "ReportItemStatus", "ReportItems", "ReportTextBlocks",
            "ReportingSettings", "Reports", "Settings", "StoredDocuments", "TaskItemAttributeValues",
            "TaskItemReviewRequests", "TemplateChapters", "TemplateControlDependencies", "TemplateInvolveds", "TemplateParticipants",
            "TemplateReportCoreDatas", "TemplateReportItemChains", "TemplateReportItems", "TextBlockTemplates", "UserRightsSets",
            "Users"
        };

        /// <summary>
        /// Tabellen mit CreatedByID, aber ohne LastModifiedByID/DeletedByID (migration_8: WorkLogs).
        /// </summary>
        public static readonly IReadOnlyList<string> AllOnlyCreatedByIDTables = new string[]
        {
            "WorkLogs"
        };

        /// <summary>
        /// Tabellen mit einer Fremdschlüsselspalte UserID auf Users: aus den Migrationen EmailDiagnostics und
        /// UserRightsSets; dazu die Modell-Entitäten mit gemappter UserID-Eigenschaft (UserSetting, LicenceLog,
        /// LicenceUsage, ReportingSetting) und TaskWatchItems (SQL in TaskSchedulerFilter).
        /// </summary>
        public static readonly IReadOnlyList<string> AllUserIDTables = new string[]
        {
            "EmailDiagnostics", "LicenceLogs", "LicenceUsages", "ReportingSettings", "TaskWatchItems",
            "UserRightsSets", "UserSettings"
        };

        /// <summary>
        /// Von EF erzeugte n:m-Verknüpfungstabellen mit genau einer Spalte User_UserID.
        /// </summary>
        public static readonly IReadOnlyList<string> AllUserIDAutogeneratedTables = new string[]
        {
            "ReportItemUser1", "ReportItemUsers", "TaskItemUsers"
        };

        /// <summary>
        /// Von EF erzeugte n:m-Verknüpfungstabellen Benutzer↔Benutzer (User_UserID und User_UserID1, Gruppenmitgliedschaft).
        /// </summary>
        public static readonly IReadOnlyList<string> AllUserIDToUserIDAutogeneratedTables = new string[]
        {
            "UserUsers"
        };
    }
}
