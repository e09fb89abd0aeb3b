/*
 * One recipient of an EmailDiagnostic: the address used, an optional EmployeeProjectData link,
 * whether the recipient was checked for sending, and the send type as free text.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Security.AccessControl;
using System.Security.Cryptography;

namespace Gartetix.GartetixX.Data
{
    public class EmailDiagnosticRecipient : ModelBase
    {
        /// <summary>
        /// Unlike the sibling entities, there is no DatabaseGenerated attribute here. Code First
        /// still treats a single int key as identity by convention.
        /// </summary>
        [Key]
        public int EmailDiagnosticRecipientID { get; set; }
        public override int ID => EmailDiagnosticRecipientID;

        public int EmailDiagnosticID { get; set; }
        [ForeignKey("EmailDiagnosticID")]
        public EmailDiagnostic EmailDiagnostic { get; set; }

        public int? EmployeeProjectDataID { get; set; }
        [ForeignKey("EmployeeProjectDataID")]
        public EmployeeProjectData EmployeeProjectData { get; set; }

        /// <summary>
        /// Stores the address as text, so it remains after the linked EmployeeProjectData changes
        /// or is absent.
        /// </summary>
        [Column(TypeName = "nvarchar")]
        public string MailAddress { get; set; }

        public bool SentChecked { get; set; }

        [Column(TypeName = "nvarchar")]
        public string SendType { get; set; }
    }
}
