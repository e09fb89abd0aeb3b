// Eigener Projektcode: ergänzt, weil der erste Commit die Entität ParticipantMailingItem nicht enthielt.
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Teilnehmer eines Protokolls / einer Besprechung (Tabelle dbo.ParticipantMailingItems):
    /// Anwesenheit, Verteiler und ggf. Vertretung.
    /// </summary>
    public partial class ParticipantMailingItem : ModelBase
    {
        #region ModelBase functionalities
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ParticipantMailingItemID { get; set; }

        /// <summary>
        /// The computed ID is serialized to JSON under the name ParticipantMailingItemID, and
        /// NotMapped keeps it out of the table.
        /// </summary>
        [JsonProperty(nameof(ParticipantMailingItemID))]
        [NotMapped]
        public override int ID => ParticipantMailingItemID;
        #endregion ModelBase functionalities

        #region ParticipantMailingItem - Protokoll
        public int ReportID { get; set; }

        /// <summary>
        /// The string "ParticipantMailingItems" must match the collection property on Report that
        /// pairs with this navigation.
        /// </summary>
        [ForeignKey(nameof(ReportID))]
        [InverseProperty("ParticipantMailingItems")]
        public virtual Report Report { get; set; }
        #endregion ParticipantMailingItem - Protokoll

        #region ParticipantMailingItem - Teilnehmer und Vertretung
        /// <summary>
        /// The participant is required, while the substitute at SubstituteEmployeeProjectDataID is
        /// nullable. Both point to EmployeeProjectData, so each navigation names its own foreign
        /// key to keep the two relations apart.
        /// </summary>
        public int EmployeeProjectDataID { get; set; }

        [ForeignKey(nameof(EmployeeProjectDataID))]
        public virtual EmployeeProjectData EmployeeProjectData { get; set; }

        public int? SubstituteEmployeeProjectDataID { get; set; }

        [ForeignKey(nameof(SubstituteEmployeeProjectDataID))]
        public virtual EmployeeProjectData SubstituteEmployeeProjectData { get; set; }

        /// <summary>Kurzname des Teilnehmers (leer, wenn der Teilnehmer nicht geladen ist).</summary>
        [NotMapped]
        public string ParticipantShortName => EmployeeProjectData?.EmployeeShort ?? string.Empty;

        /// <summary>Projekt des Teilnehmers, 0 wenn der Teilnehmer nicht geladen ist.</summary>
        [NotMapped]
        public int ProjectID => EmployeeProjectData?.ProjectID ?? 0;
        #endregion ParticipantMailingItem - Teilnehmer und Vertretung

        #region ParticipantMailingItem - Anwesenheit und Verteiler
        /// <summary>
        /// Present, PartiallyPresent, Excused and ReceivesMail are marked JsonProperty;
        /// PresentFrom, PresentTill and IsDefault are not.
        /// </summary>
        [JsonProperty]
        public bool Present { get; set; }

        [JsonProperty]
        public bool PartiallyPresent { get; set; }

        [JsonProperty]
        public bool Excused { get; set; }

        /// <summary>
        /// Nothing in this class ties PresentFrom and PresentTill to the Present flags or orders
        /// them against each other; either can be null independently.
        /// </summary>
        public DateTime? PresentFrom { get; set; }

        public DateTime? PresentTill { get; set; }

        [JsonProperty]
        public bool ReceivesMail { get; set; }

        /// <summary>Standardteilnehmer, wird in Folgeprotokolle übernommen.</summary>
        public bool IsDefault { get; set; }
        #endregion ParticipantMailingItem - Anwesenheit und Verteiler
    }
}
