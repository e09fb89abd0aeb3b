// Eigener Projektcode: ergänzt, weil der erste Commit die Entität TemplateReportItem nicht enthielt.
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Punkt-Vorlage innerhalb einer Punktkette.
    /// </summary>
    public class TemplateReportItem : ModelBase
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int TemplateReportItemID { get; set; }

        [NotMapped]
        public override int ID => TemplateReportItemID;

        public int TemplateReportItemChainID { get; set; }

        [ForeignKey("TemplateReportItemChainID")]
        public TemplateReportItemChain TemplateReportItemChain { get; set; }
    }
}
