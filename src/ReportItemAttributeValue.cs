/*
 * Links an attribute value to a report item and turns a stored option ID into the option's short
 * or long text. For Pair attributes, Value holds an option ID as a string. ValueShort and
 * ValueLong look that option up among the attribute's options and return its text, or an empty
 * string. ID and EntityID map the base type's keys onto this row's identity and owning item.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Gartetix.GartetixX.Data
{       
    [TypeConverter(typeof(AttributeValueConverter))]
    public class ReportItemAttributeValue: AttributeValue
    {
        #region fields
        #endregion
        #region properties
        /// <summary>
        /// Identity key generated by the database on insert.
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ReportItemAttributeValueID
        {
            get;
            set;
        }
        public int ReportItemID
        {
            get;
            set;
        }
        [ForeignKey("ReportItemID")]
        public ReportItem ReportItem
        {
            get;
            set;
        }
        [NotMapped, JsonProperty]
        public string ValueShort
        {
            get
            {
                if (Attribute != null)
                {
                    // Only Pair attributes are resolved. The option is matched by comparing each
                    // option's ID as a string with Value, so a Value of "42" matches option 42; no
                    // match or blank text gives "".
                    if (this.Attribute.AttributeDataType == AttributeDataType.Pair && this.Value!= null)
                    {
                        AttributeOption performaceOption = Attribute.AttributeOptions.FirstOrDefault(a => a.AttributeOptionID.ToString() == Value);
                        if (performaceOption != null && !string.IsNullOrWhiteSpace(performaceOption.AttributeOptionShort))
                        {
                            return performaceOption.AttributeOptionShort;
                        }
                    }
                }
                return "";
            }
        }
        [NotMapped, JsonProperty]
        public string ValueLong
        {
            get
            {
                if (Attribute != null)
                {
                    // Same lookup as ValueShort, but returns the option's long text.
                    if (this.Attribute.AttributeDataType == AttributeDataType.Pair && this.Value != null)
                    {
                        AttributeOption performaceOption = Attribute.AttributeOptions.FirstOrDefault(a => a.AttributeOptionID.ToString() == Value);
                        if (performaceOption != null && !string.IsNullOrWhiteSpace(performaceOption.AttributeOptionLong))
                        {
                            return performaceOption.AttributeOptionLong;
                        }
                    }
                }
                return "";
            }
        }
        [NotMapped]
        public override int ID
        {
            // Exposes this row's own key as the generic ID of the base type.
            get
            {
                return ReportItemAttributeValueID;
            }
        }

        [NotMapped]
        public override int EntityID
        {
            // The owning entity is the report item, so EntityID returns the foreign key.
            get
            {
                return ReportItemID;
            }
        }
        #endregion
    }
}
