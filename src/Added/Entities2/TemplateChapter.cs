// Eigener Projektcode: ergänzt, weil der erste Commit die Entität TemplateChapter nicht enthielt.
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Vorlage für die Kapitel einer Protokollsammlung.
    /// </summary>
    public class TemplateChapter : TemplateXBase
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int TemplateChapterID { get; set; }

        [NotMapped]
        public override int ID => TemplateChapterID;
    }
}
