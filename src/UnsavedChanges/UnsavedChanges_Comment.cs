using System;
using System.Collections.Generic;

namespace Gartetix.GartetixX.Data.UnsavedChanges {

	/// <summary>
	/// Class for tracking changes to a Comment entity while it is in memory.
	/// Since a Comment entity is not always completely read from the database, but some parts may only be known in memory
	/// while other parts are read from database (incomplete entity). This means that we must somehow compare in-memory data
	/// with the corresponding database data. This class assists in this and tracks what kind of modifications are
	/// done to the in-memory data of a Comment entity.
	/// </summary>
	public class UnsavedChanges_Comment {
		/// <summary>
		/// CommentChanged is the overall change flag. Each ChangeTo_ flag marks which group of
		/// values holds a change to apply.
		/// </summary>
		private bool commentChanged;
		private int reportId;
		private bool allPropertiesChanged;
		private int existingCommentIdChanged;
		private int attachedEntityId;
		private EntityModelType attachedEntityType;

		public bool ChangeTo_IsDeleted;
		private bool isDeleted;

		public bool ChangeTo_Comment;
		private string commentTextChanged;
		private string commentRtfChanged;

		private bool changeTo_CommentImages;
		private List<ImageBase> commentImagesAdded = new();
		private List<Tuple<int, byte[]?, byte[]?>> commentImagesModified = new();
		private List<ImageBase> commentImagesRemoved = new();

		private bool changeTo_CommentDocuments;
		private List<DocumentBase> commentDocumentsAdded = new();
		private List<DocumentBase> commentDocumentsRemoved = new();

		#region ResetAndRemoveNonChangedData

		public bool CommentChanged {
			get => commentChanged;

			// Setting false clears the change flags, the image and document add/remove lists,
			// reportId and existingCommentIdChanged. Setting true leaves everything as it is.
			set {
				if (!value) {
					reportId = 0;

					ChangeTo_IsDeleted = false;

					ChangeTo_Comment = false;

					ChangeTo_CommentDocuments = false;
					// Fresh lists are assigned instead of clearing the old ones, so a list
					// obtained earlier through a getter keeps its items.
					commentDocumentsAdded = new();
					commentDocumentsRemoved = new();

					ChangeTo_CommentImages = false;
					commentImagesAdded = new();
					commentImagesRemoved = new();

					existingCommentIdChanged = 0;
				}

				// Must stay last. ChangeTo_CommentDocuments and ChangeTo_CommentImages go through
				// setters that set CommentChanged to true, and this assignment overwrites that.
				commentChanged = value;
			}
		}
		#endregion ResetAndRemoveNonChangedData

		#region Manually configured properties

		// When values are set, the setter will also set 'ChangeTo_' and enable 'CommentChanged'

		public int ReportId {
			get => reportId;

			set {
				reportId = value;
				CommentChanged = true;
			}
		}

		public bool AllPropertiesChanged {
			get => allPropertiesChanged;

			set {
				allPropertiesChanged = value;
				CommentChanged = true;
			}
		}

		/// <summary>
		/// Assigning this, AttachedEntityId or AttachedEntityType does not set CommentChanged.
		/// </summary>
		public int ExistingCommentIdChanged {
			get => existingCommentIdChanged;
			set => existingCommentIdChanged = value;
		}

		public int AttachedEntityId {
			get => attachedEntityId;
			set => attachedEntityId = value;
		}

		public EntityModelType AttachedEntityType {
			get => attachedEntityType;
			set => attachedEntityType = value;
		}

		public bool IsDeleted {
			get => isDeleted;
			set {
				ChangeTo_IsDeleted = true;
				isDeleted = value;
				CommentChanged = true;
			}
		}

		public string CommentTextChanged {
			get => commentTextChanged;

			set {
				ChangeTo_Comment = true;
				commentTextChanged = value;
				CommentChanged = true;
			}
		}

		/// <summary>
		/// Text and Rtf share ChangeTo_Comment, so the flag does not tell which of the two was set.
		/// </summary>
		public string CommentRtfChanged {
			get => commentRtfChanged;

			set {
				ChangeTo_Comment = true;
				commentRtfChanged = value;
				CommentChanged = true;
			}
		}

		/// <summary>
		/// Even assigning false sets CommentChanged to true.
		/// </summary>
		public bool ChangeTo_CommentImages {
			get => changeTo_CommentImages;

			set {
				changeTo_CommentImages = value;
				CommentChanged = true;
			}
		}

		/// <summary>
		/// Only assigning a whole list raises the flags. Calling Add on the returned list leaves
		/// ChangeTo_CommentImages and CommentChanged as they were.
		/// </summary>
		public List<ImageBase> CommentImagesAdded {
			get => commentImagesAdded;

			set {
				ChangeTo_CommentImages = true;
				commentImagesAdded = value;
				CommentChanged = true;
			}
		}

		public List<Tuple<int, byte[]?, byte[]?>> CommentImagesModified {
			get => commentImagesModified;

			set {
				ChangeTo_CommentImages = true;
				commentImagesModified = value;
				CommentChanged = true;
			}
		}

		public List<ImageBase> CommentImagesRemoved {
			get => commentImagesRemoved;

			set {
				ChangeTo_CommentImages = true;
				commentImagesRemoved = value;
				CommentChanged = true;
			}
		}

		public bool ChangeTo_CommentDocuments {
			get => changeTo_CommentDocuments;

			set {
				changeTo_CommentDocuments = value;
				CommentChanged = true;
			}
		}

		public List<DocumentBase> CommentDocumentsAdded {
			get => commentDocumentsAdded;

			set {
				ChangeTo_CommentDocuments = true;
				commentDocumentsAdded = value;
				CommentChanged = true;
			}
		}

		public List<DocumentBase> CommentDocumentsRemoved {
			get => commentDocumentsRemoved;

			set {
				ChangeTo_CommentDocuments = true;
				commentDocumentsRemoved = value;
				CommentChanged = true;
			}
		}
		#endregion Manually configured properties

	}

}
