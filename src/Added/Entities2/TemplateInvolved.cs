// Eigener Projektcode: ergänzt, weil der erste Commit die Entität TemplateInvolved nicht enthielt.
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Beteiligten-Vorlage innerhalb einer Punktkette.
    /// </summary>
    public class TemplateInvolved : ModelBase
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int TemplateInvolvedID { get; set; }

        [NotMapped]
        public override int ID => TemplateInvolvedID;

        public int TemplateReportItemChainID { get; set; }

        [ForeignKey("TemplateReportItemChainID")]
        public TemplateReportItemChain TemplateReportItemChain { get; set; }
    }
}
