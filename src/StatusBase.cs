/*
 * Database entity describing how a status is shown in a report collection: its names, font,
 * alignment, colors and whether it is disabled. Colors are persisted as ARGB integers that convert
 * to and from unmapped Color properties. A static helper sets list visibility from the disabled
 * flag. Overrides derive the display string and the lowercase filter strings from the localized
 * name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Drawing;
using System.Globalization;

namespace Gartetix.GartetixX.Data
{
    using Newtonsoft.Json;

    public class StatusBase : ModelBase
    {

        [NotMappedAttribute]
        [JsonProperty("ReportItemStatusId")]
        public override int ID
        { get { return ID; } }


        [Column(TypeName = "nvarchar")]
        public string ItemStatusName { get; set; }
        [Column(TypeName = "nvarchar")]
        public string ItemStatusDisplayName { get; set; }
        [NotMapped]
        public virtual string LocalizedItemStatusName { get; set; }
        [NotMapped]
        public CultureInfo Culture { get; set; }
        [Column(TypeName = "nvarchar")]
        public string FontName { get; set; }
        public float FontSize { get; set; }
        public bool FontItalic { get; set; }
        public bool FontUnderline { get; set; }
        public bool FontBold { get; set; }
        public bool IsDefaultType { get; set; }

        /// <summary>
        /// [Index] asks Entity Framework to create a database index on this column.
        /// </summary>
        [Index]
        public bool StatusIsDisabled { get; set; }

        [DefaultValue(Alignment.Left)]
        public Alignment Alignment
        {
            get; set;
        }

        /// <summary>
        /// Stored form of FontForeColor, since Color itself is not mapped; e.g. opaque red is
        /// 0xFFFF0000, which as an Int32 is -65536.
        /// </summary>
        public Int32 FontForeColorArgb
        {
            get { return FontForeColor.ToArgb(); }
            set { FontForeColor = Color.FromArgb(value); }
        }
        [NotMapped]
        public Color FontForeColor { get; set; }

        /// <summary>
        /// Same conversion for the background color; setting either integer replaces the matching
        /// Color value.
        /// </summary>
        public Int32 FontBackColorArgb
        {
            get { return FontBackColor.ToArgb(); }
            set { FontBackColor = Color.FromArgb(value); }
        }
        [NotMapped]
        public Color FontBackColor { get; set; }

        public int ReportCollectionID { get; set; }
        [ForeignKey("ReportCollectionID")]
        public ReportCollection ReportCollection { get; set; }
        /// <summary>
        /// Getter-only virtual with no body here, so it returns null unless a derived class
        /// overrides it.
        /// </summary>
        [NotMapped]
        public virtual string StatusCompleteName { get; }

        [NotMapped]
        public ReportCollectionSetting OverrideSetting { get; set; }

        [NotMapped]
        public virtual bool IsPrinted { get; set; }

        #region Statics

        /// <summary>
        /// A status whose ID matches the model's ID is always made visible, even when disabled;
        /// every other status is visible only when it is not disabled.
        /// </summary>
        public static void SetBindingIsVisibleForStatiList(ModelBase aModel, IEnumerable<StatusBase> aStatusList)
        {
            foreach (var entry in aStatusList)
            {
                if (entry.ID != aModel.ID)
                {
                    if (entry.StatusIsDisabled)
                    {
                        entry.BindingIsVisible = false;
                    }
                    else
                    {
                        entry.BindingIsVisible = true;
                    }
                }
                else
                {
                    entry.BindingIsVisible = true;
                }
            }


        }
        #endregion

        #region Overrides

        [NotMapped]
        public override string DisplayName
        {
            get
            {
                return LocalizedItemStatusName;
            }
        }

        [NotMapped]
        public override string FilterDisplayName
        {
            // Lowercasing uses the current culture, so filter strings can differ between cultures.
            get { return DisplayName.ToLower(); }
        }

        [NotMapped]
        public override string FilterPropertyOne
        {
            get { return DisplayName.ToLower(); }
        }

        [NotMapped]
        public override string FilterPropertyTwo
        {
            get
            {
                // Null or whitespace names give an empty string instead of failing on ToLower.
                if (String.IsNullOrWhiteSpace(ItemStatusName))
                {
                    return String.Empty;
                }
                return ItemStatusName.ToLower();

            }
        }


        #endregion
    }
}
