/*
 * Holds one stored attribute value for an entity and turns its raw Value text into display text,
 * typed grid values and normalized storage text, based on the data type of the linked Attribute.
 * Subclasses supply EntityID, and the members here read only Value, AttributeID, Attribute and
 * AttributeOption. ValueForDataBinding, ValueForGridDataBinding and AttributeValueComplete all
 * produce their text through ConvertAttributeValues, while ValueObjectForGridDataBinding parses
 * Value into a typed object. CheckIfValueIsValid normalizes input per data type, and
 * CheckIncrementalValueAvailability queries the table chosen by the collection type to find the
 * next free number for an incremental attribute. When Attribute is not loaded, most members fall
 * back to the String type or to empty text.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq;
using Newtonsoft.Json;
using Gartetix.GartetixX.Constants;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Equality is by content, not by row: two instances with the same AttributeID and the same
    /// Value compare equal even when they belong to different entities or have different IDs. This
    /// matters when they are kept in sets or used as dictionary keys.
    /// </summary>
    [TypeConverter(typeof(AttributeValueConverter))]
    public abstract class AttributeValue : ModelBase, IEquatable<AttributeValue>
    {
        /// <summary>
        /// Starts at the construction time; the setter below replaces it only with dates after the
        /// year 1753.
        /// </summary>
        private DateTime _lastModifiedDatePublic = DateTime.Now;
        #region Initialization

        protected AttributeValue()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Raw stored text; for list and pair types it holds the chosen option's ID as text, which
        /// ConvertAttributeValues matches against AttributeOptionID.ToString().
        /// </summary>
        [MaxLength]
        public string Value { get; set; }

        public int AttributeID { get; set; }

        public Attribute Attribute { get; set; }

        /// <summary>
        /// Null when no option is chosen, as CheckIfValueIsValid returns for list types called
        /// without an option id.
        /// </summary>
        public int? AttributeOptionID { get; set; }

        public AttributeOption AttributeOption { get; set; }

        public bool Inherited { get; set; }
        #endregion

        #region Model Properties

        /// <summary>
        /// Serialized to JSON under the name AttributeValueID.
        /// </summary>
        [NotMapped]
        [JsonProperty("AttributeValueID")]
        public override int ID { get { return AttributeValueID; } }

        /// <summary>
        /// Each subclass returns the ID of the entity this value belongs to.
        /// </summary>
        [NotMapped]
        public abstract int EntityID { get; }

        /// <summary>
        /// Base answer is false; subclasses may override it.
        /// </summary>
        [NotMapped]
        public virtual bool IsProjectBased => false;

        [NotMapped]
        public int AttributeValueID { get { return this.ID; } }
        #endregion

        #region Methods


        /// <summary>
        /// Dates in the year 1753 or earlier, such as DateTime.MinValue (year 1), are dropped and
        /// the previous date stays. ChangedInLaptopMode is set from RightsManager.IsInOfflineMode
        /// on every assignment, whether the date was kept or dropped.
        /// </summary>
        public DateTime LastModifiedDatePublic
        {
            get => _lastModifiedDatePublic;
            set
            {
                if (value.Year > 1753)
                {
                    _lastModifiedDatePublic = value;
                }

                ChangedInLaptopMode = RightsManager.IsInOfflineMode;
            }
        }
        /// <summary>
        /// Compares AttributeID and Value with ordinal string equality; entity, Inherited and
        /// option fields are ignored, and a null Value differs from an empty one.
        /// </summary>
        public bool Equals(AttributeValue other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return other.Value == Value && other.AttributeID == AttributeID;
        }

        public override bool Equals(object obj)
        {
            return obj is AttributeValue && Equals((AttributeValue)obj);
        }

        /// <summary>
        /// Mixes AttributeID with the Value hash, and both null and empty Value add 0. Equal
        /// objects still get equal hashes because Equals is stricter. Example: AttributeID 7 with
        /// Value null gives (5161 ^ 7) * 397 = 5166 * 397 = 2050902.
        /// </summary>
        public override int GetHashCode()
        {
            // Unchecked lets the multiplications wrap instead of throwing in checked builds.
            unchecked
            {
                var hashCode = 13 * 397;
                hashCode = hashCode ^ AttributeID;
                hashCode = (hashCode * 397) ^ (!string.IsNullOrEmpty(Value) ? Value.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// Handles nulls before calling Equals, so null == null is true and a null on one side only
        /// is false without dereferencing it.
        /// </summary>
        public static bool operator ==(AttributeValue left, AttributeValue right)
        {
            if (ReferenceEquals(left, null) && ReferenceEquals(right, null))
            {
                return true;
            }
            if (ReferenceEquals(left, null))
            {
                return false;
            }

            return left.Equals(right);
        }

        public static bool operator !=(AttributeValue left, AttributeValue right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Display text from ConvertAttributeValues, serialized to JSON under the name Value. JSON
        /// readers therefore get formatted text such as a short date or the Yes/No text, not the
        /// raw stored string.
        /// </summary>
        [NotMapped]
        [JsonProperty("Value")]
        public string ValueForDataBinding { get { return ConvertAttributeValues(this); } }

        /// <summary>
        /// Reads the display text but writes the raw Value, so a written value can read back
        /// differently; for example, a boolean written as "true" reads back as the localized Yes
        /// text.
        /// </summary>
        [NotMapped]
        public string ValueForGridDataBinding { get { return ConvertAttributeValues(this); } set { this.Value = value; } }

        /// <summary>
        /// Parses Value into a typed object for grid cells, chosen by AttributeTypeEnum, which
        /// falls back to String when Attribute is null. Unparsable numbers give 0 of the matching
        /// type, unparsable booleans give false and unparsable dates give null. The setter discards
        /// whatever is assigned.
        /// </summary>
        [NotMapped]
        public object ValueObjectForGridDataBinding
        {
            get
            {
                object value = null;

                switch (this.AttributeTypeEnum)
                {
                    case AttributeDataType.String:
                    case AttributeDataType.Memo:
                    case AttributeDataType.Rtf:
                        // Null becomes an empty string, so text cells do not receive null.
                        if (this.Value != null)
                            value = this.Value;
                        else
                            value = string.Empty;
                        break;
                    case AttributeDataType.Int64:
                    case AttributeDataType.Incremental:
                        long lValueLong;
                        if (long.TryParse(this.Value, out lValueLong))
                            value = lValueLong;
                        else
                            value = (long)0;
                        break;
                    case AttributeDataType.Float:
                        // Parsed with the current culture's number format, so "1.5" and "1,5" can
                        // read differently depending on the user's settings.
                        float lValueDouble;
                        if (float.TryParse(this.Value, out lValueDouble))
                            value = lValueDouble;
                        else
                            value = (float)0;
                        break;
                    case AttributeDataType.Boolean:
                        bool lValueBool;
                        if (bool.TryParse(this.Value, out lValueBool))
                            value = lValueBool;
                        else
                            value = false;
                        break;
                    // Unparsable dates give null rather than a default date.
                    case AttributeDataType.DateTime:
                        DateTime lValueDateTime;
                        if (DateTime.TryParse(this.Value, out lValueDateTime))
                            value = lValueDateTime;
                        else
                            value = null;
                        break;
                    // List and pair values show the loaded AttributeOption object when present,
                    // otherwise the raw Value, which holds the option ID as text.
                    case AttributeDataType.FixedList:
                    case AttributeDataType.EditableList:
                    case AttributeDataType.Pair:
                        value = this.Value;
                        if (this.AttributeOption != null)
                            value = this.AttributeOption;

                        break;
                    default:
                        value = this.Value;
                        break;
                }

                return value;
            }

            set
            {
            }
        }

        /// <summary>
        /// Empty when Attribute is not loaded; serialized to JSON.
        /// </summary>
        [NotMapped]
        [JsonProperty]
        public string AttributeShort
        {
            get
            {
                string lResult = string.Empty;
                if (this.Attribute != null)
                    lResult = this.Attribute.AttributeShort;
                return lResult;
            }
        }

        [NotMapped]
        public string AttributeLong
        {
            get
            {
                string lResult = string.Empty;
                if (this.Attribute != null)
                    lResult = this.Attribute.AttributeLong;
                return lResult;
            }
        }

        /// <summary>
        /// The attribute's AttributeComplete text, then '#', then the display text from
        /// ConvertAttributeValues; empty when Attribute is null.
        /// </summary>
        [NotMapped]
        public string AttributeValueComplete
        {
            get
            {
                string lResult = string.Empty;
                if (this.Attribute != null)
                    lResult = $"{this.Attribute.AttributeComplete}#{ConvertAttributeValues(this)}";

                return lResult;
            }
        }

        [NotMapped]
        public string AttributeComplete
        {
            get
            {
                string value = string.Empty;

                if (this.Attribute != null)
                    value = this.Attribute.AttributeComplete;

                return value;
            }
        }

        /// <summary>
        /// Defaults to String when Attribute is null, so typed conversions treat an unloaded value
        /// as plain text.
        /// </summary>
        [NotMapped]
        public AttributeDataType AttributeTypeEnum
        {
            get
            {
                AttributeDataType value = AttributeDataType.String;

                if (this.Attribute != null)
                    value = this.Attribute.AttributeDataType;

                return value;
            }
        }

        /// <summary>
        /// Returns the data type's description text through EnumHelper, with the String description
        /// as the fallback.
        /// </summary>
        [NotMapped]
        public string AttributeType
        {
            get
            {
                string value = EnumHelper.GetDescription(AttributeDataType.String);
                if (this.Attribute != null)
                    value = EnumHelper.GetDescription(this.Attribute.AttributeDataType);

                return value;
            }
        }

        /// <summary>
        /// An attribute with no ProjectID counts as central; an unloaded Attribute gives false.
        /// </summary>
        [NotMapped]
        public bool IsCentral
        {
            get
            {
                bool lResult = false;
                if (this.Attribute != null)
                    lResult = !this.Attribute.ProjectID.HasValue;
                return lResult;
            }
        }

        /// <summary>
        /// Builds display text from the linked Attribute's data type. With no Attribute, the raw
        /// Value is returned, or empty text when it is null or whitespace. A null argument throws,
        /// since Attribute is read first. Date, boolean and pair branches that find nothing to show
        /// fall through to the empty string at the end of the Attribute block.
        /// </summary>
        public static string ConvertAttributeValues(AttributeValue lAttributeValue)
        {
            if (lAttributeValue.Attribute != null)
            {
                if (lAttributeValue.Attribute.AttributeDataType == AttributeDataType.DateTime)
                {
                    DateTime lDate;
                    // Formatted with the localized short date pattern; a Value that does not parse
                    // as a date yields empty text, not the raw text.
                    if (DateTime.TryParse(lAttributeValue.Value, out lDate))
                        return lDate.ToString(ProLocalization.ShortDatePattern);
                }
                else if (lAttributeValue.Attribute.AttributeDataType == AttributeDataType.Boolean)
                {
                    bool lValue = false;
                    // Only "true" or "false" in any letter case parse; anything else, such as "1",
                    // ends as empty text.
                    if (bool.TryParse(lAttributeValue.Value, out lValue))
                    {
                        if (!lValue)
                            return ProLocalization.resMan.GetString("No");

                        return ProLocalization.resMan.GetString("Yes");
                    }
                }
                else if (lAttributeValue.Attribute.AttributeDataType == AttributeDataType.EditableList || lAttributeValue.Attribute.AttributeDataType == AttributeDataType.FixedList)
                {
                    if (!string.IsNullOrWhiteSpace(lAttributeValue.Value))
                    {
                        // Finds the option whose ID, as text, equals Value; for example, Value
                        // "42" matches option 42. An unknown ID or a blank short text gives empty
                        // text.
                        AttributeOption lOption = lAttributeValue.Attribute.AttributeOptions.FirstOrDefault(a => a.AttributeOptionID.ToString() == lAttributeValue.Value);
                        if (lOption != null && !string.IsNullOrWhiteSpace(lOption.AttributeOptionShort))
                            return lOption.AttributeOptionShort;
                        return string.Empty;
                    }

                    return string.Empty;
                }
                else if (lAttributeValue.Attribute.AttributeDataType == AttributeDataType.Pair)
                {
                    if (lAttributeValue.Value != null)
                    {
                        // The option must have a non-blank long text, yet the returned text is
                        // AttributeOptionComplete; no match or a blank long text falls through to
                        // empty text.
                        AttributeOption lOption = lAttributeValue.Attribute.AttributeOptions.FirstOrDefault(a => a.AttributeOptionID.ToString() == lAttributeValue.Value);
                        if (lOption != null && !string.IsNullOrWhiteSpace(lOption.AttributeOptionLong))
                            return lOption.AttributeOptionComplete;
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                else if (lAttributeValue.Attribute.AttributeDataType == AttributeDataType.Memo)
                {
                    if (lAttributeValue.Value != null)
                    {
                        // Shows at most the first 20 characters, so a 50-character memo returns
                        // only its first 20. An empty memo shows the localized MemoText
                        // placeholder instead.
                        string lResult = lAttributeValue.Value.Length > 20 ? lAttributeValue.Value.Substring(0, 20) : lAttributeValue.Value;
                        if (lResult.Length <= 0)
                            lResult = ProLocalization.resMan.GetString("MemoText");

                        return lResult;
                    }

                    return string.Empty;
                }
                else if (lAttributeValue.Attribute.AttributeDataType == AttributeDataType.Rtf)
                {
                    // Rich text always shows the localized RTFText placeholder, whatever Value
                    // holds.
                    return ProLocalization.resMan.GetString("RTFText");
                }
                else if (!string.IsNullOrWhiteSpace(lAttributeValue.Value))
                {
                    return lAttributeValue.Value;
                }

                return string.Empty;
            }

            if (!string.IsNullOrWhiteSpace(lAttributeValue.Value))
                return lAttributeValue.Value;

            return string.Empty;
        }
        /// <summary>
        /// Finds the next free number for an incremental attribute and returns it as
        /// aNewIncremental, with aNextIncremental one higher. The start is DefaultValue parsed as
        /// an int. Only when some value of this attribute in the table picked by aType matches
        /// DefaultValue does the number move on from the largest stored value. Any exception,
        /// including the overflow check at the end, is logged and gives false.
        /// </summary>
        public bool CheckIncrementalValueAvailability(CurrentUserEnvironment aEnvironment, Entities aContext, AttributeValueCollectionType aType, out string aNewIncremental, out string aNextIncremental)
        {
            // Both outputs start as "0", so callers get defined text even if the lookup throws
            // early.
            aNewIncremental = "0";
            aNextIncremental = "0";
            bool lResult = true;
            int lIncremental = 0;

            try
            {
                Attribute lAttribute = this.Attribute;
                if (lAttribute == null)
                {
                    // Falls back to the context when the navigation property is not loaded; if no
                    // such attribute exists, the outputs end as "0" and "1".
                    lAttribute = aContext.Attributes.FirstOrDefault(s => s.AttributeID == this.AttributeID);
                }

                if (lAttribute != null)
                {
                    // set default value
                    string lOldValue = lAttribute.DefaultValue; // e.g. 100
                    // A parse failure leaves 0, so a blank or non-numeric DefaultValue starts the
                    // count at 0.
                    int.TryParse(lOldValue, out lIncremental);

                    // Each case runs the same steps against a different table; a collection type
                    // without a case keeps the DefaultValue number.
                    switch (aType)
                    {
                        case AttributeValueCollectionType.Folder:
                            // DbFunctions.Like runs as an SQL LIKE, so % or _ in DefaultValue act
                            // as wildcards rather than literal characters.
                            if (aContext.FolderAttributeValues.Any(s => s.AttributeID == lAttribute.AttributeID && DbFunctions.Like(s.Value, lAttribute.DefaultValue)))
                            {
                                string[] lValues = aContext.FolderAttributeValues.Where(s => s.AttributeID == lAttribute.AttributeID).Select(s => s.Value).ToArray();
                                // Max compares strings, not numbers, so "99" beats "100". With
                                // values "99" and "100", raising gives 100, and the loop below
                                // then moves past the stored "100" to 101.
                                lOldValue = lValues.Max(); // 1 1e 1h
                                // A largest value that is not a plain integer, such as "1e",
                                // parses as 0 and becomes 1.
                                ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental); // 2

                                // Checks the whole table without filtering by AttributeID, so a
                                // number already used by any attribute in this table is skipped
                                // too; each hit raises the candidate by one.
                                while (aContext.FolderAttributeValues.Any(s => DbFunctions.Like(s.Value, lOldValue)))
                                {
                                    ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental);
                                }
                            }

                            break;
                        case AttributeValueCollectionType.Project:
                            if (aContext.ProjectAttributeValues.Any(s => s.AttributeID == lAttribute.AttributeID && DbFunctions.Like(s.Value, lAttribute.DefaultValue)))
                            {
                                string[] lValues = aContext.ProjectAttributeValues.Where(s => s.AttributeID == lAttribute.AttributeID).Select(s => s.Value).ToArray();
                                lOldValue = lValues.Max(); // 1 1e 1h
                                ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental); // 2

                                while (aContext.ProjectAttributeValues.Any(s => DbFunctions.Like(s.Value, lOldValue)))
                                {
                                    ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental);
                                }
                            }

                            break;
                        case AttributeValueCollectionType.Image:
                            if (aContext.ImageAttributeValues.Any(s => s.AttributeID == lAttribute.AttributeID && DbFunctions.Like(s.Value, lAttribute.DefaultValue)))
                            {
                                string[] lValues = aContext.ImageAttributeValues.Where(s => s.AttributeID == lAttribute.AttributeID).Select(s => s.Value).ToArray();
                                lOldValue = lValues.Max(); // 1 1e 1h
                                ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental); // 2

                                while (aContext.ImageAttributeValues.Any(s => DbFunctions.Like(s.Value, lOldValue)))
                                {
                                    ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental);
                                }
                            }

                            break;
                        case AttributeValueCollectionType.Plan:
                            if (aContext.PlanAttributeValues.Any(s => s.AttributeID == lAttribute.AttributeID && DbFunctions.Like(s.Value, lAttribute.DefaultValue)))
                            {
                                string[] lValues = aContext.PlanAttributeValues.Where(s => s.AttributeID == lAttribute.AttributeID).Select(s => s.Value).ToArray();
                                lOldValue = lValues.Max(); // 1 1e 1h
                                ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental); // 2

                                while (aContext.PlanAttributeValues.Any(s => DbFunctions.Like(s.Value, lOldValue)))
                                {
                                    ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental);
                                }
                            }

                            break;
                        case AttributeValueCollectionType.ReportCollection:
                            if (aContext.ReportCollectionAttributeValues.Any(s => s.AttributeID == lAttribute.AttributeID && DbFunctions.Like(s.Value, lAttribute.DefaultValue)))
                            {
                                string[] lValues = aContext.ReportCollectionAttributeValues.Where(s => s.AttributeID == lAttribute.AttributeID).Select(s => s.Value).ToArray();
                                lOldValue = lValues.Max(); // 1 1e 1h
                                ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental); // 2

                                while (aContext.ReportCollectionAttributeValues.Any(s => DbFunctions.Like(s.Value, lOldValue)))
                                {
                                    ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental);
                                }
                            }

                            break;
                        case AttributeValueCollectionType.ImageCollection:
                            if (aContext.ImageCollectionAttributeValues.Any(s => s.AttributeID == lAttribute.AttributeID && DbFunctions.Like(s.Value, lAttribute.DefaultValue)))
                            {
                                string[] lValues = aContext.ImageCollectionAttributeValues.Where(s => s.AttributeID == lAttribute.AttributeID).Select(s => s.Value).ToArray();
                                lOldValue = lValues.Max(); // 1 1e 1h
                                ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental); // 2

                                while (aContext.ImageCollectionAttributeValues.Any(s => DbFunctions.Like(s.Value, lOldValue)))
                                {
                                    ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental);
                                }
                            }

                            break;
                        case AttributeValueCollectionType.PlanCollection:
                            if (aContext.PlanCollectionAttributeValues.Any(s => s.AttributeID == lAttribute.AttributeID && DbFunctions.Like(s.Value, lAttribute.DefaultValue)))
                            {
                                string[] lValues = aContext.PlanCollectionAttributeValues.Where(s => s.AttributeID == lAttribute.AttributeID).Select(s => s.Value).ToArray();
                                lOldValue = lValues.Max(); // 1 1e 1h
                                ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental); // 2

                                while (aContext.PlanCollectionAttributeValues.Any(s => DbFunctions.Like(s.Value, lOldValue)))
                                {
                                    ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental);
                                }
                            }

                            break;
                        case AttributeValueCollectionType.Company:
                            if (aContext.CompanyAttributeValues.Any(s => s.AttributeID == lAttribute.AttributeID && DbFunctions.Like(s.Value, lAttribute.DefaultValue)))
                            {
                                string[] lValues = aContext.CompanyAttributeValues.Where(s => s.AttributeID == lAttribute.AttributeID).Select(s => s.Value).ToArray();
                                lOldValue = lValues.Max(); // 1 1e 1h
                                ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental); // 2

                                while (aContext.CompanyAttributeValues.Any(s => DbFunctions.Like(s.Value, lOldValue)))
                                {
                                    ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental);
                                }
                            }

                            break;
                        case AttributeValueCollectionType.Employee:
                            if (aContext.EmployeeAttributeValues.Any(s => s.AttributeID == lAttribute.AttributeID && DbFunctions.Like(s.Value, lAttribute.DefaultValue)))
                            {
                                string[] lValues = aContext.EmployeeAttributeValues.Where(s => s.AttributeID == lAttribute.AttributeID).Select(s => s.Value).ToArray();
                                lOldValue = lValues.Max(); // 1 1e 1h
                                ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental); // 2

                                while (aContext.EmployeeAttributeValues.Any(s => DbFunctions.Like(s.Value, lOldValue)))
                                {
                                    ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental);
                                }
                            }

                            break;
                        case AttributeValueCollectionType.QRCode:
                            if (aContext.QRCodeAttributeValues.Any(s => s.AttributeID == lAttribute.AttributeID && DbFunctions.Like(s.Value, lAttribute.DefaultValue)))
                            {
                                string[] lValues = aContext.QRCodeAttributeValues.Where(s => s.AttributeID == lAttribute.AttributeID).Select(s => s.Value).ToArray();
                                lOldValue = lValues.Max(); // 1 1e 1h
                                ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental); // 2

                                while (aContext.QRCodeAttributeValues.Any(s => DbFunctions.Like(s.Value, lOldValue)))
                                {
                                    ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental);
                                }
                            }

                            break;

                        case AttributeValueCollectionType.Report:
                            if (aContext.ReportAttributeValues.Any(s => s.AttributeID == lAttribute.AttributeID && DbFunctions.Like(s.Value, lAttribute.DefaultValue)))
                            {
                                string[] lValues = aContext.ReportAttributeValues.Where(s => s.AttributeID == lAttribute.AttributeID).Select(s => s.Value).ToArray();
                                lOldValue = lValues.Max(); // 1 1e 1h
                                ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental); // 2

                                while (aContext.ReportAttributeValues.Any(s => DbFunctions.Like(s.Value, lOldValue)))
                                {
                                    ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental);
                                }
                            }

                            break;

                        case AttributeValueCollectionType.ReportItem:
                            if (aContext.ReportItemAttributeValues.Any(s => s.AttributeID == lAttribute.AttributeID && DbFunctions.Like(s.Value, lAttribute.DefaultValue)))
                            {
                                string[] lValues = aContext.ReportItemAttributeValues.Where(s => s.AttributeID == lAttribute.AttributeID).Select(s => s.Value).ToArray();
                                lOldValue = lValues.Max(); // 1 1e 1h
                                ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental); // 2

                                while (aContext.ReportItemAttributeValues.Any(s => DbFunctions.Like(s.Value, lOldValue)))
                                {
                                    ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental);
                                }
                            }

                            break;
                        case AttributeValueCollectionType.Marker:
                            if (aContext.MarkerAttributeValues.Any(s => s.AttributeID == lAttribute.AttributeID && DbFunctions.Like(s.Value, lAttribute.DefaultValue)))
                            {
                                string[] lValues = aContext.MarkerAttributeValues.Where(s => s.AttributeID == lAttribute.AttributeID).Select(s => s.Value).ToArray();
                                lOldValue = lValues.Max(); // 1 1e 1h
                                ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental); // 2

                                while (aContext.MarkerAttributeValues.Any(s => DbFunctions.Like(s.Value, lOldValue)))
                                {
                                    ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental);
                                }
                            }

                            break;

                        case AttributeValueCollectionType.TaskItem:
                            if (aContext.TaskItemAttributeValues.Any(s => s.AttributeID == lAttribute.AttributeID && DbFunctions.Like(s.Value, lAttribute.DefaultValue)))
                            {
                                string[] lValues = aContext.TaskItemAttributeValues.Where(s => s.AttributeID == lAttribute.AttributeID).Select(s => s.Value).ToArray();
                                lOldValue = lValues.Max(); // 1 1e 1h
                                ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental); // 2

                                while (aContext.TaskItemAttributeValues.Any(s => DbFunctions.Like(s.Value, lOldValue)))
                                {
                                    ParseAndRaiseIncremental(lOldValue, out lOldValue, out lIncremental);
                                }
                            }

                            break;
                    }
                }

                // Example: DefaultValue "100" with stored "100" and "105" gives New "106" and Next
                // "107" when 106 is not yet taken.
                aNewIncremental = lIncremental.ToString();
                int lNextIncremental = lIncremental + 1;
                aNextIncremental = lNextIncremental.ToString();

                // True only when adding one wraps int.MaxValue around to int.MinValue; the
                // exception is caught below, after the outputs already hold those texts.
                if (lIncremental >= lNextIncremental)
                    throw new Exception(string.Format("New- and- Next IncrementalValue are Invalid. New: {0} Next: {1}", aNewIncremental, aNextIncremental));
            }
            catch (Exception e1)
            {
                // Logs with this value's IDs and reports false; the out values keep whatever was
                // last assigned to them.
                aEnvironment.Log(ErrorLogLevel.Error, this, string.Format("Error while handling new IncrementalValue for AttributeValueId: {0} AttributeId: {1}", this.AttributeValueID, this.AttributeID), e1);
                lResult = false;
            }

            return lResult;
        }

        /// <summary>
        /// Parses the text, using 0 when it is not an integer, adds one, and returns both the
        /// number and its text; for example, "41" gives 42 and "42".
        /// </summary>
        private static void ParseAndRaiseIncremental(string aOldValue, out string aValue, out int aIncremental)
        {
            int.TryParse(aOldValue, out aIncremental);
            aIncremental = aIncremental + 1;
            aValue = aIncremental.ToString();
        }

        /// <summary>
        /// Normalizes a raw value into the text stored for aType and returns it in aValidValue;
        /// list types also return the option ID. Invalid input is mostly replaced with a default
        /// rather than rejected. False comes only from an exception, in which case aValidValue
        /// stays empty and aValidOptionId stays null.
        /// </summary>
        public static bool CheckIfValueIsValid(CurrentUserEnvironment aEnvironment, AttributeDataType aType, string aValue, int? aOptionId, out string aValidValue, out int? aValidOptionId)
        {
            aValidValue = string.Empty;
            aValidOptionId = null;
            bool lValid = true;

            try
            {
                switch (aType)
                {
                    case AttributeDataType.String:
                    case AttributeDataType.Memo:
                    case AttributeDataType.Rtf:
                        // Text types keep their input; null becomes empty text.
                        aValue = aValue != null ? aValue.ToString() : string.Empty;
                        break;
                    case AttributeDataType.Int64:
                    case AttributeDataType.Incremental:
                        long lValueLong;
                        // Numeric text is rewritten in plain form, so "007" becomes "7"; null or
                        // non-numeric input becomes "0".
                        if (aValue != null && long.TryParse(aValue.ToString(), out lValueLong))
                            aValue = lValueLong.ToString();
                        else
                            aValue = "0";
                        break;
                    case AttributeDataType.Float:
                        float lValueFloat;
                        // Both parse and output use the current culture, so the stored text
                        // follows the user's number format.
                        if (aValue != null && float.TryParse(aValue.ToString(), out lValueFloat))
                            aValue = lValueFloat.ToString();
                        else
                            aValue = "0";
                        break;
                    case AttributeDataType.Boolean:
                        bool lValueBool;
                        // Stored as "True" or "False"; anything unparsable, including null,
                        // becomes "False".
                        if (aValue != null && bool.TryParse(aValue.ToString(), out lValueBool))
                        {
                            if (lValueBool)
                                aValue = "True";
                            else
                                aValue = "False";
                        }
                        else
                            aValue = "False";

                        break;
                    case AttributeDataType.DateTime:
                        DateTime lValueDateTime;
                        // Dates must lie after GartetixConstant.DateTimeDbMinValue. The time part
                        // is cut off and the date is written in the current culture's format, so 5
                        // March at 14:30 is stored as midnight of 5 March. Other input becomes
                        // empty text.
                        if (aValue != null && DateTime.TryParse(aValue.ToString(), out lValueDateTime) && lValueDateTime > GartetixConstant.DateTimeDbMinValue)
                            aValue = new DateTime(lValueDateTime.Year, lValueDateTime.Month, lValueDateTime.Day).ToString();
                        else
                            aValue = string.Empty;
                        break;
                    case AttributeDataType.FixedList:
                    case AttributeDataType.EditableList:
                    case AttributeDataType.Pair:
                        // With an option ID, the stored text becomes that ID, so 42 gives "42",
                        // which matches the lookups in ConvertAttributeValues. Without one, the
                        // input text passes through and aValidOptionId stays null.
                        if (aOptionId != null)
                        {
                            aValidOptionId = aOptionId;
                            aValue = aValidOptionId.ToString();
                        }

                        break;
                }

                // Types without a case keep the input unchanged, including null.
                aValidValue = aValue;
            }
            catch (Exception e)
            {
                // Logs the value text, or NULL when it is null, together with the type, then
                // returns false.
                aEnvironment.Log(ErrorLogLevel.Error, "AttributeValue.CheckIfValueIsValid", string.Format("Error while checking validity of value: {0} Type: {1}", aValue != null ? aValue : "NULL", aType), e);
                lValid = false;
            }

            return lValid;
        }
        #endregion

    }
}
