using System.Collections.Generic;

namespace Gartetix.GartetixX.Data.UnsavedChanges {
    /// <summary>
    /// Records pending edits to one user, including group membership and rights. Scalar setters
    /// raise their own ChangeTo flag and set UserChanged; the two group ID lists do neither.
    /// </summary>
    public class UnsavedChanges_User {
        /// <remarks>Defaults to <see langword="false"/>. If so all fields should also be <see langword="false"/> and all lists should be empty.</remarks>
        private bool _userChanged;

        /// <summary>Used for ensuring that a null object is be returned instead of an empty <see cref="User"/>. Can be used to check <see cref="UserChanged"/> is <see langword="true"/>, or reset all changes.</summary>
        /// <remarks>Defaults to <see langword="false"/>.</remarks>
        private bool _newUser;

        /// <summary>Indicates that <see cref="UserName"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="UserName"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_UserName;
        private string _userName;

        /// <summary>Indicates that <see cref="WindowsUserSID"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="WindowsUserSID"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_WindowsUserSID;
        private string _windowsUserSID;

        /// <summary>Indicates that <see cref="DomainName"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="DomainName"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_DomainName;
        private string _domainName;

        /// <summary>Indicates that <see cref="FullName"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="FullName"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_FullName;
        private string _fullName;

        /// <summary>Indicates that <see cref="Password"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="Password"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_Password;
        private string _password;

        /// <summary>Indicates that <see cref="IsGroup"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="IsGroup"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_IsGroup;
        private bool _isGroup;

        /// <summary>Indicates that <see cref="IsActive"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="IsActive"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_IsActive;
        private bool _isActive;

        /// <summary>Indicates that <see cref="NotificationSystemSetting"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="NotificationSystemSetting"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_NotificationSystemSetting;
        private GartetixNotificationSystemSetting _notificationSystemSetting;

        /// <summary>Indicates that <see cref="AddedToGroupIds"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Adding an ID to the list on its own <u>will not</u> set this to <see langword="true"/>. Changing this value manually is discouraged.</remarks>
        public bool ChangeTo_AddedToGroups;
        private List<int> _addedToGroupIds = new List<int>();

        /// <summary>Indicates that <see cref="RemovedFromGroupIds"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Adding an ID to the list on its own <u>will not</u> set this to <see langword="true"/>. Changing this value manually is discouraged.</remarks>
        public bool ChangeTo_RemovedFromGroups;
        private List<int> _removedFromGroupIds = new List<int>();

        /// <summary>Indicates that <see cref="RightsIsCentralRightsAdmin"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="RightsIsCentralRightsAdmin"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_RightsIsCentralRightsAdmin;
        /// <summary>
        /// The rights are bool?, so null is a storable third state besides true and false. Whether
        /// null was assigned or never set is told only by the matching ChangeTo flag.
        /// </summary>
        private bool? _rightsIsCentralRightsAdmin;

        /// <summary>Indicates that <see cref="RightsCreateProjects"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="RightsCreateProjects"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_RightsCreateProjects;
        private bool? _rightsCreateProjects;

        /// <summary>Indicates that <see cref="RightsDeleteProjects"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="RightsDeleteProjects"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_RightsDeleteProjects;
        private bool? _rightsDeleteProjects;

        /// <summary>Indicates that <see cref="RightsModifyLayout"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="RightsModifyLayout"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_RightsModifyLayout;
        private bool? _rightsModifyLayout;

        /// <summary>Indicates that <see cref="RightsAssignLayout"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="RightsAssignLayout"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_RightsAssignLayout;
        private bool? _rightsAssignLayout;

        /// <summary>Indicates that <see cref="RightsCentralAddressBook"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="RightsCentralAddressBook"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_RightsCentralAddressBook;
        private bool? _rightsCentralAddressBook;

        /// <summary>Indicates that <see cref="RightsIsCollab"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="RightsIsCollab"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_RightsIsCollab;
        private bool? _rightsIsCollab;

