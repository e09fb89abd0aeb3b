using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Gartetix.GartetixX.Data;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Image attached to a report item, and optionally to one of that item's comments.
    /// </summary>
    public class ReportItemImage : ReportImageBase
	{
		#region *** Properties ***
		[Key]
		[DatabaseGenerated(DatabaseGeneratedOption.Identity)]
		public int ReportItemImageID { get; set; }

		[NotMapped]
		public override int ID => ReportItemImageID;

		public int ReportItemID { get; set; }
		[ForeignKey("ReportItemID")]
		public ReportItem ReportItem { get; set; }

		/// <summary>
		/// Null means the image belongs to the item itself. Any value means it belongs to a
		/// comment, and ImageType follows from this.
		/// </summary>
		public int? ReportItemCommentID { get; set; }
		[ForeignKey("ReportItemCommentID")]
		public ReportItemComment ReportItemComment { get; set; }
		#endregion

		#region *** Calculated Properties ***
		[NotMapped]
		public override int ReportID
		{
			// Returns 0 when ReportItem is not set or not loaded.
			get
			{
				if (ReportItem != null) return ReportItem.ReportID;
					return 0;
			}
			// Assignments are discarded, because the value is always derived from ReportItem.
			set { /*Dummy for DevExpress se we can use NotMapped*/ }
		}
		[NotMapped]
		public override Report Report
		{
			get
			{
				if (ReportItem != null) return ReportItem.Report;
				return null;
			}
			set { /*Dummy for DevExpress se we can use NotMapped*/ }

		}
		[NotMapped]
		public override ReportImageType ImageType
		{
			get
			{
				// Only the key is checked, so a comment ID without a loaded comment still yields
				// Comment.
				if (ReportItemCommentID.HasValue) return ReportImageType.Comment;
				return ReportImageType.ReportItem;
			}
		}
		#endregion

		#region *** RecordStatus for Data Aware Control Binding ***

		/// <summary>
		/// is used for DataBinding of the images to the appropriate slots. Here the original Index from the database is saved . This is done in MCFormatter
		/// This prevents an circular AddControl -> CommitControl -> AddControl sceneriou that would prevent over 1 Image on a report
		/// </summary>
		[NotMapped]
		public int ImageIndexMemberForDataBinding { get; set; }
		[NotMapped]
		public bool BindingDoNotPrintImageByHistory { get; set; }
		[NotMapped]
		public bool RefreshImage { get; set; }
		#endregion

		#region *** DeepClone ***
		/// <summary>
		/// Clone a Image. This clone is ready to added to a database context, this means the references will be set to null.
		/// </summary>
		/// <returns><code>ReportItemImage</code> ready to be added to a database context</returns>
		public ReportItemImage DeepClone()
		{
			// The clone gets its own BinaryImage instance rather than sharing this one. It stays
			// null when the source has none.
			BinaryImage binImage = null;
			if (BinaryImage != null)
			{
				binImage = new BinaryImage(); 
				binImage.OriginalImage = BinaryImage.OriginalImage;
				binImage.ModifiedImage = BinaryImage.ModifiedImage;
				binImage.ThumbnailImage = BinaryImage.ThumbnailImage;
				// The clone gets the current user and the present time, not the source's creator
				// and date.
				binImage.CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID;
				binImage.CreationDate = DateTime.Now;
			}
		
			// Keys, ReportItemID, ReportItemCommentID and navigations are not copied. The caller
			// must attach the clone to an item or comment before saving.
			var clone = new ReportItemImage()
				{
					HorizontalAlignment = this.HorizontalAlignment,
					ImageDescription = this.ImageDescription,
					ImageFileSize = this.ImageFileSize,
					ImageFullPath = this.ImageFullPath,
					ImageHeightPrintInMM = this.ImageHeightPrintInMM,
					ImageLayoutSetting = this.ImageLayoutSetting,
					ImageLeftPositionStartsWithText = this.ImageLeftPositionStartsWithText,
					ImageNameCustomized = this.ImageNameCustomized,
					ImagePositionIsHeaderOrBeforeText = this.ImagePositionIsHeaderOrBeforeText,
					ImageStandardWidth = this.ImageStandardWidth,
					ImageWidthPrintInMM = this.ImageWidthPrintInMM,

					// no lazy loading. reinitalize the BinaryImage object
					BinaryImage = binImage,

					CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID,
					CreationDate = DateTime.Now

				};
			return clone;
		}
		#endregion
	}
}
