/*
 * Records pending edits to a task item so they can later be applied to its database row. Each edit
 * is a pair: a public ChangeTo_ flag and a private value. Each value setter raises its flag, then
 * sets TaskItemChanged, or TaskItemCommentChanged for the comment fields. Clearing TaskItemChanged
 * lowers every flag and swaps each collection for a new empty list, and it also clears the comment
 * group. Scalar values such as the subject or dates keep their last content after a clear, so only
 * the flags say which values are current. The two getters TaskItemChangedForRefresh and
 * ChangesApartFromUserRead summarise subsets of the flags.
 */
using System;
using System.Collections.Generic;

namespace Gartetix.GartetixX.Data.UnsavedChanges {

	/// <summary>
	/// Class for tracking changes to a TaskItem entity while it is in memory.
	/// Since a TaskItem entity is not always completely read from the database, but some parts may only be known in memory
	/// while other parts are read from database (incomplete entity). This means that we must somehow compare in-memory data
	/// with the corresponding database data. This class assists in this and tracks what kind of modifications are
	/// done to the in-memory data of a TaskItem entity.
	/// </summary>
	public class UnsavedChanges_TaskItem {
		/// <summary>
		/// Master flag for the whole item. Always change it through TaskItemChanged so that a false
		/// value runs the reset.
		/// </summary>
		private bool _taskItemChanged;

		/// <summary>
		/// Separate flag for the comment group. The comment setters raise only this flag and never
		/// TaskItemChanged, so a comment edit alone leaves TaskItemChanged false.
		/// </summary>
		private bool taskItemCommentChanged;

		private bool _allPropertiesChanged;

		/// <summary>
		/// No value is kept for this flag. Public ChangeTo_ fields can be written directly, and
		/// doing so does not raise TaskItemChanged.
		/// </summary>
		public bool ChangeTo_TaskItemCode;

		/// <summary>
		/// This flag is raised by the ReadByInvolvedChanged setter, although its name does not
		/// match that value's name.
		/// </summary>
		public bool ChangeTo_ReadByResponsible;
		private bool readByInvolvedChanged;
		/// <summary>
		/// Neither TaskItemChangedForRefresh nor ChangesApartFromUserRead includes this flag.
		/// </summary>
		public bool ChangeTo_ReadByUser;
		private bool readByUserChanged;

		public bool ChangeTo_Involved;
		private TaskItemInvolved involvedChanged;

		public bool ChangeTo_Subject;
		private string subjectChanged;

		public bool ChangeTo_TaskType;
		private int taskTypeIdChanged;

		public bool ChangeTo_TaskPriority;
		private int taskPriorityIdChanged;

		public bool ChangeTo_TaskStatus;
		private int taskStatusIdChanged;

		public bool ChangeTo_Phone;
		private string phoneChanged;

		public bool ChangeTo_Mail;
		private string mailChanged;

		public bool ChangeTo_Location;
		private string locationChanged;

		public bool ChangeTo_StartDateTime;
		private DateTime startDateTimeChanged;

		public bool ChangeTo_EndDateTime;
		private DateTime endDateTimeChanged;

		public bool ChangeTo_IsAllDay;
		private bool isAllDayChanged;

		public bool ChangeTo_ReminderInfo;
		/// <summary>
		/// Nullable, so null can be recorded as a real change: the setter raises
		/// ChangeTo_ReminderInfo whatever the value.
		/// </summary>
		private TimeSpan? reminderInfoTimeSpanForChange;

		public bool ChangeTo_Locked;
		private bool lockedChanged;

		public bool ChangeTo_Description;
		private string descriptionTextChanged;
		private string descriptionRtfChanged;

		public bool ChangeTo_InternalNote;
		private string internalNoteTextChanged;
		private string internalNoteRtfChanged;

		/// <summary>
		/// The flag field is private because its property setter also raises TaskItemChanged. The
		/// modified list holds tuples of an int and two nullable byte arrays.
		/// </summary>
		private bool changeTo_Images;
		private List<TaskItemImage> _imagesAdded = new();
		private List<Tuple<int, byte[]?, byte[]?>> _imagesModified = new();
		private List<TaskItemImage> _imagesRemoved = new();

