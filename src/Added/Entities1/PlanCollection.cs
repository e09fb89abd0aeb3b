// Eigener Projektcode: ergänzt, weil der erste Commit die Entität PlanCollection nicht enthielt.
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Plansammlung eines Ordners (Tabelle dbo.PlanCollections); Kurz-/Langbezeichnung und Ordner
    /// kommen aus CollectionBase.
    /// </summary>
    public partial class PlanCollection : CollectionBase
    {
        /// <summary>
        /// The constructor fills both backing fields, so a new collection that has not been saved
        /// can be added to at once. The getters below also rebuild a field if it is set to null
        /// later.
        /// </summary>
        public PlanCollection()
        {
            _plans = new HashSet<Plan>();
            _planCollectionAttributeValues = new List<PlanCollectionAttributeValue>();
        }

        #region ModelBase functionalities
        /// <summary>
        /// This is the identity key, and the database assigns it. It stays 0 until the entity has
        /// been saved.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int PlanCollectionID { get; set; }

        /// <summary>
        /// ID exposes the key to code that works on ModelBase. JsonProperty makes JSON name it
        /// "PlanCollectionID" rather than "ID".
        /// </summary>
        [JsonProperty(nameof(PlanCollectionID))]
        [NotMapped]
        public override int ID => PlanCollectionID;
        #endregion ModelBase functionalities

        #region PlanCollection - Pläne
        private ICollection<Plan> _plans;
        /// <summary>
        /// This is the inverse of Plan.PlanCollection, so a Plan's PlanCollectionID links it into
        /// this set.
        /// </summary>
        [InverseProperty(nameof(Plan.PlanCollection))]
        public virtual ICollection<Plan> Plans
        {
            // If the field is null (for example after Plans = null), the getter stores a new empty
            // HashSet and returns it. Callers can then add items without a null check.
            get => _plans ?? (_plans = new HashSet<Plan>());
            set => _plans = value;
        }
        #endregion PlanCollection - Pläne

        #region PlanCollection - PlanCollectionAttributeValues
        private ICollection<PlanCollectionAttributeValue> _planCollectionAttributeValues;
        [InverseProperty(nameof(PlanCollectionAttributeValue.PlanCollection))]
        public virtual ICollection<PlanCollectionAttributeValue> PlanCollectionAttributeValues
        {
            // Unlike Plans, this uses a List. The in-memory collection therefore keeps insertion
            // order and allows the same value object twice.
            get => _planCollectionAttributeValues ?? (_planCollectionAttributeValues = new List<PlanCollectionAttributeValue>());
            set => _planCollectionAttributeValues = value;
        }
        #endregion PlanCollection - PlanCollectionAttributeValues
    }
}
