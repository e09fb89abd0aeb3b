// Eigener Projektcode: ergänzt, weil der erste Commit die Basisklasse DocumentBase nicht enthielt.
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Gemeinsame Basis der Dokumente an Protokollpunkten (ReportItemDocument) und Aufgaben (TaskItemDocument).
    /// Die abgeleiteten Klassen liefern Schlüssel, Fremdschlüssel und die formatierte Anzeige.
    /// </summary>
    public abstract class DocumentBase : ModelBase
    {
        protected DocumentBase()
        {
        }

        [Column(TypeName = "nvarchar")]
        public string Code { get; set; }

        public int SerialNumber { get; set; }

        [Column(TypeName = "nvarchar")]
        public string DocumentFullPath { get; set; }

        [Column(TypeName = "nvarchar")]
        public string DocumentNameCustomized { get; set; }

        [Column(TypeName = "nvarchar")]
        public string Description { get; set; }

        public DocumentType DocumentType { get; set; }

        public long DocumentFileSize { get; set; }

        public DateTime? FileDateTime { get; set; }

        /// <summary>
        /// <c>true</c>, wenn der Inhalt als BinaryDocument in der Datenbank liegt.
        /// </summary>
        public bool StoredInDatabase { get; set; }

        public bool Imported { get; set; }

        public bool ExportedReadOnly { get; set; }

        public bool AddPDFDocumentsToProtocoll { get; set; }

        public AttachmentType AttachmentType { get; set; }

        public int? BinaryDocumentID { get; set; }

        [ForeignKey("BinaryDocumentID")]
        public BinaryDocument BinaryDocument { get; set; }

        /// <summary>
        /// Dateiname mit Endung aus dem ursprünglichen Pfad.
        /// </summary>
        [NotMapped]
        public string DocumentNameWithExtension
        {
            get { return string.IsNullOrWhiteSpace(DocumentFullPath) ? string.Empty : Path.GetFileName(DocumentFullPath); }
        }

        [NotMapped]
        public abstract string DocumentCodeAndNameFormatted { get; }
    }
}
