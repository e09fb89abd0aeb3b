/*
 * Maps a document attached to a report item, and optionally to one of its comments, to the
 * database. Calculated properties read through the ReportItem navigation and fall back to 0 or
 * null when it is not loaded. DocumentCodeAndNameFormatted pads this document's code to match the
 * longest code among its siblings. DeepClone builds an unsaved copy with no keys or parent links,
 * stamped with the current user and time, so it can be attached to a new parent and added to a
 * context.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using IOP = System.IO.Path;
using System.Linq;
using Gartetix.GartetixX.Data;


namespace Gartetix.GartetixX.Data
{
	public class ReportItemDocument : DocumentBase
	{

		#region *** Properties ***
		[Key]
		[DatabaseGenerated(DatabaseGeneratedOption.Identity)]
		public int ReportItemDocumentID { get; set; }

		[NotMapped]
		public override int ID => ReportItemDocumentID;

		public int ReportItemID { get; set; }

		[ForeignKey("ReportItemID")]
		public ReportItem ReportItem { get; set; }

	
		public int? ReportItemCommentID { get; set; }
		[ForeignKey("ReportItemCommentID")]
		public ReportItemComment ReportItemComment { get; set; }
		#endregion

		#region *** Calculated Properties ***
		[NotMapped]
		public int ReportID
		{
			get
			{
				// With no loaded ReportItem the report is unknown, so 0 stands in for it.
				if (ReportItem != null) return ReportItem.ReportID;
				return 0;
			}
			set { /*Dummy for DevExpress se we can use NotMapped*/ }
		}
		[NotMapped]
		public Report Report
		{
			get
			{
				if (ReportItem != null) return ReportItem.Report;
				return null;
			}
			set { /*Dummy for DevExpress se we can use NotMapped*/ }

		}

		[NotMapped]
		public override string DocumentCodeAndNameFormatted
		{
			get
			{
				var sCode = Code;
                // The padding width is the longest Code among the item's
                // ActualReportItemDocuments. It stays 1 when that list is missing or empty, which
                // leaves any non-empty code unpadded.
                int maxLength = 1;
                var li = ReportItem?.ActualReportItemDocuments;
                if (li != null && li.Any())
                {
                    maxLength = li.Max(rid => rid.Code.Count());       
                }
				// Example: sibling codes "1", "12" and "123" give maxLength 3, so code "1" becomes
				// "1  " and the result reads "1   " followed by the name. This lines the names up
				// in a fixed-width list.
				if (sCode.Count() < maxLength)
				{
					int padding = maxLength - sCode.Count();
					for (int i = 0; i < padding; i++)
					{
						sCode = sCode + " ";
					}
				}
				// A customized name that is not blank wins; otherwise the file name with its
				// extension is shown.
				return string.Format("{0} {1}", sCode, string.IsNullOrWhiteSpace(DocumentNameCustomized) ? DocumentNameWithExtension : DocumentNameCustomized);
			}
		}
		#endregion
		#region *** DeepClone ***
		/// <summary>
		/// Clone a Document. This clone is ready to added to a database context, this means the references will be set to null.
		/// </summary>
		/// <returns><code>ReportItemDocument</code> ready to be added to a database context</returns>
		public ReportItemDocument DeepClone()
		{
			// A new BinaryDocument is built instead of reusing the loaded one, so the clone does
			// not share that entity. It takes over the same original and modified content values,
			// with a fresh creator and creation date.
			BinaryDocument binDoc = null;
			if (BinaryDocument != null)
			{
				binDoc = new BinaryDocument();
				binDoc.OriginalDocument = BinaryDocument.OriginalDocument;
				binDoc.ModifiedDocument = BinaryDocument.ModifiedDocument;
				binDoc.CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID;
				binDoc.CreationDate = DateTime.Now;
			}

			// Keys, ReportItemID, ReportItemCommentID and the navigation references are not set
			// and keep their defaults. The caller must attach the clone to a parent before saving.
			var clone = new ReportItemDocument
			{
				AddPDFDocumentsToProtocoll = this.AddPDFDocumentsToProtocoll,
				AttachmentType = this.AttachmentType,
				Description = this.Description,
				DocumentFileSize = this.DocumentFileSize,
				DocumentFullPath = this.DocumentFullPath,
				DocumentNameCustomized = this.DocumentNameCustomized,
				DocumentType = this.DocumentType,
				ExportedReadOnly = this.ExportedReadOnly,
				FileDateTime = this.FileDateTime,
				Imported = this.Imported,
				SerialNumber = this.SerialNumber,
				StoredInDatabase = this.StoredInDatabase,

				// no lazy loading. reinitalize the BinaryDocument object
				BinaryDocument = binDoc,

				CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID,
				CreationDate = DateTime.Now
			};
			return clone;
		}
		#endregion


	
	}
}
