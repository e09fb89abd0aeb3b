/*
 * Entity for an attribute value attached to a marker. MarkerID is the foreign key named on the
 * Marker navigation, and ID and EntityID are unmapped overrides returning the table key and the
 * marker id.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data;

[TypeConverter(typeof(AttributeValueConverter))]
public class MarkerAttributeValue : AttributeValue
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int MarkerAttributeValueID { get; set; }

    [NotMapped]
    public override int ID { get { return MarkerAttributeValueID; } }

    public int MarkerID { get; set; }

    [ForeignKey("MarkerID")]
    public Marker? Marker { get; set; }

    [NotMapped]
    public override int EntityID { get { return MarkerID; } }


}
