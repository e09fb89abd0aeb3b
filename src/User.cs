/*
 * Defines the persisted user or group record, mapped through data annotations, plus computed views
 * built on it. Group membership is a self-referencing many-to-many link carried by the paired
 * UsersInThisGroup and GroupsForThisUser collections. Other related rows hang off InverseProperty
 * collections, which include rights sets, settings, watch items and read markers. Unmapped members
 * such as LastLogin, LastLogoff and ActiveLicence are filled from outside and feed derived values
 * like UserOnline and LastCheckIn. A static query picks eligible plain users from an Entities
 * context.
 */
using Gartetix.GartetixX.Tools;
using Gartetix.GartetixX.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Text;

namespace Gartetix.GartetixX.Data
{
    public class User : ModelBase
    {
        /// <summary>
        /// Display-name attribute whose text is looked up in the localization resources on every
        /// read, using the resource key passed to the constructor, so the label follows whatever
        /// the resource manager returns at that moment.
        /// </summary>
        private class LocalDisplayName : DisplayNameAttribute
        {
            public override string DisplayName
            {
                get
                {
                    return ProLocalization.resMan.GetString(DisplayNameValue);
                }
            }
            public LocalDisplayName(string resxString)
            {
                DisplayNameValue = resxString;
            }
        }
        /// <summary>
        /// Same lookup scheme as LocalDisplayName, applied to the description text.
        /// </summary>
        private class LocalDescription : DescriptionAttribute
        {
            public override string Description
            {
                get
                {
                    return ProLocalization.resMan.GetString(DescriptionValue);
                }
            }
            public LocalDescription(string resxString)
            {
                DescriptionValue = resxString;
            }
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int UserID { get; set; }
        /// <summary>
        /// Exposes the database key through the base class's ID without adding a separate column.
        /// </summary>
        [NotMapped]
        public override int ID
        {
            get { return UserID; }
        }
        /// <summary>
        /// Label and description text come from the resource keys UserName and DescriptUserName
        /// through the nested attributes above.
        /// </summary>
        [LocalDisplayName(@"UserName"), LocalDescription(@"DescriptUserName")]
        [Column(TypeName = "nvarchar")]
        public string UserName { get; set; }
        [Column(TypeName = "nvarchar")]
        public string WindowsUserSID { get; set; }
        [Column(TypeName = "nvarchar")]
        public string DomainName { get; set; }
        [Column(TypeName = "nvarchar")]
        public string FullName { get; set; }
        [Column(TypeName = "nvarchar")]
        public string Password { get; set; }
        public bool IsDefault { get; set; }
        public bool IsGroup { get; set; }
        public bool IsSystemUser { get; set; }

        /// <summary>
        /// DefaultValue is metadata for designers and serializers only; this property and IsActive
        /// have no initializer, so a new instance starts with the enum's default and false.
        /// </summary>
        [DefaultValue(GartetixNotificationSystemSetting.NoNotifications)]
        public GartetixNotificationSystemSetting NotificationSystemSetting { get; set; }

        [DefaultValue(true)]
        public bool IsActive { get; set; }
        public bool? OfflineModeAvailable { get; set; }

        public override string ToString()
        {
            return this.UserName;
        }

        public bool? RightsIsCentralRightsAdmin { get; set; }
        public bool? RightsCreateProjects { get; set; }
        public bool? RightsDeleteProjects { get; set; }
        public bool? RightsModifyLayout { get; set; }
        public bool? RightsAssignLayout { get; set; }
        public bool? RightsCentralAddressBook { get; set; }
        public bool? RightsIsCollab { get; set; }

