// Eigener Projektcode: ergänzt, weil der erste Commit die Entität TemplateReportCoreData nicht enthielt.
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Vorlage für die Kopfdaten eines Protokolls mit ihren Steuerelement-Abhängigkeiten.
    /// </summary>
    public class TemplateReportCoreData : TemplateXBase
    {
        private ICollection<TemplateControlDependency> _templateControlDependencies;

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int TemplateReportCoreDataID { get; set; }

        [NotMapped]
        public override int ID => TemplateReportCoreDataID;

        [InverseProperty("TemplateReportCoreData")]
        public virtual ICollection<TemplateControlDependency> TemplateControlDependencies
        {
            get { return _templateControlDependencies ?? (_templateControlDependencies = new HashSet<TemplateControlDependency>()); }
            set { _templateControlDependencies = value; }
        }
    }
}
