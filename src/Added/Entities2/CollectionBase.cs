// Eigener Projektcode: ergänzt, weil der erste Commit die Basisklasse CollectionBase nicht enthielt.
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Gemeinsame Basis der Sammlungen eines Ordners (ReportCollection, ImageCollection, PlanCollection):
    /// Kurz-/Langbezeichnung und die Zuordnung zum Ordner.
    /// </summary>
    public abstract class CollectionBase : ModelBase
    {
        protected CollectionBase()
        {
        }

        [Column(TypeName = "nvarchar")]
        [Index]
        [JsonProperty]
        public string CollectionShort { get; set; }

        [Column(TypeName = "nvarchar")]
        [JsonProperty]
        public string CollectionLong { get; set; }

        [NotMapped]
        public string CollectionComplete => string.IsNullOrWhiteSpace(CollectionLong) ? $"({CollectionShort})" : $"({CollectionShort}) {CollectionLong}";

        [JsonProperty]
        public int FolderID { get; set; }

        [ForeignKey("FolderID")]
        public Folder Folder { get; set; }

        /// <summary>
        /// Schlüssel der Sammlung (wie ID), für Sperren und Rechte.
        /// </summary>
        [NotMapped]
        public int CollectionID => ID;

        /// <summary>
        /// Projekt des Ordners, 0 wenn der Ordner nicht geladen ist.
        /// </summary>
        [NotMapped]
        public int ProjectID => Folder != null ? Folder.ProjectID : 0;
    }
}
