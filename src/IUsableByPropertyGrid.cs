/*
 * Lets an entity show its attribute values, an id and a collection type in a property grid.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    public interface IUsableByPropertyGrid
    {
        /// <summary>
        /// NotMapped keeps each of these members out of the Entity Framework model, and
        /// TypeConverter sets how the grid converts the collection.
        /// </summary>
        [NotMapped]
        [LocalAnnotationDisplayName("ImageAttributes")]
        [LocalAnnotationDescription("DescriptImageAttributes")]
        [TypeConverter(typeof(AttributeValueCollectionConverter))]
        AttributeValueCollection AttributeValuesForPropertyGrid { get; }

        [NotMapped]
        int IdForPropertyGrid { get; }

        [NotMapped]
        AttributeValueCollectionType TypeForPropertyGrid { get; }
    }
}
