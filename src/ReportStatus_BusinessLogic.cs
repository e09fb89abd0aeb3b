/*
 * Models a report status row that ties a status type to display formatting and to the reports that
 * use it. Display text is resolved in layers: an explicitly set display name wins, otherwise the
 * enum's description in the status's culture is used. Lowercased variants of these texts serve as
 * filter keys. IsPrinted decides per status type whether a label is printed by reading a
 * collection setting, with OverrideSetting taking precedence over the collection's own setting.
 * CreateStatusWithDefaultValue builds an unsaved status with preset font and colour values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Drawing;
using Newtonsoft.Json;
using Gartetix.GartetixX.Localization;

namespace Gartetix.GartetixX.Data
{
    public class ReportStatus : StatusBase
    {
        /// <summary>
        /// Backing field that the Reports getter creates on first access, so that getter never
        /// returns null, even before Entity Framework fills the collection or after null is
        /// assigned.
        /// </summary>
        private ICollection<Report> _reports;

        #region Public Properties

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        [JsonProperty("ReportStatusID")]
        public override int ID { get { return this.ReportStatusID; } }

        [Key]
        [DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity)]
        public int ReportStatusID { get; set; }

        /// <summary>
        /// DefaultValue only describes a default to tools and serializers and does not assign
        /// StatusType, so a new instance holds the enum's zero value until it is set.
        /// </summary>
        [DefaultValue(ReportStatusType.Draft)]
        [JsonProperty]
        public ReportStatusType StatusType { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public override string LocalizedItemStatusName
        {
            get
            {
                // A whitespace-only display name counts as missing and falls through to the enum
                // description.
                if (!string.IsNullOrWhiteSpace(ItemStatusDisplayName))
                {
                    return ItemStatusDisplayName;
                }
                return EnumHelper.GetDescription(StatusType, Culture);
            }
        }

        public virtual ICollection<Report> Reports
        {
            get { return _reports ?? (_reports = new HashSet<Report>()); }
            set { _reports = value; }
        }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public override string StatusCompleteName
        {
            // Combines the display name with the enum member name. For example, display name
            // "Review copy" with StatusType Draft gives "Review copy (Draft)", and a null display
            // name gives " (Draft)".
            get { return string.Format("{0} ({1})", ItemStatusDisplayName, StatusType); }
        }

        public override bool IsPrinted
        {
            get
            {
                bool result = false;
                // The override setting is used first; the collection's setting applies only when
                // no override is present.
                ReportCollectionSetting setting = OverrideSetting;
                if (setting == null && this.ReportCollection != null && this.ReportCollection.ReportCollectionSetting != null)
                {
                    setting = this.ReportCollection.ReportCollectionSetting;
                }
                // A status with ReportStatusID 0 or lower never reports as printed, whatever the
                // settings say. This includes a status built by CreateStatusWithDefaultValue that
                // has not yet been stored.
                if (setting != null && ReportStatusID > 0)
                {
                    switch (StatusType)
                    {
                        case ReportStatusType.Draft:
                            result = setting.PrintReportStatusLabel_Draft;
                            break;
                        case ReportStatusType.Concept:
                            result = setting.PrintReportStatusLabel_Concept;
                            break;
                        case ReportStatusType.Clearance:
                            result = setting.PrintReportStatusLabel_Clearance;
                            break;
                        case ReportStatusType.WorkingBasis:
                            result = setting.PrintReportStatusLabel_WorkingBasis;
                            break;
                        case ReportStatusType.Rework:
                            result = setting.PrintReportStatusLabel_Rework;
                            break;
                        case ReportStatusType.Sent:
                            result = setting.PrintReportStatusLabel_Sent;
                            break;
                        case ReportStatusType.Revision1:
                            result = setting.PrintReportStatusLabel_Revision1;
                            break;
                        case ReportStatusType.Revision2:
                            result = setting.PrintReportStatusLabel_Revision2;
                            break;
                        case ReportStatusType.ComplementAndAdjustment:
                            result = setting.PrintReportStatusLabel_ComplementAndAdjustment;
                            break;
                        case ReportStatusType.Revision:
                            result = setting.PrintReportStatusLabel_Revision;
                            break;
                        case ReportStatusType.DraftGerman:
                            result = setting.PrintReportStatusLabel_DraftGerman;
                            break;
                        case ReportStatusType.Final:
                            result = setting.PrintReportStatusLabel_Final;
                            break;
                        // Status types without a matching setting flag are not printed.
                        default:
                            result = false;
                            break;
                    }
                }
                return result;
            }
        }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public override string DisplayName
        {
            get { return LocalizedItemStatusName; }
        }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public override string FilterDisplayName
        {
            // Lowercased so that filter matching ignores case. Because it follows DisplayName, a
            // status with a custom display name is filtered by that text.
            get { return DisplayName.ToLower(); }
        }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public override string FilterPropertyOne
        {
            // Unlike LocalizedItemStatusName, this passes null instead of Culture and ignores any
            // custom display name, so this key comes from the enum alone.
            get { return EnumHelper.GetDescription(StatusType, null).ToLower(); }
        }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public override string FilterPropertyTwo
        {
            get
            {
                // Returns an empty string instead of null, so callers can match on the result
                // without a null check.
                if (string.IsNullOrWhiteSpace(ItemStatusName))
                {
                    return string.Empty;
                }
                return ItemStatusName.ToLower();
            }
        }

        #endregion

        #region Public Functions

        public static ReportStatus CreateStatusWithDefaultValue(ReportStatusType aStatusType = ReportStatusType.Draft)
        {
            // The new status has no ID yet, so IsPrinted stays false until it is stored. The
            // foreground colour is yellow with alpha 185 of 255, which makes it partly
            // transparent.
            return new ReportStatus
            {
                ItemStatusName = EnumHelper.GetDescription(aStatusType, null),
                StatusType = aStatusType,
                FontName = "Calibri",
                Alignment = Gartetix.GartetixX.Data.Alignment.Left,
                FontForeColor = Color.FromArgb(185, Color.Yellow),
                FontBackColor = Color.Transparent,
                FontSize = 24f,
                FontBold = true,
                IsDefaultType = false
            };
        }

        #endregion
    }
}
