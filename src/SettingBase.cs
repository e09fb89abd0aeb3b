/*
 * Database entity for one named application setting, with its type, category, group, text value,
 * three visibility flags and a binary value held as text. Every mapped property is marked
 * [JsonProperty] for Newtonsoft serialization.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text;

namespace Gartetix.GartetixX.Data
{
    using Newtonsoft.Json;
    using Gartetix.GartetixX.Localization;

    public class SettingBase : ModelBase
    {
        [JsonProperty]
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int SettingID { get; set; }
        [NotMappedAttribute]
        public override int ID
        { get { return SettingID; } }

        [JsonProperty]
        [Column(TypeName = "nvarchar")]
        public string SettingName { get; set; }
        [JsonProperty]
        public SettingType SettingType { get; set; }
        [JsonProperty]
        [Column(TypeName = "nvarchar")]
        public string SettingCategory { get; set; }
        [JsonProperty]
        [Column(TypeName = "nvarchar")]
        public string SettingGroup { get; set; }
        [JsonProperty]
        [Column(TypeName = "nvarchar")]
        public string Value { get; set; }
        [JsonProperty]
        public bool isVisible { get; set; }
        /// <summary>
        /// DefaultValue is metadata for designers and serializers; it does not initialize the
        /// property, which still starts as false on a new instance.
        /// </summary>
        [JsonProperty]
        [DefaultValue(true)]
        public bool isVisibleLaptop { get; set; }
        [JsonProperty]
        [DefaultValue(true)]
        public bool isVisibleCollab { get; set; }
        [JsonProperty]
        [MaxLength]
        public string BinaryValue { get; set; }

        /// <summary>
        /// Attribute whose display text is looked up by resource key through ProLocalization.resMan
        /// each time DisplayName is read, so the stored value is a key, not the shown text.
        /// </summary>
        private class LocalDisplayName : DisplayNameAttribute
        {
            public override string DisplayName
            {
                get { return ProLocalization.resMan.GetString(DisplayNameValue); }
            }
            public LocalDisplayName(string resxString)
            {
                DisplayNameValue = resxString;
            }
        }
        /// <summary>
        /// Same pattern for descriptions: the constructor stores a resource key and the getter
        /// resolves it on every read.
        /// </summary>
        private class LocalDescription : DescriptionAttribute
        {
            public override string Description
            {
                get { return ProLocalization.resMan.GetString(DescriptionValue); }
            }
            public LocalDescription(string resxString)
            {
                DescriptionValue = resxString;
            }
        }
    }
}
