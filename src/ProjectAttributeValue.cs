/*
 * Entity for an attribute value attached to a project, where ID and EntityID are unmapped
 * overrides returning its own key and ProjectID. Unlike the other value classes shown, it carries
 * no TypeConverter attribute.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data;

public class ProjectAttributeValue : AttributeValue
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int ProjectAttributeValueID { get; set; }

    public int ProjectID { get; set; }

    public Project? Project { get; set; }

    [NotMapped]
    public override int ID { get{ return ProjectAttributeValueID; } }
    
    [NotMapped]
    public override int EntityID { get { return ProjectID; } }
    

}
