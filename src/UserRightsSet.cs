using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace Gartetix.GartetixX.Data
{
    public class UserRightsSet : ModelBase
    {
        [NotMapped]
        public override int ID
        {
            get { return UserRightsSetID; }
        }

        [Key]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int UserRightsSetID { get; set; }

        [Column(Order = 1)]
        public int UserID { get; set; }
        [ForeignKey(@"UserID")]
        public User User { get; set; }

        [Column(Order = 2)]
        public int? ProjectID { get; set; }
        [ForeignKey("ProjectID")]
        public Project Project { get; set; }

        [Column(Order = 3)]
        public int? ReportCollectionID { get; set; }
        [ForeignKey("ReportCollectionID")]
        public ReportCollection ReportCollection { get; set; }

        public bool IsOwner { get; set; }
        public bool IsEntityAdmin { get; set; }
        public bool AllowContentCreation { get; set; }
        public bool AllowEdit { get; set; }
        public bool AllowRead { get; set; }
        public bool IsVisible { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsDefaultProject { get; set; }
        public bool IsDefaultCollection { get; set; }

        /// <summary>
        /// Sets IsVisible and rebuilds the other flags: hiding clears everything including
        /// IsEnabled. Showing takes IsEntityAdmin, AllowContentCreation, AllowEdit, AllowRead and
        /// IsEnabled from aDefaultRights, using false for each when aDefaultRights is null. IsOwner
        /// is cleared either way.
        /// </summary>
        public void ToggleVisibility(bool aValue, UserRightsSet aDefaultRights)
        {
            IsVisible = aValue;

            bool lIsOwner = false;
            bool lIsEntityAdmin = false;
            bool lAllowContentCreation = false;
            bool lAllowEdit = false;
            bool lAllowRead = false;
            bool lIsEnabled = false;
            if (aValue)
            {
                lIsEntityAdmin = aDefaultRights?.IsEntityAdmin ?? false;
                lAllowContentCreation = aDefaultRights?.AllowContentCreation ?? false;
                lAllowEdit = aDefaultRights?.AllowEdit ?? false;
                lAllowRead = aDefaultRights?.AllowRead ?? false;
                lIsEnabled = aDefaultRights?.IsEnabled ?? false;
            }

            IsOwner = lIsOwner;
            IsEntityAdmin = lIsEntityAdmin;
            AllowContentCreation = lAllowContentCreation;
            AllowEdit = lAllowEdit;
            AllowRead = lAllowRead;
            IsEnabled = lIsEnabled;
        }

        /// <summary>
        /// Sets IsEnabled, forces IsVisible to true and clears IsOwner; enabling copies the four
        /// access rights from aDefaultRights (false when it is null), disabling clears them.
        /// </summary>
        public void ToggleEnabled(bool aValue, UserRightsSet aDefaultRights)
        {
            IsEnabled = aValue;

            bool lIsOwner = false;
            bool lIsEntityAdmin = false;
            bool lAllowContentCreation = false;
            bool lAllowEdit = false;
            bool lAllowRead = false;
            bool lIsVisible = true;
            if (aValue)
            {
                lIsEntityAdmin = aDefaultRights?.IsEntityAdmin ?? false;
                lAllowContentCreation = aDefaultRights?.AllowContentCreation ?? false;
                lAllowEdit = aDefaultRights?.AllowEdit ?? false;
                lAllowRead = aDefaultRights?.AllowRead ?? false;
            }

            IsOwner = lIsOwner;
            IsEntityAdmin = lIsEntityAdmin;
            AllowContentCreation = lAllowContentCreation;
            AllowEdit = lAllowEdit;
            AllowRead = lAllowRead;
            IsVisible = lIsVisible;
        }

        /// <summary>
        /// Copies every access flag except IsOwner, which is cleared, so ownership never passes by
        /// copying; aRightsSetToCopy must be non-null because it is dereferenced directly.
        /// </summary>
        public void CopyRights(UserRightsSet aRightsSetToCopy)
        {
            IsOwner = false;
            IsEntityAdmin = aRightsSetToCopy.IsEntityAdmin;
            AllowContentCreation = aRightsSetToCopy.AllowContentCreation;
            AllowEdit = aRightsSetToCopy.AllowEdit;
            AllowRead = aRightsSetToCopy.AllowRead;
            IsEnabled = aRightsSetToCopy.IsEnabled;
            IsVisible = aRightsSetToCopy.IsVisible;
        }

        /// <summary>
        /// Rights form a ladder where each level implies every level below it; for example
        /// AllowEdit sets AllowEdit and AllowRead and clears the rest. IsVisible and IsEnabled are
        /// switched on for every input, None included.
        /// </summary>
        public void SetRight(BasicProjectRight aRight)
        {
            bool lIsOwner = false;
            bool lIsEntityAdmin = false;
            bool lAllowContentCreation = false;
            bool lAllowEdit = false;
            bool lAllowRead = false;
            bool lIsVisible = true;
            bool lIsEnabled = true;
            // A value not listed in the cases leaves every access flag false.
            switch (aRight)
            {
                case BasicProjectRight.IsOwner:
                    lIsOwner = true;
                    lIsEntityAdmin = true;
                    lAllowContentCreation = true;
                    lAllowEdit = true;
                    lAllowRead = true;
                    break;
                case BasicProjectRight.IsEntityAdmin:
                    lIsEntityAdmin = true;
                    lAllowContentCreation = true;
                    lAllowEdit = true;
                    lAllowRead = true;
                    break;
                case BasicProjectRight.AllowContentCreation:
                    lAllowContentCreation = true;
                    lAllowEdit = true;
                    lAllowRead = true;
                    break;
                case BasicProjectRight.AllowEdit:
                    lAllowEdit = true;
                    lAllowRead = true;
                    break;
                case BasicProjectRight.AllowRead:
                    lAllowRead = true;
                    break;
                case BasicProjectRight.None:
                    break;

            }
            IsOwner = lIsOwner;
            IsEntityAdmin = lIsEntityAdmin;
            AllowContentCreation = lAllowContentCreation;
            AllowEdit = lAllowEdit;
            AllowRead = lAllowRead;
            IsVisible = lIsVisible;
            IsEnabled = lIsEnabled;
        }

        #region Helpers

        [NotMapped]
        public string EntityName
        {
            // Uses the report collection's CollectionComplete when ReportCollectionID is set,
            // otherwise the project's ProjectComplete; the matching navigation property is
            // expected to be loaded.
            get
            {
                string lResult = string.Empty;
                if (this.ReportCollectionID != null)
                {
                    lResult = this.ReportCollection.CollectionComplete;
                }
                else
                {
                    lResult = this.Project.ProjectComplete;
                }
                return lResult;
            }
        }

        [NotMapped]
        public bool IsProjectRightsSet
        {
            // True unless ReportCollectionID is set, so a set with neither ID still counts as a
            // project set.
            get
            {
                bool lResult = true;
                if (this.ReportCollectionID != null)
                {
                    lResult = false;
                }
                return lResult;
            }
        }

        #endregion
    }
}
