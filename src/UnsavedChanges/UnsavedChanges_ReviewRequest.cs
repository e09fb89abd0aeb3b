using System;

namespace Gartetix.GartetixX.Data.UnsavedChanges {

	/// <summary>
	/// Class for tracking changes to a ReviewRequest entity while it is in memory.
	/// Since a ReviewRequest entity is not always completely read from the database, but some parts may only be known in memory
	/// while other parts are read from database (incomplete entity). This means that we must somehow compare in-memory data
	/// with the corresponding database data. This class assists in this and tracks what kind of modifications are
	/// done to the in-memory data of a ReviewRequest entity.
	/// </summary>
	public class UnsavedChanges_ReviewRequest {
		private bool requestChanged;

		/// <summary>
		/// If true it means that the item data represented here is new, and should be inserted into database.
		/// </summary>
		public bool RequestIsNew;

		public bool ChangeTo_AttachedEntity;
		private EntityModelType attachedEntityType;
		private int attachedEntityId;

		public bool ChangeTo_IsDeleted;
		private bool isDeleted;

		public bool ChangeTo_InfoText;
		private string infoTextChanged;

		public bool ChangeTo_Requester;
		private Company requesterCompanyChanged;
		private Employee requesterEmployeeChanged;

		public bool ChangeTo_Reviewer;
		private CompanyProjectData reviewerCompanyChanged;
		private EmployeeProjectData reviewerEmployeeChanged;

		public bool ChangeTo_IsConfirmed;
		private bool isConfirmedChanged;

		public bool ChangeTo_IsCompleted;
		private bool isCompletedChanged;

		public bool ChangeTo_ConfirmationDate;
		private DateTime confirmationDateChanged;

		#region ConstructorDestructor

		public UnsavedChanges_ReviewRequest() { }

		/// <summary>
		/// Without aNewItem, only the entity type and id are stored and no change flag is raised.
		/// </summary>
		public UnsavedChanges_ReviewRequest(EntityModelType aEntityType, int aEntityID, bool aNewItem = false) => SetNewEntityIdAndType(aEntityType, aEntityID, aNewItem);

		#endregion ConstructorDestructor

		#region ResetAndRemoveNonChangedData

		public bool RequestChanged {
			get => requestChanged;

			// Setting false also drops the attached entity (id 0, NoneDefined) and RequestIsNew,
			// so values given to the constructor do not survive a reset.
			set {
				if (!value) {
					RequestIsNew = false;

					attachedEntityId = 0;
					attachedEntityType = EntityModelType.NoneDefined;
					ChangeTo_AttachedEntity = false;

					ChangeTo_InfoText = false;

					ChangeTo_Requester = false;
					ChangeTo_Reviewer = false;

					ChangeTo_IsConfirmed = false;
					ChangeTo_IsCompleted = false;

					ChangeTo_ConfirmationDate = false;

					infoTextChanged = "";

					requesterEmployeeChanged = null;
					requesterCompanyChanged = null;
					reviewerCompanyChanged = null;
					reviewerEmployeeChanged = null;
				}

				requestChanged = value;
			}
		}

		public EntityModelType AttachedEntityType => attachedEntityType;

		public int AttachedEntityId => attachedEntityId;
		/// <summary>
		/// With aSetChangeAndNew true, the item is marked new and changed, so it is meant for
		/// insertion. With false, only the id and type are replaced.
		/// </summary>
		public void SetNewEntityIdAndType(EntityModelType aAttachedEntityType, int aAttachedEntityID, bool aSetChangeAndNew) {
			attachedEntityType = aAttachedEntityType;
			attachedEntityId = aAttachedEntityID;

			if (aSetChangeAndNew) {
				RequestIsNew = true;
				ChangeTo_AttachedEntity = true;
				RequestChanged = true;
			}
		}

		public bool IsDeleted {
			get => isDeleted;
			set {
				ChangeTo_IsDeleted = true;
				isDeleted = value;
				RequestChanged = true;
			}
		}

		public string InfoTextChanged {
			get => infoTextChanged;

			set {
				ChangeTo_InfoText = true;
				infoTextChanged = value;
				RequestChanged = true;
			}
		}

		/// <summary>
		/// A company requester and an employee requester exclude each other. Setting one nulls the
		/// other, so at most one is non-null.
		/// </summary>
		public Company RequesterCompanyChanged {
			get => requesterCompanyChanged;

			set {
				ChangeTo_Requester = true;
				requesterCompanyChanged = value;
				requesterEmployeeChanged = null;

				RequestChanged = true;
			}
		}

		public Employee RequesterEmployeeChanged {
			get => requesterEmployeeChanged;

			set {
				ChangeTo_Requester = true;
				requesterCompanyChanged = null;
				requesterEmployeeChanged = value;

				RequestChanged = true;
			}
		}

		/// <summary>
		/// Both references being null while ChangeTo_Requester is true records a removed requester.
		/// A false flag instead means no change.
		/// </summary>
		public void RemoveRequester() {
			ChangeTo_Requester = true;
			requesterCompanyChanged = null;
			requesterEmployeeChanged = null;

			RequestChanged = true;
		}

		/// <summary>
		/// Same exclusion as for the requester: setting a reviewer company nulls the reviewer
		/// employee.
		/// </summary>
		public CompanyProjectData ReviewerCompanyChanged {
			get => reviewerCompanyChanged;

			set {
				ChangeTo_Reviewer = true;
				reviewerCompanyChanged = value;
				reviewerEmployeeChanged = null;

				RequestChanged = true;
			}
		}

		public EmployeeProjectData ReviewerEmployeeChanged {
			get => reviewerEmployeeChanged;

			set {
				ChangeTo_Reviewer = true;
				reviewerCompanyChanged = null;
				reviewerEmployeeChanged = value;

				RequestChanged = true;
			}
		}

		/// <summary>
		/// Records a removed reviewer the same way RemoveRequester records a removed requester.
		/// </summary>
		public void RemoveReviewer() {
			ChangeTo_Reviewer = true;
			reviewerCompanyChanged = null;
			reviewerEmployeeChanged = null;

			RequestChanged = true;
		}

		public bool IsConfirmedChanged {
			get => isConfirmedChanged;

			set {
				ChangeTo_IsConfirmed = true;
				isConfirmedChanged = value;
				RequestChanged = true;
			}
		}

		public bool IsCompletedChanged {
			get => isCompletedChanged;

			set {
				ChangeTo_IsCompleted = true;
				isCompletedChanged = value;
				RequestChanged = true;
			}
		}

		/// <summary>
		/// The date only counts while ChangeTo_ConfirmationDate is true. The reset clears the flag
		/// but not the stored date.
		/// </summary>
		public DateTime ConfirmationDateChanged {
			get => confirmationDateChanged;

			set {
				ChangeTo_ConfirmationDate = true;
				confirmationDateChanged = value;
				RequestChanged = true;
			}
		}
		#endregion ResetAndRemoveNonChangedData

	}

}