		private bool changeTo_Documents;
		private List<TaskItemDocument> _documentsAdded = new();
		private List<TaskItemDocument> _documentsRemoved = new();

		private bool changeTo_ReportItems;
		private List<ReportItem> _reportItemsAdded = new();
		private List<ReportItem> _reportItemsRemoved = new();

		/// <summary>
		/// No setter raises a flag for this id. Only TaskItemCommentChanged = false resets it, to
		/// 0.
		/// </summary>
		private int existingCommentIdChanged;

		public bool ChangeTo_Comment;
		private string commentTextChanged;
		private string commentRtfChanged;

		/// <summary>
		/// Unlike the task's own images, the comment images have no modified list, only added and
		/// removed.
		/// </summary>
		private bool changeTo_CommentImages;
		private List<TaskItemImage> commentImagesAdded = new();
		private List<TaskItemImage> commentImagesRemoved = new();

		private bool changeTo_CommentDocuments;
		private List<TaskItemDocument> commentDocumentsAdded = new();
		private List<TaskItemDocument> commentDocumentsRemoved = new();

		private bool changeTo_AttributeValues;
		private List<TaskItemAttributeValue> _attributeValuesAdded = new();
		private List<Tuple<int, int?>> _attributeValuesModified = new();
		private List<TaskItemAttributeValue> _attributeValuesRemoved = new();
		#region methods

		#region ResetAndRemoveNonChangedData

		public bool TaskItemChanged {
			get => _taskItemChanged;
			set {
				// Reset branch. It lowers flags and renews lists but leaves recorded scalar values
				// as they are.
				if (!value) {
					_allPropertiesChanged = false;

					ChangeTo_TaskItemCode = false;
					ChangeTo_ReadByResponsible = false;
					ChangeTo_ReadByUser = false;
					ChangeTo_Subject = false;
					ChangeTo_Involved = false;
					ChangeTo_TaskType = false;
					ChangeTo_TaskPriority = false;
					ChangeTo_TaskStatus = false;
					ChangeTo_Phone = false;
					ChangeTo_Mail = false;
					ChangeTo_Location = false;
					ChangeTo_StartDateTime = false;
					ChangeTo_EndDateTime = false;
					ChangeTo_IsAllDay = false;
					ChangeTo_ReminderInfo = false;
					ChangeTo_Locked = false;
					ChangeTo_Description = false;
					ChangeTo_InternalNote = false;

					ChangeTo_Images = false;
					_imagesAdded = new();
					_imagesModified = new();
					_imagesRemoved = new();

					ChangeTo_Documents = false;
					_documentsAdded = new();
					_documentsRemoved = new();

					ChangeTo_ReportItems = false;
					_reportItemsAdded = new();
					_reportItemsRemoved = new();

					ChangeTo_AttributeValues = false;
					_attributeValuesAdded = new();
					_attributeValuesModified = new();
					_attributeValuesRemoved = new();

					// Clearing the item also clears the comment group. The reverse does not
					// happen: clearing comments leaves the item flags alone.
					TaskItemCommentChanged = false;
				}

				// Must stay after the reset block. Otherwise the nested true writes from the
				// collection-flag setters would be the final value.
				_taskItemChanged = value;
			}
		}

		/// <summary>
		/// This getter returns true if any changes to TaskItem must trigger a refresh of grid items.
		/// Properties like ChangeTo_Description does not trigger a refresh of grid items.
		/// </summary>
		public bool TaskItemChangedForRefresh { get => ChangeTo_TaskItemCode || ChangeTo_Subject || ChangeTo_Involved || ChangeTo_TaskType || ChangeTo_TaskPriority || ChangeTo_TaskStatus || ChangeTo_StartDateTime || ChangeTo_EndDateTime || ChangeTo_IsAllDay || ChangeTo_ReminderInfo; }

