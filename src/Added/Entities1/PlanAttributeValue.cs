// Eigener Projektcode: ergänzt, weil der erste Commit die Entität PlanAttributeValue nicht enthielt.
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Merkmalswert eines Plans (Tabelle dbo.PlanAttributeValues).
    /// </summary>
    [TypeConverter(typeof(AttributeValueConverter))]
    public partial class PlanAttributeValue : AttributeValue
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int PlanAttributeValueID { get; set; }

        [NotMapped]
        public override int ID => PlanAttributeValueID;

        public int PlanID { get; set; }

        [ForeignKey(nameof(PlanID))]
        public virtual Plan Plan { get; set; }

        [NotMapped]
        public override int EntityID => PlanID;

        /// <summary>Projekt des Plans, 0 wenn der Plan nicht geladen ist.</summary>
        [NotMapped]
        public int ProjectID => Plan?.ProjectID ?? 0;
    }
}
