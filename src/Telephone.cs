/*
 * Abstract partial base for a phone entry with a number, comment, default flag and number type.
 * Its properties carry display names and descriptions that are resolved from localization
 * resources.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text;

namespace Gartetix.GartetixX.Data
{
    using Newtonsoft.Json;
    using Gartetix.GartetixX.Localization;

    public abstract partial class Telephone : ModelBase
    {
        #region Properties
        [LocalDisplayName("PhoneNumber")]
		[LocalDescription("DescriptPhoneNumber")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        [JsonProperty]
        public string Number { get; set; }
        [LocalDisplayName("Comment")]
		[LocalDescription("DescriptCommentPhone")]
        [Column(TypeName = "nvarchar")]
        public string Comment { get; set; }
        [LocalDisplayName("Default")]
		[LocalDescription("DescriptDefaultPhone")]
        [JsonProperty]
        public bool IsDefault { get; set; }
        [LocalDisplayName("PhoneNumberType")]
		[LocalDescription("DescriptPhoneNumberType")]
        [JsonProperty]
        public PhoneNumberType Type { get; set; }

        [NotMappedAttribute]
        private int isValidPhone = 0;
        [NotMapped]
        public int IsValidPhone
        {
            get
            {
                return isValidPhone;
            }
            set
            {
                // Only -1, 0 and 1 are stored; any other value is ignored without error, so
                // setting 5 keeps the previous value, which starts at 0.
                if(value > -2 && value < 2)
                {
                    isValidPhone = value;
                } 
            }
        }

        #endregion

        #region Class Specific
        /// <summary>
        /// Private nested attribute classes resolve the resource keys passed in the attributes
        /// above each time DisplayName or Description is read, so each label follows the
        /// localization resources at lookup time.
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
        /// Same lookup pattern for descriptions, keyed by the DescriptionValue stored in the
        /// constructor.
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
        #endregion
    }

}
