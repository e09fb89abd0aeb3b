/*
 * Entity for a project folder that holds image, report and plan collections and a set of attribute
 * values. Each folder belongs to one project and gets a per-project FolderNumber from
 * GetNextFolderNumber. Nested attribute classes give its members localized labels in a property
 * grid, and AttributeValuesForPropertyGrid wraps the attribute values with the folder and project
 * IDs for editing there. The BindingList properties give sorted views of the collections, without
 * deleted entries, for UI binding.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Newtonsoft.Json;
using Gartetix.GartetixX.Localization;

namespace Gartetix.GartetixX.Data
{
    public class Folder : ModelBase, IUsableByPropertyGrid
    {
        public Folder()
        {
        }

        #region ModelBase functionalities
        [Key]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity)]
        public int FolderID { get; set; }

        /// <summary>
        /// Not mapped, so FolderID stays the only key column; JSON writes the value under the name
        /// FolderID.
        /// </summary>
        [JsonProperty(nameof(FolderID))]
        [JsonPropertyFilter(ForAll = true)]
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public override int ID => FolderID;

        #endregion ModelBase functionalities

        #region Folder - Local classes

        [LocalDisplayName("DefaultSavePath")]
        [LocalDescription("DescriptDefaultSavePath")]
        [Column(TypeName = "nvarchar")]
        public string DefaultSavePath { get; set; }

        [LocalDisplayName("FolderLongName")]
        [LocalDescription("DescriptFolderLongName")]
        [Column(TypeName = "nvarchar")]
        [JsonProperty] 
        public string FolderLong { get; set; }
        [LocalDisplayName("FolderShortName")]
        [LocalDescription("DescriptFolderShortName")]
        [Column(TypeName = "nvarchar"), Index]
        [JsonProperty]
        public string FolderShort { get; set; }

        /// <summary>
        /// With FolderShort "F1" this gives "(F1)" when FolderLong is blank and "(F1) Archive" when
        /// FolderLong is "Archive".
        /// </summary>
        [NotMapped]
        [Column(TypeName = "nvarchar")]
        public string FolderComplete => string.IsNullOrWhiteSpace(FolderLong) ? $"({FolderShort})" : $"({FolderShort}) {FolderLong}";

        /// <summary>
        /// Shown read-only in the property grid; GetNextFolderNumber yields the next value per
        /// project.
        /// </summary>
        [LocalDisplayName("FolderNumber")]
        [LocalDescription("DescriptFolderNumber")]
        [ReadOnly(true)]
        public int FolderNumber { get; set; }

        /// <summary>
        /// Because these classes are nested here, the [LocalDisplayName] and [LocalDescription]
        /// attributes on Folder's members bind to them ahead of the namespace-level ones, and their
        /// text is read from the resource manager on every access.
        /// </summary>
        class LocalDisplayName : DisplayNameAttribute
        {
            public override string DisplayName => ProLocalization.resMan.GetString(DisplayNameValue);
            public LocalDisplayName(string resxString)
            {
                DisplayNameValue = resxString;
            }
        }

        class LocalDescription : DescriptionAttribute
        {
            public override string Description => ProLocalization.resMan.GetString(DescriptionValue);
            public LocalDescription(string resxString)
            {
                DescriptionValue = resxString;
            }
        }
        #endregion Folder - Local classes

        #region Folder - Project
        public int ProjectID { get; set; }
        public Project Project { get; set; }

        #endregion Folder - Project

        public FolderLock Lock { get; set; }

        #region Folder - ImageCollections
        private ICollection<ImageCollection> _imageCollections;
        public virtual ICollection<ImageCollection> ImageCollections
        {
            // Each read stores and returns a new List copy of the current items, or a new empty
            // HashSet when none was set, so two reads never return the same instance.
            get => _imageCollections = _imageCollections == null ? new HashSet<ImageCollection>() : _imageCollections.ToList();
            set => _imageCollections = value;
        }
        #endregion Folder - ImageCollections

        #region Folder - ReportCollections
        private ICollection<ReportCollection> _reportCollections;
        public virtual ICollection<ReportCollection> ReportCollections
        {
            get => _reportCollections = _reportCollections == null ? new HashSet<ReportCollection>() : _reportCollections.ToList();
            set => _reportCollections = value;
        }
        #endregion Folder - ReportCollections

        #region Folder - PlanCollections
        private ICollection<PlanCollection> _planCollections;
        public virtual ICollection<PlanCollection> PlanCollections
        {
            get => _planCollections = _planCollections == null ? new HashSet<PlanCollection>() : _planCollections.ToList();
            set => _planCollections = value;
        }
        #endregion Folder - PlanCollections

        #region Folder - FolderAttributeValues
        private ICollection<FolderAttributeValue> _folderAttributeValues;
        public virtual ICollection<FolderAttributeValue> FolderAttributeValues
        {
            // Unlike the three collections above, this one is created once as a List and then
            // returned as is.
            get => _folderAttributeValues ?? (_folderAttributeValues = new List<FolderAttributeValue>());
            set => _folderAttributeValues = value;
        }

        #endregion Folder - FolderAttributeValues

        #region Folder - PropertyGridSupportMember
        [NotMapped]
        [LocalDisplayName("FolderAttributes")]
        [LocalDescription("DescriptFolderAttributes")]
        [TypeConverter(typeof(AttributeValueCollectionConverter))]
        public virtual AttributeValueCollection AttributeValuesForPropertyGrid => new AttributeValueCollection(_folderAttributeValues, FolderID, ProjectID);

        [NotMapped]
        public virtual int IdForPropertyGrid => FolderID;

        [NotMapped]
        public virtual AttributeValueCollectionType TypeForPropertyGrid => AttributeValueCollectionType.Folder;

        /// <summary>
        /// Returns only the long name, which DisplayName also uses; FolderComplete holds the
        /// combined text.
        /// </summary>
        public override string ToString()
        {
            return FolderLong;
        }
        #endregion Folder - PropertyGridSupportMember

        #region Folder - Methods
        /// <summary>
        /// Max over a nullable projection gives null for a project without folders, and null + 1
        /// stays null, so the result is 1. With folder numbers 1, 2 and 5 the result is 6, so gaps
        /// are not reused.
        /// </summary>
        public static int GetNextFolderNumber(int projectID)
        {
            using (var context = CurrentState.GetDefaultEntities())
            {
                int? nextFolderNumber = context.Folders.Where(p => p.ProjectID == projectID).Max(p => (int?)p.FolderNumber) + 1;
                return nextFolderNumber ?? 1;
            }
        }
        #endregion Folder - Methods

        #region Folder - Commands

        /// <summary>
        /// Not stored in the database; DefaultValue is metadata for designers and serializers and
        /// does not set the starting value.
        /// </summary>
        [DefaultValue(true)]
        [NotMapped]
        public bool CheckFolder { get; set; }
        [DefaultValue(false)]
        [NotMapped]
        public bool CheckExport_ReadOnly { get; set; }
        [DefaultValue(true)]
        [NotMapped]
        public bool CheckExport_Editable { get; set; }
        [DefaultValue(true)]
        [NotMapped]
        public LaptopModeCheckOutState CheckoutState { get; set; }
        #endregion Folder - Commands
        #region Folder - BindingLists

        [NotMapped]
        public BindingList<ReportCollection> BindingListReportCollections => new BindingList<ReportCollection>(ReportCollections.Where(e => !e.IsDeleted).OrderBy(e => e.SortingNumber).ThenBy(e => e.CollectionShort).ToList());

        [NotMapped]
        public BindingList<ImageCollection> BindingListImageCollections => new BindingList<ImageCollection>(ImageCollections.Where(e => !e.IsDeleted).OrderBy(e => e.SortingNumber).ThenBy(e => e.CollectionShort).ToList());

        [NotMapped]
        public BindingList<PlanCollection> BindingListPlanCollections => new BindingList<PlanCollection>(PlanCollections.Where(e => !e.IsDeleted).OrderBy(e => e.SortingNumber).ThenBy(e => e.CollectionShort).ToList());

        #endregion Folder - BindingLists

        public override string DisplayName => ToString();
    }
}
