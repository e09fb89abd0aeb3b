/*
 * Entity for a stored document that may link to a binary body, a report collection, a report or a
 * project, plus computed path and file name values. Every derived name reads
 * GetDocumentPathAndFileName, which holds a path with no extension; GetDocumentExtension adds the
 * extension and defaults to ".pdf". The path is either set explicitly or, when blank, built from
 * the original path and name, falling back to My Documents and "Document". FillDocumentPathAndName
 * sets it once per instance from the database through GetPathValues, and PathAndFileWereSet keeps
 * later calls from querying again.
 */
using System;
using System.Data.Entity;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Gartetix.GartetixX.Data;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Gartetix.GartetixX;

namespace Gartetix.GartetixX.Data
{

    public class StoredDocument : ModelBase
    {
        public StoredDocument()
        {
        }

        /// <summary>
        /// Set to true by FillDocumentPathAndName after its first run so that later calls return at
        /// once; NotMapped keeps it out of the table.
        /// </summary>
        [NotMapped]
        public bool PathAndFileWereSet = false;

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int StoredDocumentID { get; set; }

        /// <summary>
        /// Exposes this entity's own key through the ModelBase ID member; NotMapped stops a second
        /// column from being mapped.
        /// </summary>
        [NotMapped]
        public override int ID
        {
            get
            {
                return StoredDocumentID;
            }
        }

        public int? StoredDocumentBinaryID { get; set; }
        [ForeignKey("StoredDocumentBinaryID")]
        public BinaryDocument StoredDocumentBinary { get; set; }

        public int? ReportCollectionID { get; set; }
        [ForeignKey("ReportCollectionID")]
        public ReportCollection ReportCollection { get; set; }

        public int? ReportID { get; set; }
        [ForeignKey("ReportID")]
        public Report Report { get; set; }

        public int? ProjectID { get; set; }
        [ForeignKey("ProjectID")]
        public Project Project { get; set; }

        /// <summary>
        /// The JsonProperty names rename these members in Newtonsoft JSON as DocumentType,
        /// PrintType, Description and FileSize.
        /// </summary>
        [JsonProperty("DocumentType")]
        public StoredDocumentType StoredDocumentType { get; set; }
        [JsonProperty("PrintType")]
        public PrintDocumentType StoredDocumentPrintType { get; set; }
        [JsonProperty("Description")]
        public string? StoredDocumentDescription { get; set; }
        [JsonProperty("FileSize")]
        public float StoredDocumentFileSize { get; set; }
        /// <summary>
        /// These original values serve as fallbacks in the path getters, and GetPathValues uses the
        /// original file name in its collection and project branches.
        /// </summary>
        public string? StoredDocumentOriginalPath { get; set; }
        public string? StoredDocumentOriginalFileName { get; set; }
        public string? StoredDocumentOriginalFileExtension { get; set; }

        /// <summary>
        /// Backing value for the explicit path; null or whitespace makes the getter build a
        /// fallback instead.
        /// </summary>
        [NotMapped]
        private string? _documentPathAndFileName { get; set; }
        /// <summary>
        /// Example with no stored value, a blank original path and original name "Plan.docx": the
        /// getter gives My Documents combined with "Plan", with the extension dropped. The setter
        /// stores its value as given, and a whitespace value still falls back when read.
        /// </summary>
        [NotMapped]
        public string? GetDocumentPathAndFileName
        {
            get
            {
                string docPathAndFileName = _documentPathAndFileName;

                if (string.IsNullOrWhiteSpace(docPathAndFileName))
                {
                    string docPath = string.Empty;
                    if (string.IsNullOrWhiteSpace(this.StoredDocumentOriginalPath))
                        docPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                    else
                        docPath = this.StoredDocumentOriginalPath;

                    string docFileName = string.Empty;
                    if (string.IsNullOrWhiteSpace(this.StoredDocumentOriginalFileName))
                        docFileName = "Document";
                    else
                        docFileName = Path.GetFileNameWithoutExtension(this.StoredDocumentOriginalFileName);
                    docPathAndFileName = Path.Combine(docPath, docFileName);

                }

                return docPathAndFileName;
            }
            set
            {
                _documentPathAndFileName = value;
            }
        }

        /// <summary>
        /// Plain concatenation with no separator, so the extension must carry its leading dot:
        /// "C:\Docs\Plan" plus ".pdf" gives "C:\Docs\Plan.pdf".
        /// </summary>
        [NotMapped]
        public string? GetDocumentPathAndFileNameExtension
        {
            get
            {
                return GetDocumentPathAndFileName + GetDocumentExtension;
            }
        }

        /// <summary>
        /// For "C:\Docs\Plan" this yields "C:\Docs".
        /// </summary>
        [NotMapped]
        public string? GetDocumentPath
        {
            get
            {
                return Path.GetDirectoryName(GetDocumentPathAndFileName);
            }
        }
        /// <summary>
        /// Takes the last path segment, "Plan" in the example above; the fallback, collection and
        /// project paths carry no extension.
        /// </summary>
        [NotMapped]
        public string? GetDocumentFileName
        {
            get
            {
                return Path.GetFileName(GetDocumentPathAndFileName);
            }
        }
        /// <summary>
        /// A null or whitespace original extension becomes ".pdf"; any other value is returned
        /// exactly as stored.
        /// </summary>
        [NotMapped]
        public string? GetDocumentExtension
        {
            get
            {
                string extension = StoredDocumentOriginalFileExtension;
                if (string.IsNullOrWhiteSpace(extension))
                    extension = ".pdf";
                return extension;
            }
        }
        /// <summary>
        /// Serialized under the JSON name "FileName".
        /// </summary>
        [NotMapped, JsonProperty("FileName")]
        public string? GetDocumentFileNameAndExtension
        {
            get
            {
                return GetDocumentFileName + GetDocumentExtension;
            }
        }

