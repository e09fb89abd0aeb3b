namespace Gartetix.GartetixX.Data.UnsavedChanges
{
    /// <summary>
    /// Records pending edits to one project. Each setter stores the value, raises its own ChangeTo
    /// flag and sets ProjectChanged. A flag means "assigned", not "different": assigning the
    /// current value still counts as a change.
    /// </summary>
    public class UnsavedChanges_Project
    {
        #region Fields

        /// <summary>Indicates whether an <see cref="Project"/> has been modified.</summary>
        /// <remarks>Defaults to <see langword="false"/>.<br/>
        /// <list>
        ///     <para>Setting to <see langword="false"/> resets any unsaved changes.</para>
        /// </list>
        /// </remarks>
        private bool _projectChanged;

        /// <summary>Indicates that <see cref="ProjectShort"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="ProjectShort"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_ProjectShort;
        private string _projectShort;

        /// <summary>Indicates that <see cref="ProjectLong"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="ProjectLong"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_ProjectLong;
        private string _projectLong;

        /// <summary>Indicates that <see cref="ProjectDescription"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="ProjectDescription"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_Description;
        private string _projectDescription;

        /// <summary>Indicates that <see cref="ProjectDescriptionBrief"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="ProjectDescriptionBrief"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_DescriptionBrief;
        private string _projectDescriptionBrief;

        /// <summary>Indicates that <see cref="IsArchived"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="IsArchived"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_IsArchived;
        private bool _isArchived;

        /// <summary>Indicates that <see cref="ProjectNumber"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="ProjectNumber"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_ProjectNumber;
        private int _projectNumber;

        /// <summary>Indicates that <see cref="ClientId"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="ClientId"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_ClientId;
        private int? _clientId;

        /// <summary>Indicates that <see cref="AuthorId"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="AuthorId"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_AuthorId;
        private int? _authorId;

        /// <summary>Indicates that <see cref="AddressId"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="AddressId"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_AddressId;
        private int? _addressId;

        /// <summary>Indicates that <see cref="CodeOfClient"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="CodeOfClient"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_CodeOfClient;
        private string _codeOfClient;

        /// <summary>Indicates that <see cref="HeaderText"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="HeaderText"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_HeaderText;
        private string _headerText;

        /// <summary>Indicates that <see cref="HeaderRtf"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="HeaderRtf"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_HeaderRtf;
        private string _headerRtf;

        /// <summary>Indicates that <see cref="FooterText"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="FooterText"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_FooterText;
        private string _footerText;

        /// <summary>Indicates that <see cref="FooterRtf"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="FooterRtf"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_FooterRtf;
        private string _footerRtf;

        /// <summary>Indicates that <see cref="IsDeleted"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="IsDeleted"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_IsDeleted;
        private bool _isDeleted;
        #endregion

        #region Public Properties
        /// <summary>
        /// Not tracked. Setting ProjectID raises no flag, and the reset leaves it unchanged.
        /// </summary>
        public int ProjectID
        {
            get; set;
        }

        /// <summary>Indicates whether an <see cref="Project"/> has been modified.</summary>
        /// <remarks>Defaults to <see langword="false"/>.<br/>
        /// <list>
        ///     <para>Setting to <see langword="false"/> resets any unsaved changes.</para>
        /// </list>
        /// </remarks>
        public bool ProjectChanged {
            get { return _projectChanged; }
            set {
                // Only the flags are cleared. The stored values and ProjectID keep their last
                // assigned contents, so after a reset a value is only meaningful where its
                // ChangeTo flag is true again. A new setter must add its flag to this list, or
                // that flag survives the reset.
                if (value == false) { // Reset changes.
                    ChangeTo_ProjectShort = false;
                    ChangeTo_ProjectLong = false;
                    // The flag for ProjectDescription is ChangeTo_Description, and the one for
                    // ProjectDescriptionBrief is ChangeTo_DescriptionBrief. Flag names do not
                    // always repeat the property name.
                    ChangeTo_Description = false;
                    ChangeTo_DescriptionBrief = false;
                    ChangeTo_IsArchived = false;
                    ChangeTo_ProjectNumber = false;
                    ChangeTo_ClientId = false;
                    ChangeTo_AuthorId = false;
                    ChangeTo_AddressId = false;
                    ChangeTo_CodeOfClient = false;
                    ChangeTo_HeaderText = false;
                    ChangeTo_HeaderRtf = false;
                    ChangeTo_FooterText = false;
                    ChangeTo_FooterRtf = false;
                    ChangeTo_IsDeleted = false;
                }
                _projectChanged = value;
            }
        }

        public string ProjectShort {
            get { return _projectShort; }
            set {
                // Raised before ProjectChanged is set. Assigning true never runs the reset branch,
                // so this flag is kept.
                ChangeTo_ProjectShort = true;
                _projectShort = value;
                ProjectChanged = true;
            }
        }
        public string ProjectLong {
            get { return _projectLong; }
            set {
                ChangeTo_ProjectLong = true;
                _projectLong = value;
                ProjectChanged = true;
            }
        }
        public string ProjectDescription {
            get { return _projectDescription; }
            set {
                ChangeTo_Description = true;
                _projectDescription = value;
                ProjectChanged = true;
            }
        }
        public string ProjectDescriptionBrief {
            get { return _projectDescriptionBrief; }
            set {
                ChangeTo_DescriptionBrief = true;
                _projectDescriptionBrief = value;
                ProjectChanged = true;
            }
        }
        public bool IsArchived {
            get { return _isArchived; }
            set {
                ChangeTo_IsArchived = true;
                _isArchived = value;
                ProjectChanged = true;
            }
        }
        /// <summary>
        /// An unset number and one explicitly set to 0 both read 0, and only ChangeTo_ProjectNumber
        /// tells them apart. The same holds for the bool properties and false.
        /// </summary>
        public int ProjectNumber
        {
            get { return _projectNumber; }
            set {
                ChangeTo_ProjectNumber = true;
                _projectNumber = value;
                ProjectChanged = true;
            }
        }
        /// <summary>
        /// Null is a valid value here. Assigning null records a change to null, which differs from
        /// "never set" only through ChangeTo_ClientId. The same holds for AuthorId and AddressId.
        /// </summary>
        public int? ClientId {
            get { return _clientId; }
            set {
                ChangeTo_ClientId = true;
                _clientId = value;
                ProjectChanged = true;
            }
        }
        public int? AuthorId {
            get { return _authorId; }
            set {
                ChangeTo_AuthorId = true;
                _authorId = value;
                ProjectChanged = true;
            }
        }
        public int? AddressId {
            get { return _addressId; }
            set {
                ChangeTo_AddressId = true;
                _addressId = value;
                ProjectChanged = true;
            }
        }
        public string CodeOfClient {
            get { return _codeOfClient; }
            set {
                ChangeTo_CodeOfClient = true;
                _codeOfClient = value;
                ProjectChanged = true;
            }
        }
        /// <summary>
        /// The text and RTF forms of the header and footer are tracked separately. Setting
        /// HeaderText does not raise ChangeTo_HeaderRtf, and the reverse is also true.
        /// </summary>
        public string HeaderText {
            get { return _headerText; }
            set {
                ChangeTo_HeaderText = true;
                _headerText = value;
                ProjectChanged = true;
            }
        }
        public string HeaderRtf {
            get { return _headerRtf; }
            set {
                ChangeTo_HeaderRtf = true;
                _headerRtf = value;
                ProjectChanged = true;
            }
        }
        public string FooterText {
            get { return _footerText; }
            set {
                ChangeTo_FooterText = true;
                _footerText = value;
                ProjectChanged = true;
            }
        }
        public string FooterRtf {
            get { return _footerRtf; }
            set {
                ChangeTo_FooterRtf = true;
                _footerRtf = value;
                ProjectChanged = true;
            }
        }
        /// <summary>
        /// Deletion is tracked like any other field, so its flag is cleared by the same reset.
        /// </summary>
        public bool IsDeleted {
            get { return _isDeleted; }
            set {
                ChangeTo_IsDeleted = true;
                _isDeleted = value;
                ProjectChanged = true;
            }
        }
        #endregion Public Properties
    }
}
