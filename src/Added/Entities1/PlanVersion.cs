// Eigener Projektcode: ergänzt, weil der erste Commit die Entität PlanVersion nicht enthielt.
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Eine Version eines Plans (Tabelle dbo.PlanVersions) mit dem Planbild und den darauf gesetzten Markierungen.
    /// </summary>
    public partial class PlanVersion : ModelBase
    {
        public PlanVersion()
        {
            _markers = new HashSet<Marker>();
        }

        #region ModelBase functionalities
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int PlanVersionID { get; set; }

        [JsonProperty(nameof(PlanVersionID))]
        [NotMapped]
        public override int ID => PlanVersionID;
        #endregion ModelBase functionalities

        #region PlanVersion - Plan
        public int PlanID { get; set; }

        [ForeignKey(nameof(PlanID))]
        public virtual Plan Plan { get; set; }

        /// <summary>Ordner der Plansammlung, 0 wenn Plan oder Sammlung nicht geladen sind.</summary>
        [NotMapped]
        public int FolderID => Plan?.PlanCollection?.FolderID ?? 0;
        #endregion PlanVersion - Plan

        #region PlanVersion - Planbild
        public int? BinaryImageID { get; set; }

        [ForeignKey(nameof(BinaryImageID))]
        public virtual BinaryImage BinaryImage { get; set; }
        #endregion PlanVersion - Planbild

        #region PlanVersion - Markierungen
        private ICollection<Marker> _markers;
        [InverseProperty(nameof(Marker.PlanVersion))]
        public virtual ICollection<Marker> Markers
        {
            get => _markers ?? (_markers = new HashSet<Marker>());
            set => _markers = value;
        }
        #endregion PlanVersion - Markierungen
    }
}
