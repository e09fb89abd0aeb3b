// Eigener Projektcode: ergänzt, weil der erste Commit die Entität Plan nicht enthielt.
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Ein Plan einer Plansammlung (Tabelle dbo.Plans) mit seinen Versionen; kann Bildsammlungen
    /// zugeordnet sein (Tabelle dbo.ImageCollectionPlans).
    /// </summary>
    public partial class Plan : ModelBase
    {
        /// <summary>
        /// The constructor fills all three collections. Their getters also recreate an empty one if
        /// null was assigned, so callers can add without a null check.
        /// </summary>
        public Plan()
        {
            // Versions and image collections use HashSet, so adding the same object twice keeps
            // one entry; attribute values use a List and keep duplicates.
            _planVersions = new HashSet<PlanVersion>();
            _planAttributeValues = new List<PlanAttributeValue>();
            _imageCollections = new HashSet<ImageCollection>();
        }

        #region ModelBase functionalities
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int PlanID { get; set; }

        /// <summary>
        /// The computed ID is serialized to JSON as PlanID and is not a database column.
        /// </summary>
        [JsonProperty(nameof(PlanID))]
        [NotMapped]
        public override int ID => PlanID;
        #endregion ModelBase functionalities

        #region Plan - Plansammlung
        public int PlanCollectionID { get; set; }

        /// <summary>
        /// The PlanCollectionID value and this navigation describe the same relation, and ProjectID
        /// below reads only the navigation. A plan whose collection is not loaded therefore reports
        /// project 0.
        /// </summary>
        [ForeignKey(nameof(PlanCollectionID))]
        public virtual PlanCollection PlanCollection { get; set; }

        /// <summary>Projekt der Plansammlung, 0 wenn Sammlung oder Ordner nicht geladen sind.</summary>
        [NotMapped]
        public int ProjectID => PlanCollection?.ProjectID ?? 0;
        #endregion Plan - Plansammlung

        #region Plan - Versionen
        private ICollection<PlanVersion> _planVersions;
        [InverseProperty(nameof(PlanVersion.Plan))]
        public virtual ICollection<PlanVersion> PlanVersions
        {
            get => _planVersions ?? (_planVersions = new HashSet<PlanVersion>());
            set => _planVersions = value;
        }
        #endregion Plan - Versionen

        #region Plan - PlanAttributeValues
        private ICollection<PlanAttributeValue> _planAttributeValues;
        [InverseProperty(nameof(PlanAttributeValue.Plan))]
        public virtual ICollection<PlanAttributeValue> PlanAttributeValues
        {
            get => _planAttributeValues ?? (_planAttributeValues = new List<PlanAttributeValue>());
            set => _planAttributeValues = value;
        }
        #endregion Plan - PlanAttributeValues

        #region Plan - Bildsammlungen
        private ICollection<ImageCollection> _imageCollections;
        /// <summary>
        /// Pairs with ImageCollection.Plans as the two sides of one relation between plans and
        /// image collections.
        /// </summary>
        [InverseProperty(nameof(ImageCollection.Plans))]
        public virtual ICollection<ImageCollection> ImageCollections
        {
            get => _imageCollections ?? (_imageCollections = new HashSet<ImageCollection>());
            set => _imageCollections = value;
        }
        #endregion Plan - Bildsammlungen
    }
}
