/*
 * Entity Framework model of a collection of images, holding its images, attribute values, linked
 * plans and repository settings. Navigation collections are created lazily on first read, so
 * callers never see null. Display names and descriptions of the property-grid members come from
 * the resource manager through the nested attribute classes. AttributeValuesForPropertyGrid wraps
 * the attribute values with this collection's ID and project. A static query returns the next
 * sorting number within a folder.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Gartetix.GartetixX.Data;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// A Class representing a Collection of Images.
    /// </summary>
    public class ImageCollection : CollectionBase, IUsableByPropertyGrid
    {
        //https://stackoverflow.com/questions/18098182/localising-properties-within-the-propertygrid

        /// <summary>
        /// Custom attribute to provide translations for DisplayName.
        /// </summary>
        private class LocalDisplayName : DisplayNameAttribute
        {
            /// <summary>
            /// Gets the DisplayName.
            /// </summary>
            public override string DisplayName
            {
                get { return Localization.ProLocalization.resMan.GetString(base.DisplayNameValue); }
            }

            /// <summary>
            /// Initializes a new instance of the LocalDisplayName
            /// </summary>
            /// <param name="resxString">The name which refers to the resxFile for Language Settings</param>
            public LocalDisplayName(string resxString)
            {
                base.DisplayNameValue = resxString;
            }
        }

        /// <summary>
        /// Custom attribute to provide translations for DescriptionAttribute
        /// </summary>
        private class LocalDescription : DescriptionAttribute
        {
            /// <summary>
            /// Gets the Description of the attribute.
            /// </summary>
            public override string Description
            {
                get { return Localization.ProLocalization.resMan.GetString(base.DescriptionValue); }
            }

            /// <summary>
            /// Initializes a new instance of the LocalDescription
            /// </summary>
            /// <param name="resxString">The name which refers to the resxFile for Language Settings</param>
            public LocalDescription(string resxString)
            {
                base.DescriptionValue = resxString;
            }
        }

        //Inner Pointer
        private ICollection<Image> _images;
        /// <summary>
        /// Plain backing fields of the persisted settings below; their setters do no checks and
        /// raise no notification.
        /// </summary>
        private bool _useDatabaseRepository;
        private string _repositoryPath;
        private bool _conversionNeeded;
        private ICollection<ImageCollectionAttributeValue> _imageCollectionAttributeValues;
        private ICollection<Plan> _plans;

        #region Entity Framework Properties

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ImageCollectionID { get; set; }

        /// <summary>
        /// Not mapped; forwards to the generated ImageCollectionID.
        /// </summary>
        [NotMapped]
        public override int ID
        {
            get { return ImageCollectionID; }
        }

        /// <summary>
        /// A HashSet is created on first read when Entity Framework has not assigned one, so images
        /// can be added to a new, unsaved collection.
        /// </summary>
        public virtual ICollection<Image> Images
        {
            get { return _images ?? (_images = new HashSet<Image>()); }
            set { _images = value; }
        }

        #endregion

        #region Specific Database Properties

        public bool UseDatabaseRepository
        {
            get
            {
                return _useDatabaseRepository;
            }
            set
            {
                _useDatabaseRepository = value;
            }
        }

        [Column(TypeName = "nvarchar")]
        public string RepositoryPath
        {
            get
            {
                return _repositoryPath;
            }
            set
            {
                _repositoryPath = value;
            }
        }

        public bool ConversionNeeded
        {
            get
            {
                return _conversionNeeded;
            }
            set
            {
                _conversionNeeded = value;
            }
        }

        /// <summary>
        /// Lazily created as a List. The property-grid wrapper reads through this property, so it
        /// never receives null.
        /// </summary>
        public virtual ICollection<ImageCollectionAttributeValue> ImageCollectionAttributeValues
        {
            get { return _imageCollectionAttributeValues ?? (_imageCollectionAttributeValues = new List<ImageCollectionAttributeValue>()); }
            set { _imageCollectionAttributeValues = value; }
        }

        /// <summary>
        /// InverseProperty names ImageCollections on Plan as the other end of this navigation, so
        /// Entity Framework pairs the two properties as one relationship.
        /// </summary>
        [InverseProperty("ImageCollections")]
        public virtual ICollection<Plan> Plans
        {
            get { return _plans ?? (_plans = new HashSet<Plan>()); }
            set { _plans = value; }
        }
        #endregion

        #region Interface IUsableByPropertyGrid

        [NotMapped]
        public virtual int IdForPropertyGrid
        {
            get { return ImageCollectionID; }
        }

        [NotMapped]
        public virtual AttributeValueCollectionType TypeForPropertyGrid
        {
            get { return AttributeValueCollectionType.ImageCollection; }
        }

        [NotMapped]
        [LocalDisplayName("ImageCollectionAttributes")]
        [LocalDescription("DescriptImageCollectionAttributes")]
        [TypeConverter(typeof(AttributeValueCollectionConverter))]
        public virtual AttributeValueCollection AttributeValuesForPropertyGrid
        {
            // Built anew on every read. ProjectID comes from the base class.
            get { return new AttributeValueCollection(ImageCollectionAttributeValues, ImageCollectionID, ProjectID); }
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Gets the next CollectionNumber inside a specific Folder.
        /// </summary>
        /// <returns></returns>
        public static int GetNextCollectionNumber(int folderID)
        {
            // One context per call, disposed when the query finishes.
            using (Entities entities = CurrentState.GetDefaultEntities())
            {
                // The int? cast lets Max return null for a folder without collections, which
                // becomes 0 and so yields 1. Example: sorting numbers 3 and 7 in the folder give
                // 8.
                return entities.ImageCollections
                           .Where(p => p.FolderID == folderID)
                           .Max(p => (int?)p.SortingNumber)
                           .GetValueOrDefault() + 1;
            }
        }
        #endregion
    }
}
