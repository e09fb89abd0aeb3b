namespace Gartetix.GartetixX.Data.UnsavedChanges {
    /// <summary>
    /// Holds pending edits to one stored document. Each value property has a public ChangeTo_ flag
    /// that its setter raises and that StoredDocumentChanged = false clears. StoredDocumentID is
    /// outside this tracking.
    /// </summary>
    public class UnsavedChanges_StoredDocument {
        public UnsavedChanges_StoredDocument()
        {
        }
        /// <summary>
        /// Writes the backing fields directly, so no flag is raised and StoredDocumentChanged stays
        /// false: the object starts clean for an existing document. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public UnsavedChanges_StoredDocument(StoredDocument aStoredDocument)
        {
            _storedDocumentID = aStoredDocument.StoredDocumentID;
            _reportID = aStoredDocument.ReportID;
            _reportCollectionID = aStoredDocument.ReportCollectionID;
            _projectID = aStoredDocument.ProjectID;
        }
        /// <summary>
        /// Same clean start as the constructor above, for a document known only by its ID and owner
        /// IDs.
        /// </summary>
        public UnsavedChanges_StoredDocument(int aExistingStoredDocumentId, int? aReportId, int? aReportCollectionId, int? aProjectId)
        {
            _storedDocumentID = aExistingStoredDocumentId;
            _reportID = aReportId;
            _reportCollectionID = aReportCollectionId;
            _projectID = aProjectId;
        }
        /// <summary>
        /// Goes through the property setters, unlike the other constructors. ChangeTo_ReportID,
        /// ChangeTo_ReportCollectionID and ChangeTo_ProjectID therefore become true even for null
        /// arguments, and StoredDocumentChanged becomes true. StoredDocumentID stays 0.
        /// </summary>
        public UnsavedChanges_StoredDocument(int? aReportId, int? aReportCollectionId, int? aProjectId)
        {
            ReportID = aReportId;
            ReportCollectionID = aReportCollectionId;
            ProjectID = aProjectId;
        }
        #region Fields
        /// <summary>Indicates whether a <see cref="StoredDocument"/> has been modified.</summary>
        /// <remarks><list>
        ///     <para>Setting to <see langword="false"/> resets any unsaved changes.</para>
        /// </list>
        /// </remarks>
        private bool _storedDocumentChanged;

        /// <remarks>Defaults to 0.</remarks>
        private int _storedDocumentID;

        /// <summary>Indicates that <see cref="TargetFilePath"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="TargetFilePath"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_TargetFilePath;
        private string _targetFilePath;

        /// <summary>Indicates that <see cref="ReportID"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="ReportID"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_ReportID;
        private int? _reportID;

        /// <summary>Indicates that <see cref="ReportCollectionID"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="ReportCollectionID"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_ReportCollectionID;
        private int? _reportCollectionID;

        /// <summary>Indicates that <see cref="ProjectID"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="ProjectID"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_ProjectID;
        private int? _projectID;

        /// <summary>Indicates that <see cref="OriginalDocument"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="OriginalDocument"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_OriginalDocument;
        private byte[] _originalDocument;

        /// <summary>Indicates that <see cref="ModifiedDocument"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="ModifiedDocument"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_ModifiedDocument;
        private byte[] _modifiedDocument;

        /// <summary>Indicates that <see cref="StoredDocumentType"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="StoredDocumentType"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_StoredDocumentType;
        private GartetixX.Data.StoredDocumentType _storedDocumentType;

        /// <summary>Indicates that <see cref="StoredDocumentPrintType"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="StoredDocumentPrintType"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_StoredDocumentPrintType;
        private GartetixX.Data.PrintDocumentType _storedDocumentPrintType;

        /// <summary>Indicates that <see cref="StoredDocumentDescription"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="StoredDocumentDescription"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_StoredDocumentDescription;
        private string _storedDocumentDescription;

        /// <summary>Indicates that <see cref="StoredDocumentFileSize"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="StoredDocumentFileSize"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_StoredDocumentFileSize;
        private float _storedDocumentFileSize;

        /// <summary>Indicates that <see cref="StoredDocumentOriginalPath"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="StoredDocumentOriginalPath"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_StoredDocumentOriginalPath;
        private string _storedDocumentOriginalPath;

        /// <summary>Indicates that <see cref="StoredDocumentOriginalFileName"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="StoredDocumentOriginalFileName"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_StoredDocumentOriginalFileName;
        private string _storedDocumentOriginalFileName;

        /// <summary>Indicates that <see cref="StoredDocumentOriginalFileExtension"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="StoredDocumentOriginalFileExtension"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_StoredDocumentOriginalFileExtension;
        private string _storedDocumentOriginalFileExtension;

        /// <summary>Indicates that <see cref="IsDeleted"/> <i>see remarks</i> has been changed.</summary>
        /// <remarks>Changing <see cref="IsDeleted"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_IsDeleted;
        private bool _isDeleted;
        #endregion

        /// <summary>Indicates whether a <see cref="StoredDocument"/> has been modified.</summary>
        /// <remarks><list>
        ///     <para>Setting to <see langword="false"/> resets any unsaved changes.</para>
        ///     <para>Defaults to <see langword="false"/>.</para>
        /// </list>
        /// </remarks>
        public bool StoredDocumentChanged {
            get { return _storedDocumentChanged; }
            set {
                // Only false resets; assigning true leaves the flags alone, which the property
                // setters rely on.
                if (value == false)
                {// Reset changes.
                    ChangeTo_TargetFilePath = false;
                    ChangeTo_ReportID = false;
                    ChangeTo_ReportCollectionID = false;
                    ChangeTo_ProjectID = false;
                    ChangeTo_OriginalDocument = false;
                    ChangeTo_ModifiedDocument = false;
                    ChangeTo_StoredDocumentType = false;
                    ChangeTo_StoredDocumentPrintType = false;
                    ChangeTo_StoredDocumentDescription = false;
                    ChangeTo_StoredDocumentFileSize = false;
                    ChangeTo_StoredDocumentOriginalPath = false;
                    ChangeTo_StoredDocumentOriginalFileName = false;
                    ChangeTo_StoredDocumentOriginalFileExtension = false;
                    ChangeTo_IsDeleted = false;
                    // Besides the flags, the reset drops both document byte arrays, so they read
                    // null afterwards. The other values, such as TargetFilePath or IsDeleted, are
                    // kept.
                    _originalDocument = null;
                    _modifiedDocument = null;
                }
                // Assigned after the reset so the summary and the flags agree when this returns.
                _storedDocumentChanged = value;
            }
        }

        /// <inheritdoc cref="StoredDocument.DocumentLevel"/>
        public StoredDocumentLevel DocumentLevel
        {
            get
            {
                // Precedence is Report, then ReportCollection, then Project, else Global. For
                // example, ReportID = 5 with ProjectID = 2 gives Report. Only HasValue is tested,
                // so an ID of 0 still counts.
                StoredDocumentLevel documentLevel = StoredDocumentLevel.Global;
                if (ReportID.HasValue)
                { documentLevel = StoredDocumentLevel.Report; }
                else if (ReportCollectionID.HasValue)
                { documentLevel = StoredDocumentLevel.ReportCollection; }
                else if (ProjectID.HasValue)
                { documentLevel = StoredDocumentLevel.Project; }
                return documentLevel;
            }
        }

        /// <summary>
        /// No flag is raised and StoredDocumentChanged is not touched, so storing a newly generated
        /// ID does not make the object dirty.
        /// </summary>
        public int StoredDocumentID {
            get { return _storedDocumentID; }
            set { _storedDocumentID = value; }
        }
        public string TargetFilePath {
            get { return _targetFilePath; }
            set
            {
                // Every assignment counts as a change, including null or an unchanged value.
                // StoredDocumentChanged must stay true here, because false would clear the flag
                // just raised.
                ChangeTo_TargetFilePath = true;
                _targetFilePath = value;
                StoredDocumentChanged = true;
            }
        }
        public int? ReportID {
            get { return _reportID; }
            set
            {
                ChangeTo_ReportID = true;
                _reportID = value;
                StoredDocumentChanged = true;
            }
        }
        public int? ReportCollectionID {
            get { return _reportCollectionID; }
            set
            {
                ChangeTo_ReportCollectionID = true;
                _reportCollectionID = value;
                StoredDocumentChanged = true;
            }
        }
        public int? ProjectID {
            get { return _projectID; }
            set
            {
                ChangeTo_ProjectID = true;
                _projectID = value;
                StoredDocumentChanged = true;
            }
        }
        public byte[] OriginalDocument {
            get { return _originalDocument; }
            set
            {
                // Assigning after a reset is the only way to get a non-null array back, since the
                // reset nulls it without raising the flag.
                ChangeTo_OriginalDocument = true;
                _originalDocument = value;
                StoredDocumentChanged = true;
            }
        }
        public byte[] ModifiedDocument {
            get { return _modifiedDocument; }
            set
            {
                ChangeTo_ModifiedDocument = true;
                _modifiedDocument = value;
                StoredDocumentChanged = true;
            }
        }
        public GartetixX.Data.StoredDocumentType StoredDocumentType {
            get { return _storedDocumentType; }
            set
            {
                ChangeTo_StoredDocumentType = true;
                _storedDocumentType = value;
                StoredDocumentChanged = true;
            }
        }
        public GartetixX.Data.PrintDocumentType StoredDocumentPrintType {
            get { return _storedDocumentPrintType; }
            set
            {
                ChangeTo_StoredDocumentPrintType = true;
                _storedDocumentPrintType = value;
                StoredDocumentChanged = true;
            }
        }
        public string StoredDocumentDescription {
            get { return _storedDocumentDescription; }
            set
            {
                ChangeTo_StoredDocumentDescription = true;
                _storedDocumentDescription = value;
                StoredDocumentChanged = true;
            }
        }
        public float StoredDocumentFileSize {
            get { return _storedDocumentFileSize; }
            set
            {
                ChangeTo_StoredDocumentFileSize = true;
                _storedDocumentFileSize = value;
                StoredDocumentChanged = true;
            }
        }
        public string StoredDocumentOriginalPath {
            get { return _storedDocumentOriginalPath; }
            set
            {
                ChangeTo_StoredDocumentOriginalPath = true;
                _storedDocumentOriginalPath = value;
                StoredDocumentChanged = true;
            }
        }
        public string StoredDocumentOriginalFileName {
            get { return _storedDocumentOriginalFileName; }
            set
            {
                ChangeTo_StoredDocumentOriginalFileName = true;
                _storedDocumentOriginalFileName = value;
                StoredDocumentChanged = true;
            }
        }
        public string StoredDocumentOriginalFileExtension {
            get { return _storedDocumentOriginalFileExtension; }
            set
            {
                ChangeTo_StoredDocumentOriginalFileExtension = true;
                _storedDocumentOriginalFileExtension = value;
                StoredDocumentChanged = true;
            }
        }
        public bool IsDeleted {
            get { return _isDeleted; }
            set
            {
                ChangeTo_IsDeleted = true;
                _isDeleted = value;
                StoredDocumentChanged = true;
            }
        }
    }
}