        /// <summary>
        /// Each collection getter of this shape creates and stores an empty HashSet on first read
        /// when nothing was assigned, so callers can add items without a null check.
        /// </summary>
        [InverseProperty("User")]
        public virtual ICollection<ReportingSetting> ReportingSettings
        {
            get { return _reportingSettings ?? (_reportingSettings = new HashSet<ReportingSetting>()); }
            set { _reportingSettings = value; }
        }
        private ICollection<ReportingSetting> _reportingSettings;
        /// <summary>
        /// A group lists its members here, and each member lists its groups in GroupsForThisUser;
        /// the two InverseProperty attributes name each other so they map as one link.
        /// </summary>
        [InverseProperty("GroupsForThisUser")]
        public virtual ICollection<User> UsersInThisGroup
        {
            get { return _usersInThisGroup ?? (_usersInThisGroup = new HashSet<User>()); }
            set { _usersInThisGroup = value; }
        }
        private ICollection<User> _usersInThisGroup;
        [InverseProperty("UsersInThisGroup")]
        public virtual ICollection<User> GroupsForThisUser
        {
            get { return _groupsForThisUser ?? (_groupsForThisUser = new HashSet<User>()); }
            set { _groupsForThisUser = value; }
        }
        private ICollection<User> _groupsForThisUser;

        [InverseProperty("User")]
        public virtual ICollection<UserRightsSet> UserRightsSets
        {
            get { return _userRightsSets ?? (_userRightsSets = new HashSet<UserRightsSet>()); }
            set { _userRightsSets = value; }
        }
        private ICollection<UserRightsSet> _userRightsSets;

        [MaxLength]
        public string Settings { get; set; }
        /// <summary>
        /// Computed on every read by passing the stored Settings text to
        /// StringTools.DecompressString; nothing is cached.
        /// </summary>
        [NotMapped]
        public string DecompressSettings { get { return Gartetix.GartetixX.Tools.StringTools.DecompressString(Settings); } }

        [InverseProperty("User")]
        public virtual ICollection<UserSetting> UserSettings
        {
            get { return _userSettings ?? (_userSettings = new HashSet<UserSetting>()); }
            set { _userSettings = value; }
        }
        private ICollection<UserSetting> _userSettings;

        [InverseProperty("User")]
        public virtual ICollection<TaskWatchItem> TaskWatchItems
        {
            // Unlike the other collection getters, once a collection exists each read replaces the
            // stored one with a new List copy of its items and returns that copy; only a first
            // read with nothing assigned creates and stores an empty HashSet.
            get
            {
                ICollection<TaskWatchItem> lList;
                if (_taskWatchItems == null)
                {
                    _taskWatchItems = new HashSet<TaskWatchItem>();
                    lList = _taskWatchItems;
                }
                else
                {
                    lList = _taskWatchItems.ToList();
                }

                _taskWatchItems = lList;
                return lList;
            }
            set
            {
                _taskWatchItems = value;
            }
        }
        private ICollection<TaskWatchItem> _taskWatchItems;

        [InverseProperty("AlreadyReadByUsers")]
        public virtual ICollection<ReportItem> AlreadyReadReportItems
        {
            get { return _alreadyReadReportItems ?? (_alreadyReadReportItems = new HashSet<ReportItem>()); }
            set { _alreadyReadReportItems = value; }
        }
        private ICollection<ReportItem> _alreadyReadReportItems;

        [InverseProperty("CommentsAlreadyReadByUsers")]
        public virtual ICollection<ReportItem> AlreadyReadReportItemComments
        {
            get { return _alreadyReadReportItemComments ?? (_alreadyReadReportItemComments = new HashSet<ReportItem>()); }
            set { _alreadyReadReportItemComments = value; }
        }
        private ICollection<ReportItem> _alreadyReadReportItemComments;

        [InverseProperty("AlreadyReadByUsers")]
        public virtual ICollection<TaskItem> AlreadyReadTaskItems
        {
            get { return _alreadyReadTaskItems ?? (_alreadyReadTaskItems = new HashSet<TaskItem>()); }
            set { _alreadyReadTaskItems = value; }
        }
        private ICollection<TaskItem> _alreadyReadTaskItems;

