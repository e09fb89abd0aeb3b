/*
 * Holds the project, folder and collection ids that together mark the scope of a lock, as a
 * read-only set of nullable ints. Each constructor fills the set from entities and derives missing
 * parent ids from the child given: a collection supplies its folder id, and the project id through
 * its loaded Folder.
 */
using System.Data.Entity;
using System.ServiceModel;
using Gartetix.GartetixX.Constants;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data {
	public class LockSet {
		private int? _projectID;
		private int? _folderID;
		private int? _collectionID;

		public int? ProjectID {
			get {
				return this._projectID;
			}
		}
		public int? FolderID {
			get {
				return this._folderID;
			}
		}
		public int? CollectionID {
			get {
				return this._collectionID;
			}
		}

		/// <summary>
		/// Takes the ids as given, and checks no consistency between them.
		/// </summary>
		public LockSet(int? aProjectId, int? aFolderId = null, int? aCollectionId = null) {
			this._projectID = aProjectId;
			this._folderID = aFolderId;
			this._collectionID = aCollectionId;
		}

		/// <summary>
		/// Explicit arguments win over derived ones. For example, collection C (folder 5, whose
		/// project is 2) plus folder F (id 7, project 3) gives collection C, folder 7 and project
		/// 3, because the folder argument overrides both the folder id and the project taken from
		/// the collection.
		/// </summary>
		public LockSet(ReportCollection aCollection, Folder aFolder = null, Project aProject = null) {
			if(aCollection != null) {
				this._collectionID = aCollection.CollectionID;
			} else {
				this._collectionID = null;
			}
			if(aFolder != null) {
				this._folderID = aFolder.FolderID;
			} else {
				if(aCollection != null) {
					this._folderID = aCollection.FolderID;
				} else {
					this._folderID = null;
				}
			}
			if(aProject != null) {
				this._projectID = aProject.ProjectID;
			} else {
				if(aFolder != null) {
					this._projectID = aFolder.ProjectID;
				} else {
					// The project comes from the collection only when its Folder navigation is
					// loaded; otherwise the project id stays null even though the folder id is
					// set.
					if(aCollection != null && aCollection.Folder != null) {
						this._projectID = aCollection.Folder.ProjectID;
					} else {
						this._projectID = null;
					}
				}
			}
		}

		/// <summary>
		/// Folder scope: the collection id is always null.
		/// </summary>
		public LockSet(Folder aFolder) {
			if(aFolder != null) {
				this._folderID = aFolder.FolderID;
			} else {
				this._folderID = null;
			}
			if(aFolder != null) {
				this._projectID = aFolder.ProjectID;
			} else {
				this._projectID = null;
			}
			this._collectionID = null;
		}

		public LockSet(ReportCollection aCollection) {
			if(aCollection != null) {
				this._collectionID = aCollection.CollectionID;
			} else {
				this._collectionID = null;
			}
			if(aCollection != null) {
				this._folderID = aCollection.FolderID;
			} else {
				this._folderID = null;
			}
			if(aCollection != null && aCollection.Folder != null) {
				this._projectID = aCollection.Folder.ProjectID;
			} else {
				this._projectID = null;
			}
		}

		/// <summary>
		/// Project scope: the folder and collection ids are always null.
		/// </summary>
		public LockSet(Project aProject) {
			if(aProject != null) {
				this._projectID = aProject.ProjectID;
			} else {
				this._projectID = null;
			}
			this._folderID = null;
			this._collectionID = null;
		}
	}
}
