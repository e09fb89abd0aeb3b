/*
 * Maps a header or footer image that belongs to one report collection as a database entity, with
 * an identity key and a link to its owning collection. It also holds raw SQL templates used to
 * check cache freshness. Each template looks up one report through its collection, settings,
 * header/footer template, folder, project, attached images and related company records. It returns
 * rows when any of those records has a CacheLastRedrawDate later than a given moment. The header
 * and footer templates differ only in which image position they count and in how strictly they
 * join.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Windows.Forms;

namespace Gartetix.GartetixX.Data
{
	public class ReportCollectionHeaderFooterImage : HeaderFooterImageBase, IHeaderFooterImage
	{
		/// <summary>
		/// The database assigns the identity key when the row is inserted, so new instances carry 0
		/// until they are saved.
		/// </summary>
		[Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
		public int ReportCollectionHeaderFooterImageID { get; set; }
		/// <summary>
		/// This is exposed through the shared ID member so callers can use it without knowing the
		/// concrete key name. It is not mapped because it only reads the real key above and must
		/// not become a second column.
		/// </summary>
		[NotMapped]
		public override int ID { get { return ReportCollectionHeaderFooterImageID; } }


		/// <summary>
		/// This is the scalar foreign key. Setting it alone is enough to attach the image to a
		/// collection, even if the navigation property is not loaded.
		/// </summary>
		public int ReportCollectionID { get; set; }
		/// <summary>
		/// The attribute ties this navigation to ReportCollectionID, so the framework uses that
		/// column instead of creating its own.
		/// </summary>
		[ForeignKey("ReportCollectionID")]
		public ReportCollection ReportCollection { get; set; }




		#region Cache

		/// <summary>
		/// Unlike the two position-specific arrays below, this one holds a single element with no
		/// query text.
		/// </summary>
		[NotMapped]
		public static readonly string[] CacheRelevancyStatements = { "" };

		/// <summary>
		/// {0} is compared with Reports.ReportID and {1} with every CacheLastRedrawDate, so both
		/// must be filled in before execution. Every table is LEFT JOINed, so the report row is
		/// still kept when it has no folder, project or settings. Images count only when
		/// ImagePositionIsHeaderOrFooter = 0. For example, a collection image at position 1 redrawn
		/// after {1} does not make this query return a row by itself. Because both image tables are
		/// joined, a collection with 3 images and a project with 2 images can yield 6 rows for one
		/// report.
		/// </summary>
		[NotMapped]
		public static readonly string[] CacheRelevancyStatements_Header = { @" SELECT * FROM Reports 
		            LEFT JOIN ReportCollections ON ReportCollections.ReportCollectionID = Reports.ReportCollectionID
 		            LEFT JOIN ReportCollectionSettings ON ReportCollectionSettings.ReportCollectionSettingID = ReportCollections.ReportCollectionID
 	                LEFT JOIN TemplateHeaderFooters ON TemplateHeaderFooters.TemplateHeaderFooterID = ReportCollectionSettings.TemplateHeaderFooterID
		            LEFT JOIN Folders ON Folders.FolderID = ReportCollections.FolderID
		            LEFT JOIN Projects ON Projects.ProjectID = Folders.ProjectID
		            LEFT JOIN ReportCollectionHeaderFooterImages ON ReportCollectionHeaderFooterImages.ReportCollectionID = ReportCollections.ReportCollectionID
	                LEFT JOIN ProjectHeaderFooterImages ON ProjectHeaderFooterImages.ProjectID = Projects.ProjectID
		            LEFT JOIN CompanyProjectDatas AS ProjectAuthor ON ProjectAuthor.CompanyProjectDataID = Projects.ProjectAuthorID
		            LEFT JOIN Companies AS ProjectAuthorCentral ON ProjectAuthorCentral.CompanyID = ProjectAuthor.CompanyID
		            LEFT JOIN CompanyProjectDatas AS ProjectAddress ON ProjectAddress.CompanyProjectDataID = Projects.ProjectAddressID
		            LEFT JOIN Companies AS ProjectAddressCentral ON ProjectAddressCentral.CompanyID = ProjectAddress.CompanyID
		            LEFT JOIN CompanyProjectDatas AS Client ON Client.CompanyProjectDataID = Projects.ClientID
		            LEFT JOIN Companies AS ClientCentral ON ClientCentral.CompanyID = Client.CompanyID
               WHERE Reports.ReportID = {0} AND (
	                Reports.CacheLastRedrawDate > {1} OR
		            ReportCollections.CacheLastRedrawDate > {1} OR
		            ReportCollectionSettings.CacheLastRedrawDate > {1} OR
	                TemplateHeaderFooters.CacheLastRedrawDate > {1} OR
	                Folders.CacheLastRedrawDate > {1} OR
	                Projects.CacheLastRedrawDate > {1} OR
	                (ReportCollectionHeaderFooterImages.CacheLastRedrawDate > {1} AND
			            ReportCollectionHeaderFooterImages.ImagePositionIsHeaderOrFooter = 0) OR
	                (ProjectHeaderFooterImages.CacheLastRedrawDate > {1} AND
			            ProjectHeaderFooterImages.ImagePositionIsHeaderOrFooter = 0) OR
	                ProjectAuthor.CacheLastRedrawDate > {1} OR
	                ProjectAuthorCentral.CacheLastRedrawDate > {1} OR
	                ProjectAddress.CacheLastRedrawDate > {1} OR
	                ProjectAddressCentral.CacheLastRedrawDate > {1} OR
	                Client.CacheLastRedrawDate > {1} OR
	                ClientCentral.CacheLastRedrawDate > {1});" };
		/// <summary>
		/// This matches the header template, except that images count only at
		/// ImagePositionIsHeaderOrFooter = 1. Also, ReportCollections, ReportCollectionSettings,
		/// Folders and Projects are inner JOINs, so a report missing any of those records returns
		/// no rows at all, whatever its dates are.
		/// </summary>
		[NotMapped]
		public static readonly string[] CacheRelevancyStatements_Footer = { @" SELECT * FROM Reports 
		            JOIN ReportCollections ON ReportCollections.ReportCollectionID = Reports.ReportCollectionID
 		            JOIN ReportCollectionSettings ON ReportCollectionSettings.ReportCollectionSettingID = ReportCollections.ReportCollectionID
 	                LEFT JOIN TemplateHeaderFooters ON TemplateHeaderFooters.TemplateHeaderFooterID = ReportCollectionSettings.TemplateHeaderFooterID
		            JOIN Folders ON Folders.FolderID = ReportCollections.FolderID
		            JOIN Projects ON Projects.ProjectID = Folders.ProjectID
		            LEFT JOIN ReportCollectionHeaderFooterImages ON ReportCollectionHeaderFooterImages.ReportCollectionID = ReportCollections.ReportCollectionID
	                LEFT JOIN ProjectHeaderFooterImages ON ProjectHeaderFooterImages.ProjectID = Projects.ProjectID
		            LEFT JOIN CompanyProjectDatas AS ProjectAuthor ON ProjectAuthor.CompanyProjectDataID = Projects.ProjectAuthorID
		            LEFT JOIN Companies AS ProjectAuthorCentral ON ProjectAuthorCentral.CompanyID = ProjectAuthor.CompanyID
		            LEFT JOIN CompanyProjectDatas AS ProjectAddress ON ProjectAddress.CompanyProjectDataID = Projects.ProjectAddressID
		            LEFT JOIN Companies AS ProjectAddressCentral ON ProjectAddressCentral.CompanyID = ProjectAddress.CompanyID
		            LEFT JOIN CompanyProjectDatas AS Client ON Client.CompanyProjectDataID = Projects.ClientID
		            LEFT JOIN Companies AS ClientCentral ON ClientCentral.CompanyID = Client.CompanyID
               WHERE Reports.ReportID = {0} AND (
	                Reports.CacheLastRedrawDate > {1} OR
		            ReportCollections.CacheLastRedrawDate > {1} OR
		            ReportCollectionSettings.CacheLastRedrawDate > {1} OR
	                TemplateHeaderFooters.CacheLastRedrawDate > {1} OR
	                Folders.CacheLastRedrawDate > {1} OR
	                Projects.CacheLastRedrawDate > {1} OR
	                (ReportCollectionHeaderFooterImages.CacheLastRedrawDate > {1} AND
			            ReportCollectionHeaderFooterImages.ImagePositionIsHeaderOrFooter = 1) OR
	                (ProjectHeaderFooterImages.CacheLastRedrawDate > {1} AND
			            ProjectHeaderFooterImages.ImagePositionIsHeaderOrFooter = 1) OR
	                ProjectAuthor.CacheLastRedrawDate > {1} OR
	                ProjectAuthorCentral.CacheLastRedrawDate > {1} OR
	                ProjectAddress.CacheLastRedrawDate > {1} OR
	                ProjectAddressCentral.CacheLastRedrawDate > {1} OR
	                Client.CacheLastRedrawDate > {1} OR
	                ClientCentral.CacheLastRedrawDate > {1});" };

		#endregion




	}
}