        /// <summary>Indicates that <see cref="IsDeleted"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="IsDeleted"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_IsDeleted;
        private bool _isDeleted;

        /// <summary>Indicates that <see cref="OfflineModeAvailable"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="OfflineModeAvailable"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_OfflineModeAvailable;
        private bool? _offlineModeAvailable;

        /// <summary>Indicates whether a <see cref="User"/> has been modified.</summary>
        /// <remarks>Defaults to <see langword="false"/>.
        /// <list>
        ///     <para>Setting to <see langword="false"/> resets any unsaved changes.</para>
        /// </list></remarks>
        public bool UserChanged {
            get { return _userChanged; }
            set {
                if (value == false)
                {// Reset changes.
                    // The reset also clears _newUser, so a pending creation is dropped along with
                    // the field flags.
                    _newUser = false;
                    ChangeTo_UserName = false;
                    ChangeTo_WindowsUserSID = false;
                    ChangeTo_DomainName = false;
                    ChangeTo_FullName = false;
                    ChangeTo_Password = false;
                    ChangeTo_IsGroup = false;
                    ChangeTo_IsActive = false;
                    ChangeTo_NotificationSystemSetting = false;
                    ChangeTo_AddedToGroups = false;
                    // The group lists are replaced with new empty lists. A list reference taken
                    // before the reset, or one assigned through AddedToGroupIds, keeps its entries
                    // but is no longer held here.
                    _addedToGroupIds = new List<int>();
                    ChangeTo_RemovedFromGroups = false;
                    _removedFromGroupIds = new List<int>();
                    ChangeTo_RightsIsCentralRightsAdmin = false;
                    ChangeTo_RightsCreateProjects = false;
                    ChangeTo_RightsDeleteProjects = false;
                    ChangeTo_RightsModifyLayout = false;
                    ChangeTo_RightsAssignLayout = false;
                    ChangeTo_RightsCentralAddressBook = false;
                    ChangeTo_RightsIsCollab = false;
                    ChangeTo_IsDeleted = false;
                    ChangeTo_OfflineModeAvailable = false;
                }
                // Setting true leaves the flags and lists untouched; only false resets them. The
                // stored values, including Password, keep their last assigned contents after a
                // reset.
                _userChanged = value;
            }
        }

        /// <remarks>Indicates that one or more of the <see cref="User"/>'s core data is being modified.<br/>
        /// <list>
        ///     <para><see cref="User"/>'s core data:</para>
        ///     <list type="bullet">
        ///         <item><description><see cref="UserName"/></description></item>
        ///         <item><description><see cref="WindowsUserSID"/></description></item>
        ///         <item><description><see cref="DomainName"/></description></item>
        ///         <item><description><see cref="FullName"/></description></item>
        ///     </list>
        /// </list></remarks>
        public bool ChangesToCoreData
        {
            // Password, IsGroup, IsActive, the rights and the group changes do not count as core
            // data. A change to any of those alone leaves this false.
            get { return ChangeTo_UserName || ChangeTo_WindowsUserSID || ChangeTo_DomainName || ChangeTo_FullName; }
        }

        /// <remarks>Indicates that a new <see cref="User"/> is being created.</remarks>
        public bool NewUser
        {
            get { return _newUser; }
            set
            {
                // Always sets UserChanged to true, even when assigning false. Setting NewUser to
                // false therefore leaves the other changes pending; use UserChanged = false to
                // discard them.
                _newUser = value;
                UserChanged = true;
            }
        }

