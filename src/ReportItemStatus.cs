/*
 * Models a report item status per report collection. The static helpers look up the collection's
 * default status of a type and create and save one when none exists, or assemble a full set
 * covering every ReportItemStatusType value. Instance properties derive display and filter text
 * from the display name or the enum description. IsPrinted decides, from the collection settings,
 * whether the status label is printed. SetBindingIsVisibleForStatiList sets BindingIsVisible on
 * each status offered to one report item, based on the item's place in a parent/child tree and its
 * parent's status.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Drawing;
using System.Linq;
using Newtonsoft.Json;


namespace Gartetix.GartetixX.Data
{
    public class ReportItemStatus : StatusBase
	{
		#region *** Constructors ***
		#region *** Static Constructor ***
		/// <summary>
		/// Gets the default open status (or the default resubmission status) of the given ReportCollection; creates a default open status if none exists
		/// </summary>
		/// <param name="aReportCollectionID">ID of the current ReportCollection</param>
		/// <param name="aContext">Current RepoaCollectionmanagement Entity-Context</param>
		/// <param name="aStatusIsResubmission">true if the given status is the resubmission state</param>
		/// <returns>reference of the given status</returns>
		public static ReportItemStatus GetOrCreateDefaultOpenStatus(int aReportCollectionID, Entities aContext, bool aStatusIsResubmission = false)
		{
			// Only Open statuses are searched when the flag is false, and only Resubmission
			// statuses when it is true. Each search prefers an entry marked IsDefaultType and
			// otherwise takes the first of that type.
			if (!aStatusIsResubmission)
			{
				if (aContext.ReportItemStatus.Any(s => (s.ReportCollectionID == aReportCollectionID) && (s.StatusType == ReportItemStatusType.Open)))
				{
					var s = aContext.ReportItemStatus.FirstOrDefault(i => (i.ReportCollectionID == aReportCollectionID) && (i.StatusType == ReportItemStatusType.Open) && (i.IsDefaultType == true));
					if (s == null)
					{
						s = aContext.ReportItemStatus.FirstOrDefault(i => (i.ReportCollectionID == aReportCollectionID) && (i.StatusType == ReportItemStatusType.Open));
					}
					return s;
				}
			}
			if (aStatusIsResubmission)
			{
				if (aContext.ReportItemStatus.Any(s => (s.ReportCollectionID == aReportCollectionID) && (s.StatusType == ReportItemStatusType.Resubmission)))
				{
					var s = aContext.ReportItemStatus.FirstOrDefault(i => (i.ReportCollectionID == aReportCollectionID) && (i.StatusType == ReportItemStatusType.Resubmission) && (i.IsDefaultType == true));
					if (s == null)
					{
						s = aContext.ReportItemStatus.FirstOrDefault(i => (i.ReportCollectionID == aReportCollectionID) && (i.StatusType == ReportItemStatusType.Resubmission));
					}
					return s;
				}
			}
			//Otherwise, create a default status in the database

			using (var ctxt = CurrentState.GetDefaultEntities(false))
			{
				// The new status is added and saved through a separate context from CurrentState,
				// not through aContext. aContext does not track the returned entity and will not
				// see it until it reloads.
				var reportItemStatus = new ReportItemStatus();
				reportItemStatus.ItemStatusName = Gartetix.GartetixX.Localization.ProLocalization.resMan.GetString("StatusOpen") + "_" + Gartetix.GartetixX.Localization.ProLocalization.resMan.GetString("Default");
				reportItemStatus.StatusType = ReportItemStatusType.Open;
				reportItemStatus.FontName = "Calibri";
				reportItemStatus.Alignment = Gartetix.GartetixX.Data.Alignment.Left;
				reportItemStatus.FontForeColor = System.Drawing.Color.Black;
				reportItemStatus.FontBackColor = System.Drawing.Color.Transparent;
				reportItemStatus.FontSize = 12;
				reportItemStatus.IsDefaultType = true;
				reportItemStatus.ReportCollectionID = aReportCollectionID;

				ctxt.ReportItemStatus.Add(reportItemStatus);
				// A failed save is logged as a warning and null is returned, so callers must
				// handle a null status.
				try
				{
					ctxt.SaveChanges();
				}
				catch (Exception ex)
				{
					Gartetix.GartetixX.Log.ErrorLogger.StaticLogger.Log(Gartetix.GartetixX.Log.ErrorLogLevel.Warn, "ReportItemStatus.GetOrCreateDefaultOpenStatus", "Error creating/saving DefaultOpenStatus for CollectionID: " + aReportCollectionID.ToString() + " .", ex);
					return null;
				}
				return reportItemStatus;
			}
		}

		/// <summary>
		/// Gets the default one-time-info status of the given ReportCollection; creates it if none exists
		/// </summary>
		/// <param name="aReportCollectionID">ID of the current ReportCollection</param>
		/// <param name="aContext">Current RepoaCollectionmanagement Entity-Context</param>
		/// <returns>reference of the given status</returns>
		public static ReportItemStatus GetOrCreateDefaultOneTimeInfoStatus(int aReportCollectionID, Entities aContext)
		{
			// Lookup order matches the Open variant: an IsDefaultType entry of this type first,
			// then any entry of this type.
			if (aContext.ReportItemStatus.Any(s => (s.ReportCollectionID == aReportCollectionID) && (s.StatusType == ReportItemStatusType.OneTimeInfo)))
			{
				var s = aContext.ReportItemStatus.FirstOrDefault(i => (i.ReportCollectionID == aReportCollectionID) && (i.StatusType == ReportItemStatusType.OneTimeInfo) && (i.IsDefaultType == true));
				if (s == null)
				{
					s = aContext.ReportItemStatus.FirstOrDefault(i => (i.ReportCollectionID == aReportCollectionID) && (i.StatusType == ReportItemStatusType.OneTimeInfo));
				}
				return s;
			}

			// The new status is created and saved in its own context. On a failed save a warning
			// is logged and null is returned.
			using (var ctxt = CurrentState.GetDefaultEntities(false))
			{
				var reportItemStatus = new ReportItemStatus();
				reportItemStatus.ItemStatusName = Gartetix.GartetixX.Localization.ProLocalization.resMan.GetString("StatusOneTimeInfo") + "_" + Gartetix.GartetixX.Localization.ProLocalization.resMan.GetString("Default");
				reportItemStatus.StatusType = ReportItemStatusType.OneTimeInfo;
				reportItemStatus.FontName = "Calibri";
				reportItemStatus.Alignment = Gartetix.GartetixX.Data.Alignment.Left;
				reportItemStatus.FontForeColor = System.Drawing.Color.Black;
				reportItemStatus.FontBackColor = System.Drawing.Color.Transparent;
				reportItemStatus.FontSize = 12;
				reportItemStatus.IsDefaultType = true;
				reportItemStatus.ReportCollectionID = aReportCollectionID;
				ctxt.ReportItemStatus.Add(reportItemStatus);
				try
				{
					ctxt.SaveChanges();
				}
				catch (Exception ex)
				{
					Gartetix.GartetixX.Log.ErrorLogger.StaticLogger.Log(Gartetix.GartetixX.Log.ErrorLogLevel.Warn, "ReportItemStatus.GetOrCreateDefaultOneTimeInfoStatus", "Error creating/saving DefaultOneTimeInfoStatus for CollectionID: " + aReportCollectionID.ToString() + " .", ex);
					return null;
				}
				return reportItemStatus;
			}
		}

		/// <summary>
		/// Gets the default permanent-template status of the given ReportCollection; creates it if none exists
		/// </summary>
		/// <param name="aReportCollectionID">ID of the current ReportCollection</param>
		/// <param name="aContext">Current ReportCollectionmanagement Entity-Context</param>
		/// <returns>reference of the given status</returns>
		public static ReportItemStatus GetOrCreateDefaultPermanentTemplateStatus(int aReportCollectionID, Entities aContext)
		{
			// Lookup order matches the other variants: an IsDefaultType entry of this type first,
			// then any entry of this type.
			if (aContext.ReportItemStatus.Any(s => (s.ReportCollectionID == aReportCollectionID) && (s.StatusType == ReportItemStatusType.PermanentTemplate)))
			{
				var s = aContext.ReportItemStatus.FirstOrDefault(i => (i.ReportCollectionID == aReportCollectionID) && (i.StatusType == ReportItemStatusType.PermanentTemplate) && (i.IsDefaultType == true));
				if (s == null)
				{
					s = aContext.ReportItemStatus.FirstOrDefault(i => (i.ReportCollectionID == aReportCollectionID) && (i.StatusType == ReportItemStatusType.PermanentTemplate));
				}
				return s;
			}

			// The new status is created and saved in its own context. On a failed save a warning
			// is logged and null is returned.
			using (var ctxt = CurrentState.GetDefaultEntities(false))
			{
				var reportItemStatus = new ReportItemStatus();
				reportItemStatus.ItemStatusName = Gartetix.GartetixX.Localization.ProLocalization.resMan.GetString("StatusPermanent") + "_" + Gartetix.GartetixX.Localization.ProLocalization.resMan.GetString("Default");
				reportItemStatus.StatusType = ReportItemStatusType.PermanentTemplate;
				reportItemStatus.FontName = "Calibri";
				reportItemStatus.Alignment = Gartetix.GartetixX.Data.Alignment.Left;
				reportItemStatus.FontForeColor = System.Drawing.Color.Black;
				reportItemStatus.FontBackColor = System.Drawing.Color.Transparent;
				reportItemStatus.FontSize = 12;
				reportItemStatus.IsDefaultType = true;
				reportItemStatus.ReportCollectionID = aReportCollectionID;
				ctxt.ReportItemStatus.Add(reportItemStatus);
				try
				{
					ctxt.SaveChanges();
				}
				catch (Exception ex)
				{
					Gartetix.GartetixX.Log.ErrorLogger.StaticLogger.Log(Gartetix.GartetixX.Log.ErrorLogLevel.Warn, "ReportItemStatus.GetOrCreateDefaultPermanentTemplateStatus", "Error creating/saving DefaultPermanentTemplateStatus for CollectionID: " + aReportCollectionID.ToString() + " .", ex);
					return null;
				}
				return reportItemStatus;
			}
		}

		/// <summary>
		/// Gets the default set of ReportItemStatus types for the given ReportCollection
		/// </summary>
		/// <param name="aReportCollectionID">ID of the current ReportCollection</param>
		/// <param name="aContext">Current ReportCollectionmanagement Entity-Context</param>
		/// <returns><code>List<ReportItemStatus></code> of default statustypes</returns>
		public static List<ReportItemStatus> CreateOrGetDefaultStatusSet(int aReportCollectionID, Entities aContext)
		{
			// The list has one entry per enum value, in enum order. Existing rows are taken as
			// found, without preferring the default-marked one.
			List<ReportItemStatus> liReportItemStatus = new List<ReportItemStatus>();
			foreach (ReportItemStatusType statusType in Enum.GetValues(typeof(ReportItemStatusType)))
			{
				if (aContext.ReportItemStatus.Any(s => s.ReportCollectionID == aReportCollectionID && s.StatusType == statusType))
				{
					liReportItemStatus.Add(aContext.ReportItemStatus.FirstOrDefault(s => s.ReportCollectionID == aReportCollectionID && s.StatusType == statusType));
				}
				else
				{
					// A missing status is named from the enum description plus "_" and the
					// localized word for Default. It is only added to aContext, not saved, so the
					// caller must call SaveChanges on that context.
					var ReportItemStatus = new ReportItemStatus();
					ReportItemStatus.ItemStatusName = Gartetix.GartetixX.Data.EnumHelper.GetDescription(statusType) + "_" + Gartetix.GartetixX.Localization.ProLocalization.resMan.GetString("Default"); ;
					ReportItemStatus.ReportCollectionID = aReportCollectionID;
					ReportItemStatus.StatusType = statusType;
					ReportItemStatus.FontName = "Calibri";
					ReportItemStatus.Alignment = Gartetix.GartetixX.Data.Alignment.Left;
					ReportItemStatus.FontForeColor = System.Drawing.Color.Black;
					ReportItemStatus.FontBackColor = System.Drawing.Color.Transparent;
					ReportItemStatus.FontSize = 12;
					ReportItemStatus.IsDefaultType = true;
					liReportItemStatus.Add(ReportItemStatus);
					aContext.ReportItemStatus.Add(ReportItemStatus);
				}
			}
			return liReportItemStatus;
		}

		/// <summary>
		/// Gets the default set of ReportItemStatus types for the given ReportCollection
		/// </summary>
		/// <param name="aReportCollectionID">ID of the current ReportCollection</param>
		/// <returns><code>List<ReportItemStatus></code> of default statustypes</returns>
		public static List<ReportItemStatus> CreateOrGetDefaultStatusSet(int aReportCollectionID)
		{
			// This overload owns its context and saves the statuses created by the other overload
			// before returning them.
			using (var ctxt = CurrentState.GetDefaultEntities(false))
			{
				var liReportItemStatus = CreateOrGetDefaultStatusSet(aReportCollectionID, ctxt);
				ctxt.SaveChanges();
				return liReportItemStatus;
			}
		}

		/// <summary>
		/// Gets a ReportItemStatus with default external settings (only the StatuType has to be passed in)
		/// </summary>
		/// <param name="aStatusType">the given standard statustype</param>
		/// <returns><code>ReportItemStatus</code> with default settings</returns>
		public static ReportItemStatus CreateStatusWithDefaultValue(ReportItemStatusType aStatusType = ReportItemStatusType.Open)
		{
			// The status is not added to any context. It gets no name and no collection ID, and
			// IsDefaultType stays false.
			var reportItemStatus = new ReportItemStatus();
			reportItemStatus.StatusType = aStatusType;
			reportItemStatus.FontName = "Calibri";
			reportItemStatus.Alignment = Gartetix.GartetixX.Data.Alignment.Left;
			reportItemStatus.FontForeColor = System.Drawing.Color.Black;
			reportItemStatus.FontBackColor = System.Drawing.Color.Transparent;
			reportItemStatus.FontSize = 12;
			reportItemStatus.IsDefaultType = false;
			return reportItemStatus;
		}
		#endregion 
		#endregion *** Constructor ***

		#region *** Properties ***
		[Key]
		[DatabaseGenerated(DatabaseGeneratedOption.Identity)]
		public int ItemStatusID { get; set; }

		/// <summary>
		/// need to have the json property mapping for Model Converter to work properly 
		/// </summary>
		[NotMapped]
		[JsonProperty("ReportItemStatusId")]
		public override int ID => ItemStatusID;

		[DefaultValue(ReportItemStatusType.Open)]
		[JsonProperty]
		public ReportItemStatusType StatusType { get; set; }

		/// <summary>
		/// Backing field for ReportItems, created lazily as an empty HashSet on first read.
		/// </summary>
		private ICollection<ReportItem> _reportItems;
		#endregion

		#region *** Calculated Properties ***
		[NotMapped]
		public override string LocalizedItemStatusName
		{
			get
			{
				// A non-blank display name wins; otherwise the enum description is localized for
				// this status's Culture.
				if (!string.IsNullOrWhiteSpace(ItemStatusDisplayName))
				{
					return ItemStatusDisplayName;
				}
				else
				{
					return EnumHelper.GetDescription(this.StatusType, this.Culture);
				}
			}
		}

		[NotMapped]
		public override string StatusCompleteName
		{
			get
			{
				// Example: display name "Waiting" with type Deferred gives "Waiting (Deferred)". A
				// null display name gives " (Deferred)".
				return string.Format("{0} ({1})", ItemStatusDisplayName, StatusType);
			}
		}

		public virtual ICollection<ReportItem> ReportItems
		{
			get
			{
				return _reportItems == null
					? _reportItems = new HashSet<ReportItem>()
					: _reportItems;
			}
			set { _reportItems = value; }
		}

		public override bool IsPrinted
		{
			get
			{
				bool val = false;
				// A status-specific OverrideSetting takes precedence over the collection's
				// setting.
				ReportCollectionSetting rcsetting = this.OverrideSetting;
				if (rcsetting == null && this.ReportCollection != null && this.ReportCollection.ReportCollectionSetting != null)
				{
					rcsetting = this.ReportCollection.ReportCollectionSetting;
				}
				// With no setting, or a status not yet saved (ID 0 or below), the label is never
				// printed.
				if (rcsetting != null && this.ItemStatusID > 0)
				{
					switch (this.StatusType)
					{
						case ReportItemStatusType.OneTimeInfo:
							val = rcsetting.PrintItemStatusLabel_OneTimeInfo;
							break;

						case ReportItemStatusType.PermanentInfo:
							val = rcsetting.PrintItemStatusLabel_PermanentInfo;
							break;

						case ReportItemStatusType.InProgress:
							val = rcsetting.PrintItemStatusLabel_InProgress;
							break;

						// Completed statuses are controlled by the setting's Closed flag.
						case ReportItemStatusType.Completed:
							val = rcsetting.PrintItemStatusLabel_Closed;
							break;

						case ReportItemStatusType.Deferred:
							val = rcsetting.PrintItemStatusLabel_Deferred;
							break;

						case ReportItemStatusType.Canceled:
							val = rcsetting.PrintItemStatusLabel_Canceled;
							break;

						case ReportItemStatusType.Open:
							val = rcsetting.PrintItemStatusLabel_Open;
							break;

						case ReportItemStatusType.Resubmission:
							val = rcsetting.PrintItemStatusLabel_Resubmission;
							break;

						case ReportItemStatusType.PermanentTemplate:
							val = rcsetting.PrintItemStatusLabel_PermanentTemplate;
							break;

						default:
							val = false;
							break;
					}
				}
				return val;
			}
		}
		#endregion

		#region *** Methods ***
		/// <summary>
		/// aModel must be a ReportItem and every list entry a ReportItemStatus; otherwise the casts
		/// throw InvalidCastException.
		/// </summary>
		public static void SetBindingIsVisibleForStatiList(ModelBase aModel, IEnumerable<StatusBase> aItemStatusList)
		{
			var reportItem = (ReportItem)aModel;
			bool bChildStatus = false;
			bool bParentStatus = false;
			bool bInvisible = false;
			bool bPermanent = false;
			// An item with children counts as a parent. Otherwise an item with a
			// ParentReportItemID counts as a child, and its parent's status may hide more choices.
			if (reportItem.ChildReportItems != null && reportItem.ChildReportItems.Any())
			{
				bParentStatus = true;
			}
			else if (reportItem.ParentReportItemID != null)
			{
				bChildStatus = true;
				if (reportItem.ParentReportItem != null && reportItem.ParentReportItem.ItemStatus != null)
				{
					if (reportItem.ParentReportItem.ItemStatus.StatusType == ReportItemStatusType.Completed || reportItem.ParentReportItem.ItemStatus.StatusType == ReportItemStatusType.Canceled)
					{
						bInvisible = true;
					}
					if (reportItem.ParentReportItem.ItemStatus.StatusType == ReportItemStatusType.PermanentInfo)
					{
						bPermanent = true;
					}
				}
			}
			foreach (ReportItemStatus reportItemStatus in aItemStatusList)
			{
				// The item's own current status is always left visible, even when disabled, so the
				// bound control can still show it.
				if (reportItemStatus.ItemStatusID != reportItem.ItemStatusID)
				{
					if (reportItemStatus.StatusIsDisabled)
						reportItemStatus.BindingIsVisible = false;
					else
						reportItemStatus.BindingIsVisible = true;

					if (reportItemStatus.BindingIsVisible)
					{
						// Children, and children of a PermanentInfo parent, may not move to
						// Deferred or Resubmission.
						if (bChildStatus || bPermanent || reportItemStatus.StatusType == ReportItemStatusType.PermanentTemplate)
						{
							if (reportItemStatus.StatusType == ReportItemStatusType.Deferred || reportItemStatus.StatusType == ReportItemStatusType.Resubmission)
							{
								reportItemStatus.BindingIsVisible = false;
								continue;
							}
						}
						// Parents may not move to Deferred, Resubmission or OneTimeInfo.
						if (bParentStatus)
						{
							if (reportItemStatus.StatusType == ReportItemStatusType.Deferred || reportItemStatus.StatusType == ReportItemStatusType.Resubmission || reportItemStatus.StatusType == ReportItemStatusType.OneTimeInfo)
							{
								reportItemStatus.BindingIsVisible = false;
								continue;
							}
						}
						// Example: a child whose parent is Completed or Canceled loses Deferred,
						// Resubmission, Open, PermanentInfo and InProgress. It keeps Completed,
						// Canceled and OneTimeInfo unless one is disabled.
						if (bInvisible)
						{
							if (reportItemStatus.StatusType == ReportItemStatusType.Deferred || reportItemStatus.StatusType == ReportItemStatusType.Resubmission || reportItemStatus.StatusType == ReportItemStatusType.Open || reportItemStatus.StatusType == ReportItemStatusType.PermanentInfo || reportItemStatus.StatusType == ReportItemStatusType.InProgress)
							{
								reportItemStatus.BindingIsVisible = false;
							}
						}
					}
					// A permanent report item may only switch to OneTimeInfo besides its current
					// status.
					if (reportItemStatus.BindingIsVisible && reportItem.PermanentReportItem && reportItemStatus.StatusType != ReportItemStatusType.OneTimeInfo)
					{
						reportItemStatus.BindingIsVisible = false;
					}
					continue;
				}
				reportItemStatus.BindingIsVisible = true;
			}
		}
		#endregion

		#region *** Additional Properties ***
		[NotMapped]
		public override string DisplayName => LocalizedItemStatusName;

		/// <summary>
		/// Filtering compares lower-cased text, so these properties return lower case.
		/// </summary>
		[NotMapped]
		public override string FilterDisplayName => DisplayName.ToLower();

		[NotMapped]
		public override string FilterPropertyOne => EnumHelper.GetDescription(this.StatusType).ToLower();

		/// <summary>
		/// A blank ItemStatusName gives an empty string, so filtering never meets null.
		/// </summary>
		[NotMapped]
		public override string FilterPropertyTwo => string.IsNullOrWhiteSpace(ItemStatusName) ? string.Empty : ItemStatusName.ToLower();

		#endregion
	}
}
