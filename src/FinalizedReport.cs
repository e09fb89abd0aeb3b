/*
 * Entity that stores a finished report as PDF bytes, linked to its Report through ReportID.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    public class FinalizedReport : ModelBase
    {
        #region ModelBase functionalities
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int FinalizedReportsID { get; set; }

        [NotMapped]
        public override int ID => FinalizedReportsID;

        #endregion ModelBase functionalities

        #region FinalizedReport

        /// <summary>
        /// MaxLength without a size maps to the provider's largest binary column, so a whole PDF
        /// fits.
        /// </summary>
        [MaxLength]
        public byte[] FinalizedReportsPdf { get; set; }

        public int ReportID { get; set; }

        [ForeignKey("ReportID")]
        public Report Report { get; set; }

        #endregion FinalizedReport

    }
}
