/*
 * Links a report to a text block template at a given position and sort order. It also carries SQL
 * templates that check whether anything behind a report's text blocks has been redrawn since a
 * given date. CreateDefaultTextBlock turns an existing report text block into a collection-level
 * default that keeps the same template, position and sorting.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    public class ReportTextBlock : ModelBase
    {
        #region Cache Relevancy Statements

        /// <summary>
        /// Holds no statements; the position-specific arrays below carry the queries.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public static readonly string[] CacheRelevancyStatements = new string[] { };
        /// <summary>
        /// Format template in which {0} takes the report ID and {1} a date. A row comes back when
        /// the text block, its template or its report has a CacheLastRedrawDate after that date, so
        /// any returned row shows that something behind text blocks at this position changed since
        /// {1}.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public static readonly string[] CacheRelevancyStatements_TextBlockAtEnd = new string[] {

            @"SELECT * FROM ReportTextBlocks
	                JOIN TextBlockTemplates ON TextblockTemplates.TextBlockTemplateID = ReportTextBlocks.TextBlockTemplateID	
	                JOIN Reports ON Reports.ReportID = ReportTextBlocks.ReportID
                WHERE ReportTextBlocks.ReportID = {0} AND ReportTextBlockPosition = 3 AND (
		                ReportTextBlocks.CacheLastRedrawDate > {1} OR
		                TextBlockTemplates.CacheLastRedrawDate > {1} OR
		                Reports.CacheLastRedrawDate > {1});" };
        /// <summary>
        /// Same query as the end-position one, but filtered on position value 2 instead of 3.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public static readonly string[] CacheRelevancyStatements_BeforeItems = new string[] {

             @"SELECT * FROM ReportTextBlocks
	                JOIN TextBlockTemplates ON TextblockTemplates.TextBlockTemplateID = ReportTextBlocks.TextBlockTemplateID	
	                JOIN Reports ON Reports.ReportID = ReportTextBlocks.ReportID
                WHERE ReportTextBlocks.ReportID = {0} AND ReportTextBlockPosition = 2 AND (
		                ReportTextBlocks.CacheLastRedrawDate > {1} OR
		                TextBlockTemplates.CacheLastRedrawDate > {1} OR
		                Reports.CacheLastRedrawDate > {1});" };

        /// <summary>
        /// Same query again, filtered on position value 1.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public static readonly string[] CacheRelevancyStatements_OnCover = new string[] {

            @"SELECT * FROM ReportTextBlocks
	                JOIN TextBlockTemplates ON TextblockTemplates.TextBlockTemplateID = ReportTextBlocks.TextBlockTemplateID	
	                JOIN Reports ON Reports.ReportID = ReportTextBlocks.ReportID
                WHERE ReportTextBlocks.ReportID = {0} AND ReportTextBlockPosition = 1 AND (
		                ReportTextBlocks.CacheLastRedrawDate > {1} OR
		                TextBlockTemplates.CacheLastRedrawDate > {1} OR
		                Reports.CacheLastRedrawDate > {1});" };
        #endregion


        #region Public Properties

        [Key]
        [DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity)]
        public int ReportTextBlockID { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public override int ID { get { return this.ReportTextBlockID; } }

        /// <summary>
        /// Foreign key for TextBlockTemplate, matched to that property by Entity Framework's naming
        /// convention.
        /// </summary>
        public int TextBlockTemplateID { get; set; }
        public TextBlockTemplate TextBlockTemplate
        {
            get;
            set;
        }

        public TextblockPosition ReportTextBlockPosition { get; set; }

        public Int32 ReportID { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.ForeignKey("ReportID")]
        public Report Report { get; set; }

        /// <summary>
        /// Copies the template, position and sorting number and stamps the current user as creator.
        /// ReportID and Report are not copied.
        /// </summary>
        public ReportCollectionDefaultTextblock CreateDefaultTextBlock()
        {

            ReportCollectionDefaultTextblock result = new ReportCollectionDefaultTextblock
            {
                CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID,
                ReportTextBlockPosition = this.ReportTextBlockPosition,
                SortingNumber = this.SortingNumber,
                TextBlockTemplateID = this.TextBlockTemplateID,
            };

            return result;

        }
        #endregion
    }
}
