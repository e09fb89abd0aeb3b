/*
 * Name/value tag with an optional long comment. It is always attached to a report collection and
 * optionally to one report, and both links pair with DocumentTags collections on the other side.
 * PreparedName and PreparedValue are unmapped, so they hold working values in memory only and are
 * never saved.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    public class DocumentTag : ModelBase
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int DocumentTagID { get; set; }
        public override int ID => DocumentTagID;

        [Column(TypeName = "nvarchar")]
        public string Name { get; set; }
        [Column(TypeName = "nvarchar")]
        public string Value { get; set; }
        [Column(TypeName = "nvarchar")]
        [MaxLength]
        public string Comment { get; set; }

        /// <summary>
        /// Nullable, so a tag can belong to its collection without a report, while
        /// ReportCollectionID is required.
        /// </summary>
        public int? ReportID { get; set; }
        [ForeignKey("ReportID")]
        [InverseProperty("DocumentTags")]
        public Report Report { get; set; }

        public int ReportCollectionID { get; set; }
        [ForeignKey("ReportCollectionID")]
        [InverseProperty("DocumentTags")]
        public ReportCollection ReportCollection { get; set; }

        [NotMapped]
        public string PreparedName { get; set; }
        [NotMapped]
        public string PreparedValue { get; set; }
    }
}
