// Eigener Projektcode: ergänzt, weil der erste Commit die Entität Project nicht enthielt.
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Ein Projekt (Tabelle dbo.Projects): oberste Ebene mit Ordnern, Adressen, Kopf-/Fußzeilen und Rechten.
    /// </summary>
    public partial class Project : ModelBase
    {
        /// <summary>
        /// The constructor creates all four collections up front, so a new project can take
        /// folders, images, attribute values and rights before it is saved. Each getter below also
        /// rebuilds its field if the field is null.
        /// </summary>
        public Project()
        {
            _folders = new HashSet<Folder>();
            _headerFooterImages = new HashSet<ProjectHeaderFooterImage>();
            _projectAttributeValues = new List<ProjectAttributeValue>();
            _userRightsProject = new HashSet<UserRightsSet>();
        }

        #region ModelBase functionalities
        /// <summary>
        /// This is the identity key, assigned by the database. It is 0 for a project that has not
        /// been saved.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ProjectID { get; set; }

        /// <summary>
        /// JSON writes ID under the name "ProjectID".
        /// </summary>
        [JsonProperty(nameof(ProjectID))]
        [NotMapped]
        public override int ID => ProjectID;
        #endregion ModelBase functionalities

        #region Project - Stammdaten
        [JsonProperty]
        public int ProjectNumber { get; set; }

        /// <summary>
        /// This column is indexed. ProjectShort is also the prefix that
        /// TaskItem.TaskItemCodeFormatted puts before task codes.
        /// </summary>
        [Column(TypeName = "nvarchar"), Index]
        [JsonProperty]
        public string ProjectShort { get; set; }

        [Column(TypeName = "nvarchar")]
        [JsonProperty]
        public string ProjectLong { get; set; }

        /// <summary>
        /// With ProjectShort "A" and a null, empty or blank ProjectLong, the result is "(A)". With
        /// ProjectLong "B" it is "(A) B". If ProjectShort is null, the result starts with "()".
        /// </summary>
        [NotMapped]
        public string ProjectComplete => string.IsNullOrWhiteSpace(ProjectLong) ? $"({ProjectShort})" : $"({ProjectShort}) {ProjectLong}";

        [Column(TypeName = "nvarchar")]
        public string ProjectDescription { get; set; }

        [Column(TypeName = "nvarchar")]
        public string ProjectDescriptionBrief { get; set; }

        [Column(TypeName = "nvarchar")]
        public string ProjectCodeOfClient { get; set; }

        public bool IsArchived { get; set; }

        public bool ProjectIsRightsRestricted { get; set; }

        public AttributeProjectInheritance AttributeProjectInheritance { get; set; }
        #endregion Project - Stammdaten

        #region Project - Adressen (Projektadressbuch)
        /// <summary>
        /// Three optional foreign keys all point to CompanyProjectData. Each navigation names its
        /// own InverseProperty, so EF maps them as three separate relationships rather than one
        /// ambiguous one.
        /// </summary>
        public int? ClientID { get; set; }

        [ForeignKey(nameof(ClientID))]
        [InverseProperty(nameof(CompanyProjectData.IsClientOf))]
        public virtual CompanyProjectData Client { get; set; }

        public int? ProjectAuthorID { get; set; }

        [ForeignKey(nameof(ProjectAuthorID))]
        [InverseProperty(nameof(CompanyProjectData.IsProjectAuthorOf))]
        public virtual CompanyProjectData ProjectAuthor { get; set; }

        public int? ProjectAddressID { get; set; }

        [ForeignKey(nameof(ProjectAddressID))]
        [InverseProperty(nameof(CompanyProjectData.IsProjectAddressOf))]
        public virtual CompanyProjectData ProjectAddress { get; set; }
        #endregion Project - Adressen (Projektadressbuch)

        #region Project - Kopf- und Fußzeilen
        /// <summary>
        /// [MaxLength] with no length maps the column to an unbounded string type. Each plain-text
        /// field and its RTF twin are stored separately, and nothing in this class keeps the two in
        /// step.
        /// </summary>
        [MaxLength]
        public string HeaderText { get; set; }

        [MaxLength]
        public string HeaderRTF { get; set; }

        [MaxLength]
        public string FooterText { get; set; }

        [MaxLength]
        public string FooterRTF { get; set; }

        private ICollection<ProjectHeaderFooterImage> _headerFooterImages;
        /// <summary>
        /// This is the inverse of ProjectHeaderFooterImage.Project, which is bound through that
        /// class's ProjectID.
        /// </summary>
        [InverseProperty(nameof(ProjectHeaderFooterImage.Project))]
        public virtual ICollection<ProjectHeaderFooterImage> HeaderFooterImages
        {
            get => _headerFooterImages ?? (_headerFooterImages = new HashSet<ProjectHeaderFooterImage>());
            set => _headerFooterImages = value;
        }
        #endregion Project - Kopf- und Fußzeilen

        #region Project - Sperre
        /// <summary>
        /// This side has no foreign key. ProjectLock.LockID is both the lock's key and its foreign
        /// key to the project, so a project has at most one lock. The lock's key value must be set
        /// to the project's ID, because it is not generated.
        /// </summary>
        public virtual ProjectLock Lock { get; set; }
        #endregion Project - Sperre

        #region Project - Ordner
        private ICollection<Folder> _folders;
        /// <summary>
        /// This is the inverse of Folder.Project.
        /// </summary>
        [InverseProperty(nameof(Folder.Project))]
        public virtual ICollection<Folder> Folders
        {
            get => _folders ?? (_folders = new HashSet<Folder>());
            set => _folders = value;
        }
        #endregion Project - Ordner

        #region Project - ProjectAttributeValues
        private ICollection<ProjectAttributeValue> _projectAttributeValues;
        [InverseProperty(nameof(ProjectAttributeValue.Project))]
        public virtual ICollection<ProjectAttributeValue> ProjectAttributeValues
        {
            // This is a List, not a HashSet, like the other attribute value collections in these
            // entities.
            get => _projectAttributeValues ?? (_projectAttributeValues = new List<ProjectAttributeValue>());
            set => _projectAttributeValues = value;
        }
        #endregion Project - ProjectAttributeValues

        #region Project - Benutzerrechte
        private ICollection<UserRightsSet> _userRightsProject;
        /// <summary>
        /// This is the inverse of UserRightsSet.Project.
        /// </summary>
        [InverseProperty(nameof(UserRightsSet.Project))]
        public virtual ICollection<UserRightsSet> UserRightsProject
        {
            get => _userRightsProject ?? (_userRightsProject = new HashSet<UserRightsSet>());
            set => _userRightsProject = value;
        }
        #endregion Project - Benutzerrechte

        /// <summary>
        /// ToString returns ProjectComplete, so the project shows up as "(short) long" in bindings
        /// and lists.
        /// </summary>
        public override string ToString()
        {
            return ProjectComplete;
        }

        /// <summary>
        /// DisplayName goes through ToString. An override of ToString in a subclass therefore
        /// changes DisplayName as well.
        /// </summary>
        public override string DisplayName => ToString();
    }
}
