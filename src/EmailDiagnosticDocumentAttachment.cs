/*
 * Links an EmailDiagnostic to one document it included. It holds an optional ReportItemDocument
 * reference, the full file path, and flags for whether the document went as an attachment and
 * whether it was included in the protocol.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Security.AccessControl;
using System.Security.Cryptography;

namespace Gartetix.GartetixX.Data
{
    public class EmailDiagnosticDocumentAttachment : ModelBase
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int EmailDiagnosticDocumentAttachmentID { get; set; }
        public override int ID => EmailDiagnosticDocumentAttachmentID;

        public int EmailDiagnosticID { get; set; }
        [ForeignKey("EmailDiagnosticID")]
        public EmailDiagnostic EmailDiagnostic { get; set; }

        /// <summary>
        /// Nullable, so an entry can exist with only FullDocumentPath set.
        /// </summary>
        public int? ReportItemDocumentID { get; set; }
        [ForeignKey("ReportItemDocumentID")]
        public ReportItemDocument ReportItemDocument { get; set; }

        [Column(TypeName = "nvarchar")]
        public string FullDocumentPath { get; set; }

        public bool SentAsAttachment { get; set; }

        public bool SentInProtocol { get; set; }
    }
}
