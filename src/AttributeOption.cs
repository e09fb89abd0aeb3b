/*
 * Entity for one selectable option of an attribute, holding a short and a long text and linked to
 * its attribute through AttributeID. The combined display text is computed on read and not stored,
 * and ToString returns that same text.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data;

public class AttributeOption : ModelBase
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int AttributeOptionID { get; set; }

    [NotMapped]
    public override int ID { get { return AttributeOptionID; } }

    [Column(TypeName = "nvarchar")]
    public string? AttributeOptionShort { get; set; }
    
    [Column(TypeName = "nvarchar")]
    public string? AttributeOptionLong { get; set; }

    public int AttributeID { get; set; }
    public Attribute? Attribute { get; set; }

    /// <summary>
    /// Example: short "S" and long "Small" give "(S) Small". When the long text is null or blank,
    /// only the short text is returned, and a null short text then gives an empty string.
    /// </summary>
    [NotMapped]
    public string AttributeOptionComplete
    {
        get
        {
            if (String.IsNullOrWhiteSpace(AttributeOptionLong))
                return String.Format("{0}", AttributeOptionShort);
            return String.Format("({0}) {1}", AttributeOptionShort, AttributeOptionLong);
        }
    }

    [NotMapped]
    public bool BindingChecked { get; set; }

    public override string ToString()
    {
        return AttributeOptionComplete;
    }

}
