// Eigener Projektcode: ergänzt, weil der erste Commit die Entität TextBlockTemplate nicht enthielt.
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Textbaustein-Vorlage eines Projekts (Tabelle dbo.TextBlockTemplates), verwendet von
    /// Sammlungs-, Mail-, Agenda- und Protokoll-Textbausteinen.
    /// </summary>
    public partial class TextBlockTemplate : ModelBase
    {
        #region ModelBase functionalities
        /// <summary>
        /// The database assigns the key on insert, so a new template holds 0 until it is saved.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int TextBlockTemplateID { get; set; }

        /// <summary>
        /// Exposes the key through ModelBase. NotMapped keeps EF from mapping a second column, and
        /// JsonProperty serializes the value under the key's own name.
        /// </summary>
        [JsonProperty(nameof(TextBlockTemplateID))]
        [NotMapped]
        public override int ID => TextBlockTemplateID;
        #endregion ModelBase functionalities

        #region TextBlockTemplate - Projekt
        public int ProjectID { get; set; }

        /// <summary>
        /// The navigation is resolved through ProjectID. Being virtual, it can be replaced by an EF
        /// proxy that loads the project on first access.
        /// </summary>
        [ForeignKey(nameof(ProjectID))]
        public virtual Project Project { get; set; }
        #endregion TextBlockTemplate - Projekt

        #region TextBlockTemplate - Inhalt
        /// <summary>
        /// The Index attribute makes EF create a database index on this column.
        /// </summary>
        [Column(TypeName = "nvarchar"), Index]
        [JsonProperty]
        public string TextBlockTemplateName { get; set; }

        [JsonProperty]
        public TextBlockTemplateType TextBlockTemplateType { get; set; }

        [MaxLength]
        [JsonProperty]
        public string ContentText { get; set; }

        /// <summary>
        /// Unlike ContentText, the RTF form carries no JsonProperty attribute.
        /// </summary>
        [MaxLength]
        public string ContentRTF { get; set; }
        #endregion TextBlockTemplate - Inhalt
    }
}
