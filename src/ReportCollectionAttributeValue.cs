/*
 * Stores one attribute value for a report collection, with a database-generated key and a foreign
 * key to that collection.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data;
public class ReportCollectionAttributeValue : AttributeValue
{
	[Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
	public int ReportCollectionAttributeValueID { get; set; }

	public int ReportCollectionID { get; set; }
	[ForeignKey("ReportCollectionID")]
	public ReportCollection ReportCollection { get; set; }

	[NotMapped]
	public override int ID
	{
		get { return ReportCollectionAttributeValueID; }
	}

	/// <summary>
	/// Unmapped, and returns the owning collection's key rather than this row's own key.
	/// </summary>
	[NotMapped]
	public override int EntityID
	{
		get { return ReportCollectionID; }
	}
}
