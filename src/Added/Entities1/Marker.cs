// Eigener Projektcode: ergänzt, weil der erste Commit die Entität Marker nicht enthielt.
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Markierung auf einer Planversion (Tabelle dbo.Markers) mit eigenen Merkmalswerten.
    /// </summary>
    public partial class Marker : ModelBase
    {
        public Marker()
        {
            _markerAttributeValues = new List<MarkerAttributeValue>();
        }

        #region ModelBase functionalities
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int MarkerID { get; set; }

        [JsonProperty(nameof(MarkerID))]
        [NotMapped]
        public override int ID => MarkerID;
        #endregion ModelBase functionalities

        #region Marker - Planversion
        public int PlanVersionID { get; set; }

        [ForeignKey(nameof(PlanVersionID))]
        public virtual PlanVersion PlanVersion { get; set; }

        /// <summary>Ordner des Plans, 0 wenn die Planversion nicht geladen ist.</summary>
        [NotMapped]
        public int FolderID => PlanVersion?.FolderID ?? 0;

        /// <summary>Projekt des Plans, 0 wenn die Planversion nicht geladen ist.</summary>
        [NotMapped]
        public int ProjectID => PlanVersion?.Plan?.ProjectID ?? 0;
        #endregion Marker - Planversion

        #region Marker - MarkerAttributeValues
        private ICollection<MarkerAttributeValue> _markerAttributeValues;
        [InverseProperty(nameof(MarkerAttributeValue.Marker))]
        public virtual ICollection<MarkerAttributeValue> MarkerAttributeValues
        {
            get => _markerAttributeValues ?? (_markerAttributeValues = new List<MarkerAttributeValue>());
            set => _markerAttributeValues = value;
        }
        #endregion Marker - MarkerAttributeValues
    }
}
