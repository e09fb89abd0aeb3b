/*
 * Links a text block template to a report collection as a default mail text block of a given email
 * text block type.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data;

public class ReportCollectionDefaultMailTextblock : ModelBase
{
	[Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
	public int ReportCollectionDefaultTextblockID { get; set; }
	[NotMapped]
	public override int ID { get { return ReportCollectionDefaultTextblockID; } }


	public int TextBlockTemplateID { get; set; }
	public TextBlockTemplate TextBlockTemplate { get; set; }

	public int ReportCollectionID { get; set; }
	public EmailTextblocktype EmailTextBlockType { get; set; }

	[ForeignKey("ReportCollectionID")]
	public ReportCollection ReportCollection { get; set; }

	[NotMapped]
	public string TextBlockTemplateName
	{
		get
		{
			// TextBlockTemplate must be loaded, because reading this with a null navigation
			// property throws.
			return this.TextBlockTemplate.TextBlockTemplateName;
		}
	}
	public override string ToString()
	{
		// Returns an empty string instead of a name when no template is loaded.
		if (this.TextBlockTemplate != null)
			return TextBlockTemplateName;
		else return "";
	}
}
