/*
 * Links a text block template to a report collection as a default agenda text block at a set
 * position.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data;

public class ReportCollectionDefaultAgendaTextblock : ModelBase
{
	[Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
	public int AgendaDefaultTextblockID { get; set; }
	[NotMapped]
	public override int ID { get { return AgendaDefaultTextblockID; } }


	public int TextBlockTemplateID { get; set; }
	public TextBlockTemplate TextBlockTemplate { get; set; }

	public TextblockPosition AgendaTextblockPosition { get; set; }

	public int ReportCollectionID { get; set; }
	[ForeignKey("ReportCollectionID")]
	public ReportCollection ReportCollection { get; set; }

	[NotMapped]
	public string TextBlockTemplateName
	{
		get
		{
			// Dereferences TextBlockTemplate directly, so the navigation property must be loaded
			// first.
			return this.TextBlockTemplate.TextBlockTemplateName;
		}
	}
	public override string ToString()
	{
		// Falls back to an empty string when the template isn't loaded, which avoids the name
		// getter's dereference.
		if (this.TextBlockTemplate != null)
			return TextBlockTemplateName;
		else return "";
	}
}