        [NotMapped]
        public DateTime? LastLogin { get; set; }
        [NotMapped]
        public DateTime? LastLogoff { get; set; }
        [NotMapped]
        public LicenceUsage ActiveLicence { get; set; }
        /// <summary>
        /// Online exactly when ActiveLicence holds a non-null value.
        /// </summary>
        [NotMapped]
        public bool UserOnline { get { return (ActiveLicence != null); } }
        [NotMapped]
        public DateTime? LastCheckIn
        {
            // Returns the latest of the licence's ClientLastConnectionDate, LastLogoff and
            // LastLogin, skipping nulls; for example connection 10:00, logoff 09:00 and login
            // 11:00 give 11:00, and all three null give null.
            get
            {
                DateTime? lResult = null;
                if (this.ActiveLicence != null)
                {
                    lResult = this.ActiveLicence.ClientLastConnectionDate;
                }
                if (this.LastLogoff != null && (lResult == null || this.LastLogoff > lResult.Value))
                {
                    lResult = this.LastLogoff;
                }
                if (this.LastLogin != null && (lResult == null || this.LastLogin > lResult.Value))
                {
                    lResult = this.LastLogin;
                }
                return lResult;
            }
        }

        [NotMapped]
        public DateTime LastRightsRefresh { get; set; }
        /// <summary>
        /// Builds a new list on each read from members that are neither deleted nor inactive,
        /// sorted by UserName; changes to the returned BindingList do not reach UsersInThisGroup.
        /// </summary>
        [NotMapped]
        public BindingList<User> BindingActiveUsersInGroupList
        {
            get
            {
                return new BindingList<User>(this.UsersInThisGroup.Where(e => !e.IsDeleted && e.IsActive).OrderBy(e => e.UserName).ToList());
            }
        }

        /// <summary>
        /// Same as the active list but keeps inactive members; deleted members are still left out.
        /// </summary>
        [NotMapped]
        public BindingList<User> BindingAllUsersInGroupList
        {
            get
            {
                return new BindingList<User>(this.UsersInThisGroup.Where(e => !e.IsDeleted).OrderBy(e => e.UserName).ToList());
            }
        }

        [NotMapped]
        public string UserNameOrSysName
        {
            // The default-rights record shows the localized DefaultRights text instead of its
            // stored UserName.
            get
            {
                if (IsDefault)
                {
                    return ProLocalization.resMan.GetString(@"DefaultRights");
                }
                else
                {
                    return this.UserName;
                }
            }
        }

        [NotMapped]
        public override string DisplayName
        {
            // Chooses in order: the localized DefaultRights text for the default record, then
            // FullName when it has non-whitespace content, else UserName.
            get
            {
                if (IsDefault)
                {
                    return Gartetix.GartetixX.Localization.ProLocalization.resMan.GetString(@"DefaultRights");
                }
                else if (!String.IsNullOrWhiteSpace(FullName))
                {
                    return FullName;
                }
                else
                {
                    return UserName;
                }
            }
        }

        /// <summary>
        /// Lower-cases DisplayName, so filtering compares against the same text the user sees.
        /// </summary>
        [NotMapped]
        public override string FilterDisplayName => DisplayName.ToLower();

        #region helpers
        [NotMapped]
        public int Gartetix7IdForMigration { get; set; }
        #endregion



        /// <summary>
        /// Selects active, non-deleted users that are not groups, system or default records and
        /// have no TaskWatchItem with EntityIsUser true; the query is handed to
        /// LinqExtended.DistinctBy2 keyed on UserName and then materialized.
        /// </summary>
        public static List<User> GetUsersWithoutAssignedAddresses(Entities aContext)
        {
            return LinqExtended.DistinctBy2(aContext.Users.Where(aU => !aU.IsDeleted && aU.IsActive && !aU.IsGroup && !aU.IsSystemUser && !aU.IsDefault && !aU.TaskWatchItems.Any(aT => aT.EntityIsUser == true)), aU => aU.UserName).ToList();
        }

        [NotMapped]
        public BindingList<User> BindingListActiveUserInGroup
        {
            // Same filter and order as BindingActiveUsersInGroupList, built as a fresh BindingList
            // on each read.
            get
            {
                var lList = this.UsersInThisGroup.Where(e => !e.IsDeleted && e.IsActive).OrderBy(e => e.UserName).ToList();
                BindingList<User> lResult = new BindingList<User>(lList);
                return lResult;
            }
        }
    }
}
