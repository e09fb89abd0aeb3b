/*
 * Links a text block template to a report collection as a default report text block at a given
 * position; ID exposes the generated key to the base class.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
	public class ReportCollectionDefaultTextblock : ModelBase
	{
		[Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
		public int ReportCollectionDefaultTextblockID { get; set; }
		[NotMapped]
		public override int ID { get { return ReportCollectionDefaultTextblockID; } }


		public int TextBlockTemplateID { get; set; }
		public TextBlockTemplate TextBlockTemplate { get; set; }

		public TextblockPosition ReportTextBlockPosition { get; set; }

		public int ReportCollectionID { get; set; }
		[ForeignKey("ReportCollectionID")]
		public ReportCollection ReportCollection { get; set; }

	}
}
