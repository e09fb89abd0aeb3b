// Eigener Projektcode: ergänzt, weil der erste Commit die Basisklasse TemplateXBase nicht enthielt.
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Gemeinsame Form der gespeicherten Vorlagen (Kopfdaten, Teilnehmer, Kapitel, Punktketten, Kopf-/Fusszeile):
    /// Kurz-/Langbezeichnung, Beschreibung und der Inhalt als XML.
    /// </summary>
    public abstract class TemplateXBase : ModelBase
    {
        protected TemplateXBase()
        {
        }

        /// <summary>
        /// Schlüssel der Vorlage (wie ID), unabhängig von der Vorlagenart.
        /// </summary>
        [NotMapped]
        public int TemplateID => ID;

        [Column(TypeName = "nvarchar")]
        [JsonProperty]
        public string TemplateShort { get; set; }

        [Column(TypeName = "nvarchar")]
        [JsonProperty]
        public string TemplateLong { get; set; }

        [Column(TypeName = "nvarchar")]
        public string TemplateDescription { get; set; }

        [MaxLength]
        public string TemplateXML { get; set; }

        /// <summary>
        /// <c>true</c> für die Vorlage, die neue Sammlungen erhalten.
        /// </summary>
        public bool DefaultTemplate { get; set; }
    }
}
