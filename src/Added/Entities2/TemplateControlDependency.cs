// Eigener Projektcode: ergänzt, weil der erste Commit die Entität TemplateControlDependency nicht enthielt.
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Abhängigkeit zwischen Steuerelementen einer Kopfdaten-Vorlage.
    /// </summary>
    public class TemplateControlDependency : ModelBase
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int TemplateControlDependencyID { get; set; }

        [NotMapped]
        public override int ID => TemplateControlDependencyID;

        public int TemplateReportCoreDataID { get; set; }

        [ForeignKey("TemplateReportCoreDataID")]
        public TemplateReportCoreData TemplateReportCoreData { get; set; }
    }
}
