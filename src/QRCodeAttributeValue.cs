/*
 * Entity for an attribute value attached to a QR code, using the shared AttributeValueConverter.
 * Its unmapped ID and EntityID overrides return the table key and QRCodeID.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data;


[TypeConverter(typeof(AttributeValueConverter))]
public class QRCodeAttributeValue : AttributeValue
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int QRCodeAttributeValueID { get; set; }

    /// <summary>
    /// FK to QRCode
    /// </summary>
    public int QRCodeID { get; set; }

    /// <summary>
    /// Matched to QRCodeID by naming convention, with no ForeignKey attribute.
    /// </summary>
    public QRCode? QRCode { get; set; }

    [NotMapped]
    public override int ID { get { return QRCodeAttributeValueID; } }

    [NotMapped]
    public override int EntityID { get { return QRCodeID; } }


}