		/// <summary>
		/// True when any of 16 scalar flags is set. The read flags, the collection flags and the
		/// comment group are excluded. For example, with only ChangeTo_ReadByUser and
		/// ChangeTo_Images set, the result is false.
		/// </summary>
		public bool ChangesApartFromUserRead {
			get {
				if (!ChangeTo_TaskItemCode && !ChangeTo_Subject && !ChangeTo_Involved && !ChangeTo_TaskType && !ChangeTo_TaskPriority && !ChangeTo_TaskStatus && !ChangeTo_Phone && !ChangeTo_Mail && !ChangeTo_Location && !ChangeTo_StartDateTime && !ChangeTo_EndDateTime && !ChangeTo_IsAllDay && !ChangeTo_ReminderInfo && !ChangeTo_Locked && !ChangeTo_Description && !ChangeTo_InternalNote)
					return false;
				return true;
			}
		}

		public bool TaskItemCommentChanged {
			get => taskItemCommentChanged;
			set {
				if (!value) {
					ChangeTo_Comment = false;

					ChangeTo_CommentDocuments = false;
					commentDocumentsAdded = new();
					commentDocumentsRemoved = new();

					ChangeTo_CommentImages = false;
					commentImagesAdded = new();
					commentImagesRemoved = new();

					existingCommentIdChanged = 0;
				}

				taskItemCommentChanged = value;
			}
		}

		/// <summary>
		/// Writes the fields directly, so TaskItemChanged is not raised here. ReportItemsRemoved is
		/// kept, and the flag is lowered even when that list still has entries.
		/// </summary>
		public void RemoveReportItems() {
			_reportItemsAdded = new();
			changeTo_ReportItems = false;
		}

		#endregion ResetAndRemoveNonChangedData

		#region Manually configured properties

		// When values are set, the setter will also set 'ChangeTo_' and enable 'TaskItemChanged'

		public bool AllPropertiesChanged {
			get => _allPropertiesChanged;

			set {
				// Assigning false still marks the item as changed.
				_allPropertiesChanged = value;
				TaskItemChanged = true;
			}
		}

		public bool ReadByInvolvedChanged {
			get => readByInvolvedChanged;

			set {
				// Raises the ReadByResponsible flag for the involved read state.
				ChangeTo_ReadByResponsible = true;
				readByInvolvedChanged = value;
				TaskItemChanged = true;
			}
		}

		public bool ReadByUserChanged {
			get => readByUserChanged;

			set {
				ChangeTo_ReadByUser = true;
				readByUserChanged = value;
				TaskItemChanged = true;
			}
		}

		public TaskItemInvolved InvolvedChanged {
			get => involvedChanged;

			set {
				ChangeTo_Involved = true;
				involvedChanged = value;
				TaskItemChanged = true;
			}
		}

		public string SubjectChanged {
			get => subjectChanged;

			set {
				ChangeTo_Subject = true;
				subjectChanged = value;
				TaskItemChanged = true;
			}
		}

		public int TaskTypeIdChanged {
			get => taskTypeIdChanged;

			set {
				ChangeTo_TaskType = true;
				taskTypeIdChanged = value;
				TaskItemChanged = true;
			}
		}

		public int TaskPriorityIdChanged {
			get => taskPriorityIdChanged;

			set {
				ChangeTo_TaskPriority = true;
				taskPriorityIdChanged = value;
				TaskItemChanged = true;
			}
		}

		public int TaskStatusIdChanged {
			get => taskStatusIdChanged;

			set {
				ChangeTo_TaskStatus = true;
				taskStatusIdChanged = value;
				TaskItemChanged = true;
			}
		}

		public string PhoneChanged {
			get => phoneChanged;

			set {
				ChangeTo_Phone = true;
				phoneChanged = value;
				TaskItemChanged = true;
			}
		}

		public string MailChanged {
			get => mailChanged;

			set {
				ChangeTo_Mail = true;
				mailChanged = value;
				TaskItemChanged = true;
			}
		}

		public string LocationChanged {
			get => locationChanged;

			set {
				ChangeTo_Location = true;
				locationChanged = value;
				TaskItemChanged = true;
			}
		}

