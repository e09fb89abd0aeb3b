// Eigener Projektcode: ergänzt, weil der erste Commit die Entität ProjectHeaderFooterImage nicht enthielt.
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Bild in Kopf- oder Fußzeile eines Projekts (Tabelle dbo.ProjectHeaderFooterImages);
    /// Gegenstück zu ReportCollectionHeaderFooterImage auf Projektebene.
    /// </summary>
    public partial class ProjectHeaderFooterImage : HeaderFooterImageBase, IHeaderFooterImage
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ProjectHeaderFooterImageID { get; set; }

        [NotMapped]
        public override int ID => ProjectHeaderFooterImageID;

        public int ProjectID { get; set; }

        [ForeignKey(nameof(ProjectID))]
        public virtual Project Project { get; set; }
    }
}
