// Eigener Projektcode: ergänzt, weil der erste Commit die Entität PlanCollectionAttributeValue nicht enthielt.
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Merkmalswert einer Plansammlung (Tabelle dbo.PlanCollectionAttributeValues).
    /// </summary>
    [TypeConverter(typeof(AttributeValueConverter))]
    public partial class PlanCollectionAttributeValue : AttributeValue
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int PlanCollectionAttributeValueID { get; set; }

        [NotMapped]
        public override int ID => PlanCollectionAttributeValueID;

        public int PlanCollectionID { get; set; }

        [ForeignKey(nameof(PlanCollectionID))]
        public virtual PlanCollection PlanCollection { get; set; }

        [NotMapped]
        public override int EntityID => PlanCollectionID;

        /// <summary>Projekt der Plansammlung, 0 wenn Sammlung oder Ordner nicht geladen sind.</summary>
        [NotMapped]
        public int ProjectID => PlanCollection?.ProjectID ?? 0;
    }
}