		/// <summary>
		/// DateTime values are stored as given. A default DateTime still counts as a change once
		/// the flag is up.
		/// </summary>
		public DateTime StartDateTimeChanged {
			get => startDateTimeChanged;

			set {
				ChangeTo_StartDateTime = true;
				startDateTimeChanged = value;
				TaskItemChanged = true;
			}
		}

		public DateTime EndDateTimeChanged {
			get => endDateTimeChanged;

			set {
				ChangeTo_EndDateTime = true;
				endDateTimeChanged = value;
				TaskItemChanged = true;
			}
		}

		public bool IsAllDayChanged {
			get => isAllDayChanged;

			set {
				ChangeTo_IsAllDay = true;
				isAllDayChanged = value;
				TaskItemChanged = true;
			}
		}

		public TimeSpan? ReminderInfoTimeSpanForChange {
			get => reminderInfoTimeSpanForChange;

			set {
				ChangeTo_ReminderInfo = true;
				reminderInfoTimeSpanForChange = value;
				TaskItemChanged = true;
			}
		}

		public bool LockedChanged {
			get => lockedChanged;

			set {
				ChangeTo_Locked = true;
				lockedChanged = value;
				TaskItemChanged = true;
			}
		}

		public string DescriptionTextChanged {
			get => descriptionTextChanged;

			set {
				ChangeTo_Description = true;
				descriptionTextChanged = value;
				TaskItemChanged = true;
			}
		}

		public string DescriptionRtfChanged {
			get => descriptionRtfChanged;

			set {
				ChangeTo_Description = true;
				descriptionRtfChanged = value;
				TaskItemChanged = true;
			}
		}

		public string InternalNoteTextChanged {
			get => internalNoteTextChanged;

			set {
				ChangeTo_InternalNote = true;
				internalNoteTextChanged = value;
				TaskItemChanged = true;
			}
		}

		public string InternalNoteRtfChanged {
			get => internalNoteRtfChanged;

			set {
				ChangeTo_InternalNote = true;
				internalNoteRtfChanged = value;
				TaskItemChanged = true;
			}
		}

		/// <summary>
		/// Assigning false still raises TaskItemChanged. Only TaskItemChanged = false clears all
		/// the image state together.
		/// </summary>
		public bool ChangeTo_Images {
			get => changeTo_Images;

			set {
				changeTo_Images = value;
				TaskItemChanged = true;
			}
		}

		/// <summary>
		/// The getter returns the stored list itself. Adding to it through the getter raises no
		/// flag, so callers that mutate in place must set ChangeTo_Images themselves.
		/// </summary>
		public List<TaskItemImage> ImagesAdded {
			get => _imagesAdded;

			set {
				ChangeTo_Images = true;
				_imagesAdded = value;
				TaskItemChanged = true;
			}
		}

		public List<Tuple<int, byte[]?, byte[]?>> ImagesModified {
			get => _imagesModified;

			set {
				ChangeTo_Images = true;
				_imagesModified = value;
				TaskItemChanged = true;
			}
		}

		public List<TaskItemImage> ImagesRemoved {
			get => _imagesRemoved;

			set {
				ChangeTo_Images = true;
				_imagesRemoved = value;
				TaskItemChanged = true;
			}
		}

		public bool ChangeTo_Documents {
			get => changeTo_Documents;

			set {
				changeTo_Documents = value;
				TaskItemChanged = true;
			}
		}

		public List<TaskItemDocument> DocumentsAdded {
			get => _documentsAdded;

			set {
				ChangeTo_Documents = true;
				_documentsAdded = value;
				TaskItemChanged = true;
			}
		}

		public List<TaskItemDocument> DocumentsRemoved {
			get => _documentsRemoved;

			set {
				ChangeTo_Documents = true;
				_documentsRemoved = value;
				TaskItemChanged = true;
			}
		}

		public bool ChangeTo_ReportItems {
			get => changeTo_ReportItems;

			set {
				changeTo_ReportItems = value;
				TaskItemChanged = true;
			}
		}

		public List<ReportItem> ReportItemsAdded {
			get => _reportItemsAdded;

			set {
				ChangeTo_ReportItems = true;
				_reportItemsAdded = value;
				TaskItemChanged = true;
			}
		}

