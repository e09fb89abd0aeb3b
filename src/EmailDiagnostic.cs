/*
 * Stored record of an email: the sending user, an optional report and agenda, the subject, text
 * and RTF bodies, the mail client and the send date. Its recipients and document attachments are
 * child rows that point back through their EmailDiagnosticID keys and are reached through the two
 * collections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Security.AccessControl;
using System.Security.Cryptography;

namespace Gartetix.GartetixX.Data
{
    public class EmailDiagnostic : ModelBase
    {
        /// <summary>
        /// A public field rather than a property, so Entity Framework does not map it. This class
        /// does not keep it in step with the stored DiagnosticTypeID.
        /// </summary>
        public DiagnosticType DiagnosticType;

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int EmailDiagnosticID { get; set; }
        public override int ID => EmailDiagnosticID;

        public int UserID { get; set; }
        [ForeignKey("UserID")]
        public User User { get; set; }

        public int? ReportID { get; set; }
        [ForeignKey("ReportID")]
        public Report Report { get; set; }

        public int? AgendaID { get; set; }
        [ForeignKey("AgendaID")]
        public Agenda Agenda { get; set; }

        /// <summary>
        /// Has no foreign key or navigation, so it is stored as a plain nullable number.
        /// </summary>
        public int? DiagnosticTypeID { get; set; }

        public DateTime? SendDate { get; set; }

        [Column(TypeName = "nvarchar")]
        public string MailSubject { get; set; }

        /// <summary>
        /// MaxLength without a value gives the largest column size, so full message bodies fit.
        /// </summary>
        [MaxLength]
        public string MailContentText { get; set; }

        [MaxLength]
        public string MailContentRTF { get; set; }

        [Column(TypeName = "nvarchar")]
        public string MailClient { get; set; }

        [InverseProperty("EmailDiagnostic")]
        public virtual ICollection<EmailDiagnosticRecipient> EmailDiagnosticRecipients
        {
            // Creates an empty set on first read, so callers can add recipients without a null
            // check.
            get => _emailDiagnosticRecipients ?? (_emailDiagnosticRecipients = new HashSet<EmailDiagnosticRecipient>());
            set => _emailDiagnosticRecipients = value;
        }
        private ICollection<EmailDiagnosticRecipient> _emailDiagnosticRecipients;

        [InverseProperty("EmailDiagnostic")]
        public virtual ICollection<EmailDiagnosticDocumentAttachment> EmailDiagnosticDocumentAttachment
        {
            get => _emailDiagnosticDocumentAttachment ?? (_emailDiagnosticDocumentAttachment = new HashSet<EmailDiagnosticDocumentAttachment>());
            set => _emailDiagnosticDocumentAttachment = value;
        }
        private ICollection<EmailDiagnosticDocumentAttachment> _emailDiagnosticDocumentAttachment;
    }
}
