/*
 * Two entities for attribute values, one attached to an image and one to an image collection. Each
 * maps its own identity key and foreign key. Each also exposes them through the unmapped ID and
 * EntityID overrides of AttributeValue, so shared code can read the key and owner id without
 * knowing the concrete type.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data;

[TypeConverter(typeof(AttributeValueConverter))]
public class ImageAttributeValue : AttributeValue
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int ImageAttributeValueID { get; set; }

    [NotMapped]
    public override int ID { get { return ImageAttributeValueID; } }

    public int ImageID { get; set; }

    /// <summary>
    /// Explicitly ties the Image navigation to ImageID; the image collection class below relies on
    /// the matching property name instead.
    /// </summary>
    [ForeignKey("ImageID")]
    public Image? Image { get; set; }

    [NotMapped]
    public override int EntityID { get { return ImageID; } }


}

[TypeConverter(typeof(AttributeValueConverter))]
public class ImageCollectionAttributeValue : AttributeValue
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int ImageCollectionAttributeValueID { get; set; }

    [NotMapped]
    public override int ID { get { return ImageCollectionAttributeValueID; } }

    public int ImageCollectionID { get; set; }

    public ImageCollection? ImageCollection { get; set; }

    [NotMapped]
    public override int EntityID { get { return ImageCollectionID; } }

}
