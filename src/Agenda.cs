/*
 * Defines the Entity Framework entity for an agenda. It holds a database-generated key, links to a
 * report, a report collection and a company, a date and time range, a headline, and before/after
 * content in both plain text and RTF. Its three child collections are participants, text blocks
 * and email diagnostics. Each is created as an empty HashSet on first read, so callers can add
 * items without checking for null. AgendaReportCode is not stored and is filled only in memory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    public class Agenda : ModelBase
    {
        /// <summary>
        /// Backing fields for the three navigation collections. Each stays null until its getter
        /// first runs or a setter assigns it.
        /// </summary>
        private ICollection<AgendaProjectData> _agendaProjectDatas;
        private ICollection<AgendaTextBlock> _agendaTextBlocks;
        private ICollection<EmailDiagnostic> _emailDiagnostics;

        #region Id properties (Primary Key: Yes; Foreign Key: No, Field Type: Int, System Type: Int32)

        /// <summary>
        /// Identity key generated by the database. The not-mapped ID override returns this value,
        /// so shared ModelBase code sees it as ID.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int AgendaID { get; set; }

        #endregion

        #region Not mapped properties

        [NotMapped]
        public override int ID
        {
            get { return AgendaID; }
        }

        #endregion

        #region Foreign key properties

        /// <summary>
        /// Nullable, so an agenda can exist without a Report. ReportCollectionID below is a
        /// non-nullable int, so every agenda must belong to a report collection.
        /// </summary>
        public int? ReportID { get; set; }

        [ForeignKey("ReportID")]
        public Report Report { get; set; }

        public int ReportCollectionID { get; set; }

        /// <summary>
        /// InverseProperty pairs this reference with ReportCollection.Agendas, so EF maps both
        /// sides as one relationship instead of creating a second foreign key.
        /// </summary>
        [ForeignKey("ReportCollectionID")] 
        [InverseProperty("Agendas")]
        public ReportCollection ReportCollection { get; set; }

        [InverseProperty("Agenda")]
        public virtual ICollection<AgendaProjectData> AgendaProjectDatas
        {
            // The null-coalescing assignment creates the set once and returns that same instance
            // on later reads. If a setter assigns null, the next read creates a fresh empty set
            // rather than returning null.
            get { return _agendaProjectDatas ?? (_agendaProjectDatas = new HashSet<AgendaProjectData>()); }
            set { _agendaProjectDatas = value; }
        }
        #endregion

        #region Simple properties

        public DateTime? AgendaDate { get; set; }

        public DateTime? AgendaDateTimeFrom { get; set; }

        public DateTime? AgendaDateTimeTill { get; set; }

        [Column(TypeName = "nvarchar")]
        public string AgendaHeadline { get; set; }

        [InverseProperty("Agenda")]
        public virtual ICollection<AgendaTextBlock> AgendaTextBlocks
        {
            get { return _agendaTextBlocks ?? (_agendaTextBlocks = new HashSet<AgendaTextBlock>()); }
            set { _agendaTextBlocks = value; }
        }
        
        [InverseProperty("Agenda")]
        public virtual ICollection<EmailDiagnostic> EmailDiagnostic
        {
            get { return _emailDiagnostics ?? (_emailDiagnostics = new HashSet<EmailDiagnostic>()); }
            set { _emailDiagnostics = value; }
        }


        /// <summary>
        /// MaxLength without a length maps to the provider's maximum-size text column. Each content
        /// part is stored twice, as plain text and as RTF, and nothing in this class keeps the two
        /// in step.
        /// </summary>
        [MaxLength]
        public string AgendaBeforeContentText { get; set; }

        [MaxLength]
        public string AgendaBeforeContentRTF { get; set; }

        [MaxLength]
        public string AgendaAfterContentText { get; set; }

        [MaxLength]
        public string AgendaAfterContentRTF { get; set; }

        public AgendaType InvitationType { get; set; }

        [Column(TypeName = "nvarchar")]
        public string AgendaDocumentNumber { get; set; }

        [Column(TypeName = "nvarchar")]
        public string AgendaMeetingPlace { get; set; }

        public int? AgendaCompanyID { get; set; }

        [ForeignKey("AgendaCompanyID")]
        public CompanyProjectData AgendaCompany { get; set; }

        /// <summary>
        /// this needs to get filled once by the user interface when its needed, otherwise it stays empty;
        /// for the Agenda,Project.Design and Project.Workflow its exactly the same content, so the link that will be produced will be the same too 
        /// </summary>
        [NotMapped]
        public string AgendaReportCode { get; set; }

        #endregion
    }
}