		public List<ReportItem> ReportItemsRemoved {
			get => _reportItemsRemoved;

			set {
				ChangeTo_ReportItems = true;
				_reportItemsRemoved = value;
				TaskItemChanged = true;
			}
		}

		/// <summary>
		/// Plain storage with no flag. A value set here survives until TaskItemCommentChanged is
		/// cleared.
		/// </summary>
		public int ExistingCommentIdChanged {
			get => existingCommentIdChanged;
			set => existingCommentIdChanged = value;
		}

		/// <summary>
		/// Marks only the comment group, not TaskItemChanged, so callers that check only
		/// TaskItemChanged will miss this edit.
		/// </summary>
		public string CommentTextChanged {
			get => commentTextChanged;

			set {
				ChangeTo_Comment = true;
				commentTextChanged = value;
				TaskItemCommentChanged = true;
			}
		}

		public string CommentRtfChanged {
			get => commentRtfChanged;

			set {
				ChangeTo_Comment = true;
				commentRtfChanged = value;
				TaskItemCommentChanged = true;
			}
		}

		/// <summary>
		/// Like ChangeTo_Images, but it raises TaskItemCommentChanged, so it is cleared by either
		/// reset.
		/// </summary>
		public bool ChangeTo_CommentImages {
			get => changeTo_CommentImages;

			set {
				changeTo_CommentImages = value;
				TaskItemCommentChanged = true;
			}
		}

		public List<TaskItemImage> CommentImagesAdded {
			get => commentImagesAdded;

			set {
				ChangeTo_CommentImages = true;
				commentImagesAdded = value;
				TaskItemCommentChanged = true;
			}
		}

		public List<TaskItemImage> CommentImagesRemoved {
			get => commentImagesRemoved;

			set {
				ChangeTo_CommentImages = true;
				commentImagesRemoved = value;
				TaskItemCommentChanged = true;
			}
		}

		public bool ChangeTo_CommentDocuments {
			get => changeTo_CommentDocuments;

			set {
				changeTo_CommentDocuments = value;
				TaskItemCommentChanged = true;
			}
		}

		/// <summary>
		/// Adding to the returned list in place does not raise ChangeTo_CommentDocuments.
		/// </summary>
		public List<TaskItemDocument> CommentDocumentsAdded {
			get => commentDocumentsAdded;

			set {
				ChangeTo_CommentDocuments = true;
				commentDocumentsAdded = value;
				TaskItemCommentChanged = true;
			}
		}

		public List<TaskItemDocument> CommentDocumentsRemoved {
			get => commentDocumentsRemoved;

			set {
				ChangeTo_CommentDocuments = true;
				commentDocumentsRemoved = value;
				TaskItemCommentChanged = true;
			}
		}

		/// <summary>
		/// Attribute-value edits belong to the item rather than the comment, so this raises
		/// TaskItemChanged.
		/// </summary>
		public bool ChangeTo_AttributeValues {
			get => changeTo_AttributeValues;

			set {
				changeTo_AttributeValues = value;
				TaskItemChanged = true;
			}
		}

		public List<TaskItemAttributeValue> AttributeValuesAdded {
			get => _attributeValuesAdded;
			set {
				ChangeTo_AttributeValues = true;
				_attributeValuesAdded = value;

				TaskItemChanged = true;
			}
		}

		/// <summary>
		/// Each tuple pairs an int with a nullable int. Entries added to the list in place raise no
		/// flag.
		/// </summary>
		public List<Tuple<int, int?>> AttributeValuesModified {
			get => _attributeValuesModified;
			set {
				ChangeTo_AttributeValues = true;
				_attributeValuesModified = value;

				TaskItemChanged = true;
			}
		}

		public List<TaskItemAttributeValue> AttributeValuesRemoved {
			get => _attributeValuesRemoved;
			set {
				ChangeTo_AttributeValues = true;
				_attributeValuesRemoved = value;

				TaskItemChanged = true;
			}
		}
		#endregion Manually configured properties

		#endregion methods
	}

}
