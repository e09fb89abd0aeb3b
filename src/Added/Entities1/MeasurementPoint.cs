// Eigener Projektcode: ergänzt, weil der erste Commit die Entität MeasurementPoint nicht enthielt.
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Messpunkt (Tabelle dbo.MeasurementPoints): Beginn und Ende einer gemessenen Aktion eines Benutzers,
    /// optional bezogen auf eine Entität (Tabelle und ID).
    /// </summary>
    public partial class MeasurementPoint : ModelBase
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int MeasurementPointID { get; set; }

        [NotMapped]
        public override int ID => MeasurementPointID;

        public MeasurementPointType MeasureType { get; set; }

        public MeasurementPointSubType MeasureSubType { get; set; }

        public DateTime MeasurementStart { get; set; }

        public DateTime MeasurementEnd { get; set; }

        public int? MeasuredEntityId { get; set; }

        [Column(TypeName = "nvarchar")]
        public string MeasuredEntityTableName { get; set; }
    }
}
