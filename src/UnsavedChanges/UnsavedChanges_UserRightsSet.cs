namespace Gartetix.GartetixX.Data.UnsavedChanges
{
    /// <summary>
    /// Records pending edits to one rights set, identified by UserID, ProjectID and
    /// ReportCollectionID. Each rights setter raises its own ChangeTo flag and sets
    /// RightsSetChanged.
    /// </summary>
    public class UnsavedChanges_UserRightsSet
    {
        #region Fields
        /// <summary>Indicates whether a <see cref="UserRightsSet"/> has been modified.</summary>
        /// <remarks>Defaults to <see langword="false"/>.
        /// <list>
        ///     <para>Setting to <see langword="false"/> resets any unsaved changes.</para>
        /// </list>
        /// </remarks>
        private bool _rightsSetChanged;

        /// <summary>For identifying the <see cref="UserRightsSet"/>.</summary>
        /// <remarks>Defaults to 0.</remarks>
        private int _userId;

        /// <summary>For identifying the <see cref="UserRightsSet"/>.</summary>
        /// <remarks>Defaults to <see cref="Nullable{Int}.Null">Null</see> i.e. to project.</remarks>
        private int? _projectId;

        /// <summary>For identifying the <see cref="UserRightsSet"/>.</summary>
        /// <remarks>Defaults to <see cref="Nullable{Int}.Null">Null</see> i.e. to project.</remarks>
        private int? _reportCollectionId;

        /// <summary>Indicates that <see cref="IsOwner"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="IsOwner"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_IsOwner;
        private bool _isOwner;

        /// <summary>Indicates that <see cref="IsEntityAdmin"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="IsEntityAdmin"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_IsEntityAdmin;
        private bool _isEntityAdmin;

        /// <summary>Indicates that <see cref="AllowContentCreation"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="AllowContentCreation"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_AllowContentCreation;
        private bool _allowContentCreation;

        /// <summary>Indicates that <see cref="AllowEdit"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="AllowEdit"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_AllowEdit;
        private bool _allowEdit;

        /// <summary>Indicates that <see cref="AllowRead"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="AllowRead"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_AllowRead;
        private bool _allowRead;

        /// <summary>Indicates that <see cref="IsEnabled"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="IsEnabled"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_IsEnabled;
        private bool _isEnabled;

        /// <summary>Indicates that <see cref="IsVisible"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="IsVisible"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_IsVisible;
        private bool _isVisible;

        /// <summary>Indicates that <see cref="IsDeleted"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="IsDeleted"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_IsDeleted;

        private bool _isDeleted;
        #endregion

        #region Public Properties
        /// <summary>Indicates whether a <see cref="UserRightsSet"/> has been modified.</summary>
        /// <remarks>Defaults to <see langword="false"/>.
        /// <list>
        ///     <para>Setting to <see langword="false"/> resets any unsaved changes.</para>
        /// </list>
        /// </remarks>
        public bool RightsSetChanged
        {
            get { return _rightsSetChanged; }
            set
            {
                if (value == false)
                {// Reset changes.
                    // Unlike the other change trackers, the reset also clears the identifying keys
                    // to 0 and null. The keys must therefore be assigned after, not before,
                    // setting RightsSetChanged to false. IsOwner and the other values keep their
                    // last assigned contents.
                    _userId = 0;
                    _projectId = null;
                    _reportCollectionId = null;
                    ChangeTo_IsOwner = false;
                    ChangeTo_IsEntityAdmin = false;
                    ChangeTo_AllowContentCreation = false;
                    ChangeTo_AllowEdit = false;
                    ChangeTo_AllowRead = false;
                    ChangeTo_IsEnabled = false;
                    ChangeTo_IsVisible = false;
                    ChangeTo_IsDeleted = false;
                }
                _rightsSetChanged = value;
            }
        }

        /// <remarks>Indicates that <see cref="IsEntityAdmin"/>,<see cref="AllowContentCreation"/>,<see cref="AllowEdit"/>,<see cref="AllowRead"/>, <see cref="IsEnabled"/> or <see cref="IsDeleted"/> <u>have been modified</u>.<br/>
        /// <list>
        ///     <para>This <u>does not</u> apply for: </para>
        ///     <list type="bullet">
        ///         <item><description><see cref="IsOwner"/></description></item>
        ///         <item><description><see cref="IsVisible"/></description></item>
        ///     </list>
        /// </list></remarks>
        public bool ChangesApartFromOwner
        {
            // IsOwner and IsVisible are left out. A change to only those keeps this false while
            // RightsSetChanged is true.
            get { return ChangeTo_IsEntityAdmin || ChangeTo_AllowContentCreation || ChangeTo_AllowEdit || ChangeTo_AllowRead || ChangeTo_IsEnabled || ChangeTo_IsDeleted; }
        }

        /// <remarks>For identifying the <see cref="UserRightsSet"/>.</remarks>
        public int UserID {
            // The keys raise no flag and do not set RightsSetChanged. Assigning only the keys
            // leaves the set reported as unchanged.
            get { return _userId; }
            set { _userId = value; }
        }

        /// <remarks>For identifying the <see cref="UserRightsSet"/>.</remarks>
        public int? ProjectID {
            get { return _projectId; }
            set { _projectId = value; }
        }

        /// <remarks>For identifying the <see cref="UserRightsSet"/>.</remarks>
        public int? ReportCollectionID {
            get { return _reportCollectionId; }
            set { _reportCollectionId = value; }
        }

        public bool IsOwner
        {
            get { return _isOwner; }
            set
            {
                ChangeTo_IsOwner = true;
                _isOwner = value;
                // Setting RightsSetChanged to true never runs the reset branch, so the keys and
                // the flag just raised are kept.
                RightsSetChanged = true;
            }
        }

        public bool IsEntityAdmin
        {
            get { return _isEntityAdmin; }
            set
            {
                ChangeTo_IsEntityAdmin = true;
                _isEntityAdmin = value;
                RightsSetChanged = true;
            }
        }

        public bool AllowContentCreation
        {
            get { return _allowContentCreation; }
            set
            {
                ChangeTo_AllowContentCreation = true;
                _allowContentCreation = value;
                RightsSetChanged = true;
            }
        }

        public bool AllowEdit
        {
            get { return _allowEdit; }
            set
            {
                ChangeTo_AllowEdit = true;
                _allowEdit = value;
                RightsSetChanged = true;
            }
        }

        public bool AllowRead
        {
            get { return _allowRead; }
            set
            {
                ChangeTo_AllowRead = true;
                _allowRead = value;
                RightsSetChanged = true;
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                ChangeTo_IsEnabled = true;
                _isEnabled = value;
                RightsSetChanged = true;
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                ChangeTo_IsVisible = true;
                _isVisible = value;
                RightsSetChanged = true;
            }
        }

        public bool IsDeleted
        {
            get { return _isDeleted; }
            set
            {
                // IsDeleted counts toward ChangesApartFromOwner even when set back to false,
                // because only the flag is checked.
                ChangeTo_IsDeleted = true;
                _isDeleted = value;
                RightsSetChanged = true;
            }
        }
        #endregion
    }
}
