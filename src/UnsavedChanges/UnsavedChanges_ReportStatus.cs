namespace Gartetix.GartetixX.Data.UnsavedChanges {
    /// <summary>
    /// Records pending edits to one report status. Each tracked setter raises its own ChangeTo flag
    /// and sets ReportStatusChanged.
    /// </summary>
    public class UnsavedChanges_ReportStatus {
        #region Fields

        /// <summary>Indicates whether a <see cref="ReportItemStatus"/> (<see cref="ReportStatus"/>) has been modified.</summary>
        /// <remarks>Defaults to <see langword="false"/>.
        /// <list>
        ///     <para>Setting to <see langword="false"/> resets any unsaved changes.</para>
        /// </list>
        /// </remarks>
        private bool _reportStatusChanged;

        /// <remarks>Defaults to 0.</remarks>
        private int _id;

        /// <remarks>Defaults to 0.</remarks>
        private int _reportCollectionId;

        /// <summary>Indicates that <see cref="ItemStatusName"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="ItemStatusName"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_ItemStatusName;
        private string _itemStatusName;

        /// <summary>Indicates that <see cref="StatusType"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="StatusType"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_StatusType;
        private ReportStatusType _statusType;

        /// <summary>Indicates that <see cref="ItemStatusDisplayName"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="ItemStatusDisplayName"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_ItemStatusDisplayName;
        private string _itemStatusDisplayName;

        /// <summary>Indicates that <see cref="StatusFont"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="StatusFont"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_StatusFont;
        private PmFont _statusFont;

        /// <summary>Indicates that <see cref="StatusIsDisabled"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="StatusIsDisabled"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_StatusIsDisabled;
        private bool _statusIsDisabled;

        /// <summary>Indicates that <see cref="IsDeleted"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="IsDeleted"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_IsDeleted;
        private bool _isDeleted;

        #endregion

        #region Public Properties

        /// <summary>
        /// ReportStatusID and ReportCollectionID identify the status and both default to 0. Setting
        /// them raises no flag, and the reset leaves them unchanged.
        /// </summary>
        public int ReportStatusID
        {
            get { return _id; }
            set { _id = value; }
        }
        public int ReportCollectionID
        {
            get { return _reportCollectionId; }
            set { _reportCollectionId = value; }
        }
        /// <summary>Indicates whether a <see cref="ReportItemStatus"/> (<see cref="ReportStatus"/>) has been modified.</summary>
        /// <remarks>Defaults to <see langword="false"/>.
        /// <list>
        ///     <para>Setting to <see langword="false"/> resets any unsaved changes.</para>
        /// </list></remarks>
        public bool ReportStatusChanged
        {
            get { return _reportStatusChanged; }
            set
            {
                // Clears the six ChangeTo flags only. ItemStatusName, StatusType and the other
                // values keep their last assigned contents. A new tracked property needs its flag
                // added here.
                if (value == false)
                {// Reset changes.
                    ChangeTo_ItemStatusName = false;
                    ChangeTo_StatusType = false;
                    ChangeTo_ItemStatusDisplayName = false;
                    ChangeTo_StatusFont = false;
                    ChangeTo_StatusIsDisabled = false;
                    ChangeTo_IsDeleted = false;
                }
                _reportStatusChanged = value;
            }
        }

        /// <summary>
        /// Null and empty strings are stored and flagged like any other value.
        /// </summary>
        public string ItemStatusName {
            get { return _itemStatusName; }
            set
            {
                ChangeTo_ItemStatusName = true;
                _itemStatusName = value;
                ReportStatusChanged = true;
            }
        }

        /// <summary>
        /// An unassigned enum reads as its default value. Check ChangeTo_StatusType rather than the
        /// value to know whether it was assigned.
        /// </summary>
        public ReportStatusType StatusType {
            get { return _statusType; }
            set
            {
                ChangeTo_StatusType = true;
                _statusType = value;
                ReportStatusChanged = true;
            }
        }
        public string ItemStatusDisplayName {
            get { return _itemStatusDisplayName; }
            set
            {
                ChangeTo_ItemStatusDisplayName = true;
                _itemStatusDisplayName = value;
                ReportStatusChanged = true;
            }
        }
        public PmFont StatusFont {
            get { return _statusFont; }
            set
            {
                ChangeTo_StatusFont = true;
                _statusFont = value;
                ReportStatusChanged = true;
            }
        }
        public bool StatusIsDisabled {
            get { return _statusIsDisabled; }
            set
            {
                ChangeTo_StatusIsDisabled = true;
                _statusIsDisabled = value;
                ReportStatusChanged = true;
            }
        }
        /// <summary>
        /// Setting IsDeleted to false still raises ChangeTo_IsDeleted, so the flag alone does not
        /// say which way the value went.
        /// </summary>
        public bool IsDeleted {
            get { return _isDeleted; }
            set
            {
                ChangeTo_IsDeleted = true;
                _isDeleted = value;
                ReportStatusChanged = true;
            }
        }
        #endregion Public Properties
    }
}