        public string UserName {
            get { return _userName; }
            set {
                // Raised before UserChanged is set. Setting UserChanged to true never runs the
                // reset branch, so this flag is kept.
                ChangeTo_UserName = true;
                _userName = value;
                UserChanged = true;
            }
        }
        public string WindowsUserSID {
            get { return _windowsUserSID; }
            set {
                ChangeTo_WindowsUserSID = true;
                _windowsUserSID = value;
                UserChanged = true;
            }
        }
        public string DomainName {
            get { return _domainName; }
            set {
                ChangeTo_DomainName = true;
                _domainName = value;
                UserChanged = true;
            }
        }
        public string FullName {
            get { return _fullName; }
            set {
                ChangeTo_FullName = true;
                _fullName = value;
                UserChanged = true;
            }
        }
        public string Password {
            get { return _password; }
            set {
                ChangeTo_Password = true;
                _password = value;
                UserChanged = true;
            }
        }
        public bool IsGroup {
            get { return _isGroup; }
            set {
                ChangeTo_IsGroup = true;
                _isGroup = value;
                UserChanged = true;
            }
        }
        public bool IsActive {
            get { return _isActive; }
            set {
                ChangeTo_IsActive = true;
                _isActive = value;
                UserChanged = true;
            }
        }
        public GartetixNotificationSystemSetting NotificationSystemSetting {
            get { return _notificationSystemSetting; }
            set {
                ChangeTo_NotificationSystemSetting = true;
                _notificationSystemSetting = value;
                UserChanged = true;
            }
        }
        /// <summary>
        /// Neither this setter nor adding to the list raises ChangeTo_AddedToGroups or UserChanged,
        /// so the caller sets both. The setter stores the given list reference, so later edits by
        /// the caller show up here, and null can be stored.
        /// </summary>
        public List<int> AddedToGroupIds {
            get { return _addedToGroupIds; }
            set { _addedToGroupIds = value; }
        }
        /// <summary>
        /// The same rules as AddedToGroupIds apply, with ChangeTo_RemovedFromGroups as the flag.
        /// </summary>
        public List<int> RemovedFromGroupIds {
            get { return _removedFromGroupIds; }
            set { _removedFromGroupIds = value; }
        }
        /// <summary>
        /// Like every rights setter, assigning null raises the flag and records null as the new
        /// value.
        /// </summary>
        public bool? RightsIsCentralRightsAdmin
        {
            get { return _rightsIsCentralRightsAdmin; }
            set
            {
                ChangeTo_RightsIsCentralRightsAdmin = true;
                _rightsIsCentralRightsAdmin = value;
                UserChanged = true;
            }
        }
        public bool? RightsCreateProjects
        {
            get { return _rightsCreateProjects; }
            set
            {
                ChangeTo_RightsCreateProjects = true;
                _rightsCreateProjects = value;
                UserChanged = true;
            }
        }
        public bool? RightsDeleteProjects
        {
            get { return _rightsDeleteProjects; }
            set
            {
                ChangeTo_RightsDeleteProjects = true;
                _rightsDeleteProjects = value;
                UserChanged = true;
            }
        }
        public bool? RightsModifyLayout
        {
            get { return _rightsModifyLayout; }
            set
            {
                ChangeTo_RightsModifyLayout = true;
                _rightsModifyLayout = value;
                UserChanged = true;
            }
        }
        public bool? RightsAssignLayout
        {
            get { return _rightsAssignLayout; }
            set
            {
                ChangeTo_RightsAssignLayout = true;
                _rightsAssignLayout = value;
                UserChanged = true;
            }
        }
        public bool? RightsCentralAddressBook
        {
            get { return _rightsCentralAddressBook; }
            set
            {
                ChangeTo_RightsCentralAddressBook = true;
                _rightsCentralAddressBook = value;
                UserChanged = true;
            }
        }
        public bool? RightsIsCollab
        {
            get { return _rightsIsCollab; }
            set
            {
                ChangeTo_RightsIsCollab = true;
                _rightsIsCollab = value;
                UserChanged = true;
            }
        }
        public bool IsDeleted
        {
            get { return _isDeleted; }
            set
            {
                ChangeTo_IsDeleted = true;
                _isDeleted = value;
                UserChanged = true;
            }
        }
        public bool? OfflineModeAvailable
        {
            get { return _offlineModeAvailable; }
            set
            {
                ChangeTo_OfflineModeAvailable = true;
                _offlineModeAvailable = value;
                UserChanged = true;
            }
        }
    }
}
