// Eigener Projektcode: ergänzt, weil der erste Commit die Entität TemplateParticipant nicht enthielt.
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Vorlage für die Teilnehmerliste eines Protokolls.
    /// </summary>
    public class TemplateParticipant : TemplateXBase
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int TemplateParticipantID { get; set; }

        [NotMapped]
        public override int ID => TemplateParticipantID;
    }
}
