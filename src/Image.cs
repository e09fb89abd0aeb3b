/*
 * Entity Framework model of one stored image that belongs to an image collection, carrying its
 * file paths, thumbnail, metadata and attribute values. Its public properties carry localized
 * display names and descriptions for a property grid, and the nested attribute classes look the
 * text up in the resource manager each time it is read. Renaming an image also renames its file in
 * the repository when that file name still matches the old image name. The project is reached
 * through the owning collection, and a static query returns the next image number within a
 * collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Linq;
using DevExpress.XtraEditors.Repository;
using Gartetix.GartetixX.Data;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// A Class representing an Image.
    /// </summary>
    public class Image : ModelBase, IUsableByPropertyGrid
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

        //Outer Pointer
        private string _imageName;

        #region Entity Framework Properties

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ImageID { get; set; }

        /// <summary>
        /// Not mapped to a column; exposes the generated ImageID through the ID member of the base
        /// class.
        /// </summary>
        [NotMapped]
        public override int ID
        {
            get { return ImageID; }
        }

        #endregion

        #region Specific Database Properties

        [LocalDisplayName("ImageName")]
        [LocalDescription("DescriptImageName")]
        [Column(TypeName = "nvarchar")]
        public string ImageName
        {
            get
            {
                return _imageName;
            }
            set
            {
                // Assigning the same name does nothing, so no file move is attempted.
                if (_imageName != value)
                {
                    //If Image exists in Repository then change the filename also
                    if (!string.IsNullOrWhiteSpace(RepositoryImagePath) && Path.GetFileNameWithoutExtension(RepositoryImagePath) == _imageName)
                    {
                        // The repository file is renamed only when its name without extension
                        // equals the current image name. Example: RepositoryImagePath
                        // repo\abc.jpg, current name abc, new value xyz gives newName
                        // repo\xyz.jpg, keeping directory and extension.
                        _imageName = value;
                        string oldName = RepositoryImagePath;
                        string newName = Path.Combine(Path.GetDirectoryName(oldName), _imageName + Path.GetExtension(oldName));

                        //Move file
                        try
                        {
                            // RepositoryImagePath is updated only after the move succeeds. A
                            // failure is logged and not rethrown, so the setter never throws from
                            // here.
                            File.Move(oldName, newName);
                            this.RepositoryImagePath = newName;
                        }
                        catch (Exception ex)
                        {
                            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, this, "Change Image Name", ex);

                        }
                    }
                    //If Image does not exist in Repository only change the name in the database
                    else
                    {
                        // Without a matching repository file, only the stored name changes.
                        _imageName = value;
                    }

                }
            }
        }

        /// <summary>
        /// ReadOnly only affects the property grid; the setter stays public for code and Entity
        /// Framework.
        /// </summary>
        [LocalDisplayName("ImageNumber")]
        [LocalDescription("DescriptImageNumber")]
        [ReadOnly(true)]
        public int ImageNumber { get; set; }

        [LocalDisplayName("ImageOriginalPath")]
        [LocalDescription("DescriptImageOriginalPath")]
        [ReadOnly(true)]
        [Column(TypeName = "nvarchar")]
        public string OriginalImagePath { get; set; }

        [LocalDisplayName("ImageRepositoryPath")]
        [LocalDescription("DescriptImageRepositoryPath")]
        [ReadOnly(true)]
        [Column(TypeName = "nvarchar")]
        public string RepositoryImagePath { get; set; }

        [LocalDisplayName("ImageContainsQRCode")]
        [LocalDescription("DescriptImageContainsQRCode")]
        public bool HasQRCode { get; set; }

        /// <summary>
        /// Nullable foreign key, so an image row can exist without a BinaryImage.
        /// </summary>
        public int? BinaryImageID { get; set; }

        public BinaryImage BinaryImage { get; set; }

        public byte[] Thumbnail { get; set; }

        [MaxLength]
        public string Metainfo { get; set; }

        public long DatePictureTaken { get; set; }

        public int ImageCollectionID { get; set; }

        public ImageCollection ImageCollection { get; set; }

        private ICollection<ImageAttributeValue> _imageAttributeValues;

        /// <summary>
        /// Never returns null: the first read creates an empty List, and the setter lets Entity
        /// Framework or callers supply their own collection.
        /// </summary>
        public virtual ICollection<ImageAttributeValue> ImageAttributeValues
        {
            get { return _imageAttributeValues ?? (_imageAttributeValues = new List<ImageAttributeValue>()); }
            set { _imageAttributeValues = value; }
        }

        #endregion

        #region Interface IUsableByPropertyGrid

        [NotMapped]
        [LocalDisplayName("ImageAttributes")]
        [LocalDescription("DescriptImageAttributes")]
        [TypeConverter(typeof(AttributeValueCollectionConverter))]
        public virtual AttributeValueCollection AttributeValuesForPropertyGrid
        {
            // A new AttributeValueCollection is built on every read, using this image's ID and the
            // project ID resolved through its collection.
            get { return new AttributeValueCollection(_imageAttributeValues, ImageID, ProjectID); }
        }

        [NotMapped]
        public virtual int IdForPropertyGrid
        {
            get { return ImageID; }
        }

        [NotMapped]
        public virtual AttributeValueCollectionType TypeForPropertyGrid
        {
            get { return AttributeValueCollectionType.Image; }
        }
        #endregion

        /// <summary>
        /// Uses current Imagename as Description String
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns ImageName as is, which can be null when no name has been set.
            return ImageName;
        }

        #region Virtual Database Properties

        /// <summary>
        /// Derived and not stored: returns 0 when the owning ImageCollection is not loaded or not
        /// set.
        /// </summary>
        [NotMapped]
        public int ProjectID
        {
            get
            {
                if (ImageCollection != null)
                {
                    return ImageCollection.ProjectID;
                }
                else
                {
                    return 0;
                }
            }
        }

        #endregion

        #region Static Methods
        
        /// <summary>
        /// Gets the next ImageNumber inside a specific Collection.
        /// </summary>
        /// <returns></returns>
        public static int GetNextImageNumber(int imageCollectionID)
        {
            // The context is created for this one query and disposed by the using block.
            using (Entities entities = CurrentState.GetDefaultEntities())
            {
                // Casting to int? makes Max return null for a collection with no images instead of
                // failing. GetValueOrDefault turns that into 0, so the first image gets 1.
                // Example: existing numbers 1, 2 and 5 give 6, and gaps are not reused.
                return entities.Images
                           .Where(p => p.ImageCollectionID == imageCollectionID)
                           .Max(p => (int?)p.ImageNumber)
                           .GetValueOrDefault() + 1;
            }
        }
        #endregion
    }
}
