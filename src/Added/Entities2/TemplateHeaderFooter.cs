// Eigener Projektcode: ergänzt, weil der erste Commit die Entität TemplateHeaderFooter nicht enthielt.
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Vorlage für Kopf- und Fusszeile eines Protokolls.
    /// </summary>
    public class TemplateHeaderFooter : TemplateXBase
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int TemplateHeaderFooterID { get; set; }

        [NotMapped]
        public override int ID => TemplateHeaderFooterID;
    }
}
