/*
 * Entity for an attribute value attached to a folder. FolderID links it to the folder, and the
 * unmapped ID and EntityID overrides expose the table key and folder id through the shared
 * AttributeValue members.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data;

[TypeConverter(typeof(AttributeValueConverter))]
public class FolderAttributeValue : AttributeValue
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int FolderAttributeValueID { get; set; }

    [NotMapped]
    public override int ID { get { return FolderAttributeValueID; } }

    public int FolderID { get; set; }

    public Folder? Folder { get; set; }

    [NotMapped]
    public override int EntityID { get { return FolderID; } }


}