        /// <summary>
        /// Runs only while PathAndFileWereSet is false. With no context passed, it opens the
        /// default one and disposes it afterwards, while a passed context is left open for its
        /// caller. When GetPathValues returns an empty string because no ID is set, that empty
        /// value is stored, so the path getter falls back to its computed default.
        /// </summary>
        public void FillDocumentPathAndName(Entities? aContext)
        {
            if (PathAndFileWereSet == false)
            {
                Entities ctx = aContext is null ? CurrentState.GetDefaultEntities() : aContext;
                this.GetDocumentPathAndFileName = GetPathValues(ctx);
                if (aContext is null && ctx is not null)
                {
                    ctx.Dispose();
                }
                PathAndFileWereSet = true;
            }
        }

        /// <summary>
        /// Picks one source in fixed priority, ReportID first, then ReportCollectionID, then
        /// ProjectID, and returns an empty string when none has a value. All queries use
        /// AsNoTracking, so the entities they load are not tracked by the context.
        /// </summary>
        private string GetPathValues(Entities aContext)
        {
            string result = string.Empty;
            if (ReportID.HasValue)
            {
                // Loads the report together with its collection and folder, because the result
                // path comes from the collection.
                Report lReport = aContext.Reports.Include(s => s.ReportCollection.Folder).AsNoTracking().FirstOrDefault(s => s.ReportID == this.ReportID.Value);
                // When a default-type agenda exists for the report, it is loaded with its company
                // and added to the report's Agendas before the file name is built.
                if (aContext.Agendas.Any(s => s.ReportID == lReport.ReportID && s.InvitationType == AgendaType.Default))
                {
                    lReport.Agendas.Add(
                        aContext.Agendas.Include(s => s.AgendaCompany).AsNoTracking()
                        .FirstOrDefault(s => s.ReportID == lReport.ReportID && s.InvitationType == AgendaType.Default));
                }

                // Attaches the folder's project, with client and author, and the predecessor
                // report when there is one, so the report carries them when its file name is
                // built.
                lReport.ReportCollection.Folder.Project = aContext.Projects.Include(s => s.Client)
                    .Include(s => s.ProjectAuthor).AsNoTracking().FirstOrDefault(s => s.ProjectID == lReport.ReportCollection.Folder.ProjectID);
                if (lReport.PredecessorID.HasValue)
                {
                    lReport.Predecessor = aContext.Reports.AsNoTracking().FirstOrDefault(s => s.ReportID == lReport.PredecessorID.Value);
                }
                string fileName = lReport.FileNameFromDocumentNumber(null, null, null, null, null, null);
                // Agenda prints get a prefix: a report file name "R-12" becomes "Agenda_R-12".
                if (this.StoredDocumentPrintType == PrintDocumentType.Agenda)
                {
                    fileName = $"Agenda_{fileName}";
                }
                result = Path.Combine(lReport.ReportCollection.CollectionDocumentPath, fileName);
            }
            else if (ReportCollectionID.HasValue)
            {
                ReportCollection lReportCollection = aContext.ReportCollections.AsNoTracking().FirstOrDefault(s => s.ReportCollectionID == this.ReportCollectionID.Value);
                // Uses the original file name when it is not blank and the collection's short name
                // otherwise, then drops any extension before combining it with the collection
                // document path.
                string oFileName = !string.IsNullOrWhiteSpace(this.StoredDocumentOriginalFileName) ? this.StoredDocumentOriginalFileName : lReportCollection.CollectionShort;
                result = Path.Combine(lReportCollection.CollectionDocumentPath, Path.GetFileNameWithoutExtension(oFileName));
            }
            else if (ProjectID.HasValue)
            {
                Project lProject = aContext.Projects.AsNoTracking().FirstOrDefault(s => s.ProjectID == ProjectID);
                // Unlike the other branches, a project document is placed under My Documents,
                // named from the original file name without its extension or else from the
                // project's short name.
                string oFileName = !string.IsNullOrWhiteSpace(this.StoredDocumentOriginalFileName) ? Path.GetFileNameWithoutExtension(this.StoredDocumentOriginalFileName) : lProject.ProjectShort;
                result = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), oFileName);
            }

            return result;
        }

        /// <summary>
        /// Returns an empty string rather than null or whitespace when no original file name is
        /// stored.
        /// </summary>
        [NotMapped]
        public string GetOriginalFileName
        {
            get
            {
                string result = String.Empty;
                if (!string.IsNullOrWhiteSpace(StoredDocumentOriginalFileName))
                {
                    result = this.StoredDocumentOriginalFileName;
                }
                return result;
            }
        }

        /// <summary>
        /// Prefers the stored description; when it is blank, it uses the enum description of the
        /// print type.
        /// </summary>
        [NotMapped]
        public string GetDescription
        {
            get
            {

                string result = EnumHelper.GetDescription(this.StoredDocumentPrintType);

                if (!string.IsNullOrWhiteSpace(StoredDocumentDescription))
                {
                    result = this.StoredDocumentDescription;
                }
                return result;
            }
        }

        /// <summary>
        /// Not stored in the database but written to JSON; nothing in this class sets it.
        /// </summary>
        [NotMapped, Newtonsoft.Json.JsonProperty]

        public string? DownloadUrl { get; set; }
    }
}
