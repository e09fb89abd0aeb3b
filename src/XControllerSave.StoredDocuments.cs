/*
 * Saves pending edits to stored documents through Entity Framework. SaveStoredDocuments is the
 * entry point. It first soft-deletes, in one batch, the entries marked as deleted. It then walks
 * the remaining changed entries one by one: when a target path is set it reads that file from disk
 * first, and otherwise it saves the flagged field changes directly. Each save opens its own
 * transaction on the shared context, writes a work-log entry after the data is saved, and then
 * commits, so a later failure does not undo entries already committed.
 * RefreshReportCollectionFromContext separately reloads one report collection and its setting from
 * the database, reusing an instance the context already tracks.
 */
namespace Gartetix.GartetixX.Data
{
    using Gartetix.GartetixX.Data.UnsavedChanges;
    using Gartetix.GartetixX.Log;
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Data.Entity;
    using System.Linq;
    public static partial class XControllerSave
    {
        /// <summary>
        /// Returns true only if the delete batch and every item save succeed. Item saves keep
        /// running after a failure, but only the first failing result and its status are kept. For
        /// example, if item A fails and item B succeeds, Result turns false at A, and B's true
        /// result and status are ignored. With nothing to delete and no changed items, it returns
        /// true with status NoErrors.
        /// </summary>
        public static bool SaveStoredDocuments(CurrentUserEnvironment aEnvironment, List<UnsavedChanges_StoredDocument> aUnsavedChangeList, Entities aContext, out Status_ReportSaving aStatus)
        {
            aStatus = Status_ReportSaving.NoErrors;
            bool Result = true;
            // Only entries that both carry a deletion change and are now deleted join the batch.
            // Their ids are gathered first so that one query and one transaction handle all of
            // them.
            if (aUnsavedChangeList.Any(s => s.ChangeTo_IsDeleted && s.IsDeleted))
            {
                List<int> DeletedStoredDocumentIds = aUnsavedChangeList.Where(s => s.ChangeTo_IsDeleted && s.IsDeleted).Select(s => s.StoredDocumentID).ToList();
                Result = SaveStoredDocumentIsDeleted(aEnvironment, DeletedStoredDocumentIds, aContext, out aStatus);
            }
            // Entries carrying any deletion change are left out here. An entry with
            // ChangeTo_IsDeleted set but IsDeleted false is therefore neither deleted above nor
            // saved in this loop. Entries without StoredDocumentChanged are skipped entirely.
            foreach (UnsavedChanges_StoredDocument UnsavedChanges in aUnsavedChangeList.Where(s => s.StoredDocumentChanged && !s.ChangeTo_IsDeleted))
            {
                bool ItemResult;
                Status_ReportSaving ItemStatus;
                if (UnsavedChanges.ChangeTo_TargetFilePath)
                {
                    ItemResult = StoreFileToStoredDocument(aEnvironment, UnsavedChanges, aContext, out ItemStatus);
                }
                else
                {
                    ItemResult = SaveStoredDocumentUnsavedChanges(aEnvironment, UnsavedChanges, aContext, out ItemStatus);
                }
                // Once Result is false, later item outcomes no longer overwrite Result or aStatus.
                // The caller therefore sees the status of the first failure, including a failure
                // of the delete batch.
                if (Result)
                {
                    Result = ItemResult;
                    aStatus = ItemStatus;
                }
            }
            return Result;
        }
        /// <summary>
        /// Loads the file at TargetFilePath into the change object, then saves it like any other
        /// edit. If the file does not exist, nothing is saved: the method returns false, aStatus
        /// stays NoErrors, and nothing is logged. Exceptions from reading the file or from the save
        /// are logged and yield false.
        /// </summary>
        private static bool StoreFileToStoredDocument(CurrentUserEnvironment aEnvironment, UnsavedChanges_StoredDocument aUnsavedChanges, Entities aContext, out Status_ReportSaving aStatus)
        {
            aStatus = Status_ReportSaving.NoErrors;
            bool Result = false;
            // Declared outside the try so the finally block can release whatever was opened before
            // an exception.
            System.IO.FileStream TheFileStream = null;
            System.IO.BinaryReader TheReader = null;
            try
            {
                if (System.IO.File.Exists(aUnsavedChanges.TargetFilePath))
                {
                    System.IO.FileInfo TheFileInfo = new System.IO.FileInfo(aUnsavedChanges.TargetFilePath);
                    byte[] DocumentBytes = null;
                    TheFileStream = new System.IO.FileStream(aUnsavedChanges.TargetFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    TheReader = new System.IO.BinaryReader(TheFileStream);
                    // The whole file is read in one call, sized from FileInfo.Length, so the array
                    // holds the complete content.
                    DocumentBytes = TheReader.ReadBytes((int)TheFileInfo.Length);
                    // These values reach the database only where the matching ChangeTo_ flags are
                    // set, because SaveStoredDocumentUnsavedChanges copies each field only under
                    // its flag, and this method sets no flag itself. For a file at
                    // C:\Docs\plan.pdf, Extension is ".pdf" with the dot, Name is "plan.pdf" and
                    // DirectoryName is "C:\Docs".
                    aUnsavedChanges.OriginalDocument = DocumentBytes;
                    aUnsavedChanges.StoredDocumentFileSize = TheFileInfo.Length;
                    aUnsavedChanges.StoredDocumentOriginalFileExtension = TheFileInfo.Extension;
                    aUnsavedChanges.StoredDocumentOriginalFileName = TheFileInfo.Name;
                    aUnsavedChanges.StoredDocumentOriginalPath = TheFileInfo.DirectoryName;
                    Result = SaveStoredDocumentUnsavedChanges(aEnvironment, aUnsavedChanges, aContext, out aStatus);
                }
            }
            catch (Exception ex)
            {
                aEnvironment.Log(ErrorLogLevel.Critical, "XControllerSave.StoreFileToStoredDocument()", "Error while storing File.", ex);
                Result = false;
            }
            finally
            {
                // The stream and the reader are both released whether the read succeeded or threw.
                if (TheFileStream != null)
                {
                    TheFileStream.Close();
                    TheFileStream.Dispose();
                }
                if (TheReader != null)
                {
                    TheReader.Close();
                    TheReader.Dispose();
                }
            }
            return Result;
        }
        /// <summary>
        /// Applies one change object to a StoredDocument row inside its own transaction, in four
        /// stages: prepare tracked entities, save, write a work-log entry, commit. Errors while
        /// preparing or saving roll back and return false, each with its own status. A work-log
        /// failure is logged and sets Error_SavingWorkLog_ToPhenix but does not stop the commit. A
        /// commit failure rolls back and returns false.
        /// </summary>
        private static bool SaveStoredDocumentUnsavedChanges(CurrentUserEnvironment aEnvironment, UnsavedChanges_StoredDocument aUnsavedChanges, Entities aContext, out Status_ReportSaving aStatus)
        {
            aStatus = Status_ReportSaving.NoErrors;
            using (System.Data.Entity.DbContextTransaction Transaction = aContext.Database.BeginTransaction())
            {
                StoredDocument StoredDocument = null;
                BinaryDocument BinaryDocument = null;
                try
                {
                    // A positive StoredDocumentID means an existing row. Its binary is included so
                    // the check below can tell whether one already exists. Zero or a negative id
                    // creates a new row stamped with the creation date and the creating user.
                    if (aUnsavedChanges.StoredDocumentID > 0)
                    {
                        StoredDocument = aContext.StoredDocuments.Include(s => s.StoredDocumentBinary).FirstOrDefault(s => s.StoredDocumentID == aUnsavedChanges.StoredDocumentID);
                        aContext.Entry(StoredDocument).State = System.Data.Entity.EntityState.Modified;
                    }
                    else
                    {
                        StoredDocument = new StoredDocument();
                        StoredDocument.CreationDate = System.DateTime.Now;
                        StoredDocument.CreatedByID = aEnvironment.CurrentUserId;
                        StoredDocument.CreatedBy = aContext.Users.FirstOrDefault(s => s.UserID == aEnvironment.CurrentUserId);
                        aContext.StoredDocuments.Add(StoredDocument);
                        aContext.Entry(StoredDocument).State = System.Data.Entity.EntityState.Added;
                    }
                    // A new BinaryDocument is attached only when document bytes change and the row
                    // has none yet. An existing binary is marked Modified whether or not its bytes
                    // change. Because a binary exists whenever a byte flag is set, the byte
                    // assignments below always have a target.
                    if ((aUnsavedChanges.ChangeTo_OriginalDocument || aUnsavedChanges.ChangeTo_ModifiedDocument) && StoredDocument.StoredDocumentBinary == null)
                    {
                        BinaryDocument = new BinaryDocument();
                        aContext.Entry(BinaryDocument).State = System.Data.Entity.EntityState.Added;
                        StoredDocument.StoredDocumentBinary = BinaryDocument;
                        StoredDocument.StoredDocumentBinary.CreationDate = System.DateTime.Now;
                        StoredDocument.StoredDocumentBinary.CreatedByID = aEnvironment.CurrentUserId;
                        StoredDocument.StoredDocumentBinary.CreatedBy = aContext.Users.FirstOrDefault(s => s.UserID == aEnvironment.CurrentUserId);
                    }
                    else if (StoredDocument.StoredDocumentBinary != null)
                    {
                        aContext.Entry(StoredDocument.StoredDocumentBinary).State = System.Data.Entity.EntityState.Modified;
                    }
                    if (aUnsavedChanges.ChangeTo_OriginalDocument)
                    {
                        StoredDocument.StoredDocumentBinary.OriginalDocument = aUnsavedChanges.OriginalDocument;
                    }
                    if (aUnsavedChanges.ChangeTo_ModifiedDocument)
                    {
                        StoredDocument.StoredDocumentBinary.ModifiedDocument = aUnsavedChanges.ModifiedDocument;
                    }
                    // Each field below is copied only when its ChangeTo_ flag is set, so unflagged
                    // values on the change object are ignored. For the three foreign keys, both
                    // the id and the navigation property are set, the latter by a query on that
                    // id.
                    if (aUnsavedChanges.ChangeTo_ReportID)
                    {
                        StoredDocument.ReportID = aUnsavedChanges.ReportID;
                        StoredDocument.Report = aContext.Reports.FirstOrDefault(s => s.ReportID == aUnsavedChanges.ReportID);
                    }
                    if (aUnsavedChanges.ChangeTo_ReportCollectionID)
                    {
                        StoredDocument.ReportCollectionID = aUnsavedChanges.ReportCollectionID;
                        StoredDocument.ReportCollection = aContext.ReportCollections.FirstOrDefault(s => s.ReportCollectionID == aUnsavedChanges.ReportCollectionID);
                    }
                    if (aUnsavedChanges.ChangeTo_ProjectID)
                    {
                        StoredDocument.ProjectID = aUnsavedChanges.ProjectID;
                        StoredDocument.Project = aContext.Projects.FirstOrDefault(s => s.ProjectID == aUnsavedChanges.ProjectID);
                    }
                    if (aUnsavedChanges.ChangeTo_StoredDocumentDescription)
                    {
                        StoredDocument.StoredDocumentDescription = aUnsavedChanges.StoredDocumentDescription;
                    }
                    if (aUnsavedChanges.ChangeTo_StoredDocumentFileSize)
                    {
                        StoredDocument.StoredDocumentFileSize = aUnsavedChanges.StoredDocumentFileSize;
                    }
                    if (aUnsavedChanges.ChangeTo_StoredDocumentOriginalFileExtension)
                    {
                        StoredDocument.StoredDocumentOriginalFileExtension = aUnsavedChanges.StoredDocumentOriginalFileExtension;
                    }
                    if (aUnsavedChanges.ChangeTo_StoredDocumentOriginalFileName)
                    {
                        StoredDocument.StoredDocumentOriginalFileName = aUnsavedChanges.StoredDocumentOriginalFileName;
                    }
                    if (aUnsavedChanges.ChangeTo_StoredDocumentOriginalPath)
                    {
                        StoredDocument.StoredDocumentOriginalPath = aUnsavedChanges.StoredDocumentOriginalPath;
                    }
                    if (aUnsavedChanges.ChangeTo_StoredDocumentPrintType)
                    {
                        StoredDocument.StoredDocumentPrintType = aUnsavedChanges.StoredDocumentPrintType;
                    }
                    if (aUnsavedChanges.ChangeTo_StoredDocumentType)
                    {
                        StoredDocument.StoredDocumentType = aUnsavedChanges.StoredDocumentType;
                    }
                    // The last-modified stamp is written on every save, even when no flagged field
                    // changed.
                    StoredDocument.LastModifiedDate = System.DateTime.Now;
                    StoredDocument.LastModifiedByID = aEnvironment.CurrentUserId;
                    StoredDocument.LastModifiedBy = aContext.Users.FirstOrDefault(s => s.UserID == aEnvironment.CurrentUserId);
                    // When bytes changed, the binary receives the same last-modified date as the
                    // document row.
                    if (aUnsavedChanges.ChangeTo_OriginalDocument || aUnsavedChanges.ChangeTo_ModifiedDocument)
                    {
                        if (StoredDocument.StoredDocumentBinary != null)
                        {
                            StoredDocument.StoredDocumentBinary.LastModifiedDate = StoredDocument.LastModifiedDate;
                            StoredDocument.StoredDocumentBinary.LastModifiedByID = aEnvironment.CurrentUserId;
                            StoredDocument.LastModifiedBy = aContext.Users.FirstOrDefault(s => s.UserID == aEnvironment.CurrentUserId);
                            BinaryDocument = StoredDocument.StoredDocumentBinary;
                        }
                    }
                }
                catch (Exception ex1)
                {
                    // Nothing has been saved yet at this stage, so a rollback and a
                    // basic-information status are enough.
                    RollbackTransactions(Transaction);
                    aStatus = Status_ReportSaving.Error_SavingBasicInformation_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Critical, "XControllerSave.SaveStoredDocument()", "Error preparing StoredDocument.", ex1);
                    return false;
                }
                // Two saves are needed. The first inserts a new binary so that BinaryDocumentID
                // holds its value from the database. That id is then copied into
                // StoredDocumentBinaryID and the row is saved again. Both saves run inside the
                // open transaction, so neither is committed until the commit step.
                try
                {
                    aContext.SaveChanges();
                    if (StoredDocument.StoredDocumentBinary != null)
                    {
                        StoredDocument.StoredDocumentBinaryID = StoredDocument.StoredDocumentBinary.BinaryDocumentID;
                    }
                    // Marking the row Modified makes the second save write it again, including the
                    // copied binary id.
                    aContext.Entry(StoredDocument).State = System.Data.Entity.EntityState.Modified;
                    aContext.SaveChanges();
                }
                catch (Exception ex2)
                {
                    // A failure in either save rolls back both, since they share the transaction.
                    RollbackTransactions(Transaction);
                    aStatus = Status_ReportSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Critical, "XControllerSave.SaveStoredDocument()", "Could not save StoredDocument.", ex2);
                    return false;
                }
                try
                {
                    // The entry written depends on DocumentLevel, and a level not listed here
                    // writes no entry. The Report, ReportCollection and Project cases read the
                    // matching id with .Value. Any exception here is caught below without
                    // affecting the saved data.
                    switch (aUnsavedChanges.DocumentLevel)
                    {
                        case StoredDocumentLevel.Report:
                            WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.StoredDocument, WorkLogMethod.New, string.Format("Storing Document Description: {0} FileName: {1} Type: {2} to Database for ReportId {3}.", StoredDocument.GetDescription, StoredDocument.GetDocumentFileNameAndExtension, StoredDocument.StoredDocumentType, StoredDocument.ReportID.Value), StoredDocument.StoredDocumentID, true);
                            break;
                        case StoredDocumentLevel.ReportCollection:
                            WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.StoredDocument, WorkLogMethod.New, string.Format("Storing Document Description: {0} FileName: {1} Type: {2} to Database for ReportCollectionId {3}.", StoredDocument.GetDescription, StoredDocument.GetDocumentFileNameAndExtension, StoredDocument.StoredDocumentType, StoredDocument.ReportCollectionID.Value), StoredDocument.StoredDocumentID, true);
                            break;
                        case StoredDocumentLevel.Project:
                            WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.StoredDocument, WorkLogMethod.New, string.Format("Storing Document Description: {0} FileName: {1} Type: {2} to Database for ProjectId {3}.", StoredDocument.GetDescription, StoredDocument.GetDocumentFileNameAndExtension, StoredDocument.StoredDocumentType, StoredDocument.ProjectID.Value), StoredDocument.StoredDocumentID, true);
                            break;
                        case StoredDocumentLevel.Global:
                            WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.StoredDocument, WorkLogMethod.New, string.Format("Storing new Global Document Description: {0} FileName: {1} Type: {2} to Database.", StoredDocument.GetDescription, StoredDocument.GetDocumentFileNameAndExtension, StoredDocument.StoredDocumentType), StoredDocument.StoredDocumentID, true);
                            break;
                    }
                }
                catch (Exception ex3)
                {
                    aStatus = Status_ReportSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Critical, "XControllerSave.SaveStoredDocument()", "Error while commit StoredDocument-WorkLog.", ex3);
                }
                // The commit still runs after a work-log failure, because that catch does not
                // return.
                try
                {
                    aEnvironment.Log(ErrorLogLevel.Verbose, "XControllerSave.SaveStoredDocument()", "Committing to GartetixX.", null);
                    aContext.CommitAndDispose(Transaction);
                    aEnvironment.Log(ErrorLogLevel.Verbose, "XControllerSave.SaveStoredDocument()", "Committed to GartetixX", null);
                }
                catch (Exception ex4)
                {
                    aStatus = Status_ReportSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Critical, "XControllerSave.SaveStoredDocument()", "Error while commit Report Transaction to GartetixX.", ex4);
                    RollbackTransactions(Transaction);
                    return false;
                }
            }
            // Reached only after a successful commit, and it replaces any work-log error status
            // set above.
            aStatus = Status_ReportSaving.Successfull;
            return true;
        }
        /// <summary>
        /// Soft-deletes the given stored documents: rows stay in the table, and only IsDeleted,
        /// DeletedByID and DeletionDate are set. Ids with no matching row are skipped silently.
        /// With a null or empty list no transaction is opened, yet the call below still runs and
        /// the method returns true with Successfull. Errors are staged as in
        /// SaveStoredDocumentUnsavedChanges.
        /// </summary>
        private static bool SaveStoredDocumentIsDeleted(CurrentUserEnvironment aEnvironment, List<int> aStoredDocumentIds, Entities aContext, out Status_ReportSaving aStatus)
        {
            aStatus = Status_ReportSaving.NoErrors;
            if (aStoredDocumentIds != null && aStoredDocumentIds.Any())
            {
                using (System.Data.Entity.DbContextTransaction Transaction = aContext.Database.BeginTransaction())
                {
                    List<StoredDocument> StoredDocuments = null;
                    try
                    {
                        // All matching rows are fetched in one query over the id list. Report and
                        // its ReportCollection are loaded too, so the work-log messages below can
                        // read the report code without further queries.
                        StoredDocuments = aContext.StoredDocuments.Include(s => s.Report.ReportCollection).Include(s => s.StoredDocumentBinary).Where(s => aStoredDocumentIds.Contains(s.StoredDocumentID)).ToList();
                        foreach (StoredDocument Item in StoredDocuments)
                        {
                            Item.IsDeleted = true;
                            Item.DeletedByID = aEnvironment.CurrentUserId;
                            Item.DeletionDate = System.DateTime.Now;
                        }
                    }
                    catch (Exception ex1)
                    {
                        RollbackTransactions(Transaction);
                        aStatus = Status_ReportSaving.Error_SavingBasicInformation_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Critical, "XControllerSave.SaveStoredDocumentIsDeleted()", "Error preparing StoredDocument.", ex1);
                        return false;
                    }
                    try
                    {
                        aContext.SaveChanges();
                    }
                    catch (Exception ex2)
                    {
                        RollbackTransactions(Transaction);
                        aStatus = Status_ReportSaving.Error_Unspecified_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Critical, "XControllerSave.SaveStoredDocumentIsDeleted()", "Could not save StoredDocument.", ex2);
                        return false;
                    }
                    try
                    {
                        // The message is picked by the first match in this order: a loaded Report,
                        // a ReportCollectionID, a ProjectID, otherwise global. A document tied to
                        // a report is therefore described by that report even if it also carries a
                        // project id.
                        foreach (StoredDocument Item in StoredDocuments)
                        {
                            if (Item.Report != null)
                            {
                                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.StoredDocument, WorkLogMethod.Delete, string.Format("Deleting stored Document Description: {0} FileName: {1} Type: {2} from Report: {3} in CollectionId: {4} - ReportId: {5}.", Item.GetDescription, Item.GetDocumentFileNameAndExtension, Item.StoredDocumentType, Item.Report.ReportCode, Item.Report.ReportCollectionID, Item.ReportID.Value), Item.StoredDocumentID, true);
                            }
                            else if (Item.ReportCollectionID.HasValue)
                            {
                                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.StoredDocument, WorkLogMethod.Delete, string.Format("Deleting stored Document Description: {0} FileName: {1} Type: {2} CollectionId: {3}.", Item.GetDescription, Item.GetDocumentFileNameAndExtension, Item.StoredDocumentType, Item.ReportCollectionID.Value), Item.StoredDocumentID, true);
                            }
                            else if (Item.ProjectID.HasValue)
                            {
                                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.StoredDocument, WorkLogMethod.Delete, string.Format("Deleting stored Document Description: {0} FileName: {1} Type: {2} ProjectId: {3}.", Item.GetDescription, Item.GetDocumentFileNameAndExtension, Item.StoredDocumentType, Item.ProjectID.Value), Item.StoredDocumentID, true);
                            }
                            else
                            {
                                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.StoredDocument, WorkLogMethod.Delete, string.Format("Deleting stored Document Description: {0} FileName: {1} Type: {2} Global.", Item.GetDescription, Item.GetDocumentFileNameAndExtension, Item.StoredDocumentType), Item.StoredDocumentID, true);
                            }
                        }
                    }
                    catch (Exception ex3)
                    {
                        aStatus = Status_ReportSaving.Error_SavingWorkLog_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Critical, "XControllerSave.SaveStoredDocumentIsDeleted()", "Error while commit Report-WorkLog.", ex3);
                    }
                    // Committing still happens after a work-log failure. A commit failure rolls
                    // back and returns false.
                    try
                    {
                        aEnvironment.Log(ErrorLogLevel.Verbose, "XControllerSave.SaveStoredDocumentIsDeleted()", "Committing to GartetixX.", null);
                        aContext.CommitAndDispose(Transaction);
                        aEnvironment.Log(ErrorLogLevel.Verbose, "XControllerSave.SaveStoredDocumentIsDeleted()", "Committed to GartetixX", null);
                    }
                    catch (Exception ex4)
                    {
                        aStatus = Status_ReportSaving.Error_CommittingTransaction_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Critical, "XControllerSave.SaveStoredDocumentIsDeleted()", "Error while commit StoredDocument Transaction to GartetixX.", ex4);
                        RollbackTransactions(Transaction);
                        return false;
                    }
                }
            }
            // Reached both after a committed deletion and when the id list was null or empty. Its
            // arguments do not depend on the ids processed above.
            XControllerDelete.DeleteEntity(aEnvironment, null, aContext, true, true, false);
            aStatus = Status_ReportSaving.Successfull;
            return true;
        }
        /// <summary>
        /// Returns the collection with the given id and its setting, refreshed from the database.
        /// If the context already tracks that collection, the tracked instance is reused and
        /// reloaded, which overwrites its in-memory values with the stored ones. Otherwise it is
        /// queried with its setting included. Returns false with Error_ReportCollectionNotFound
        /// when no row exists, or with Error_FetchingReportCollectionFromDatabase when any step
        /// throws.
        /// </summary>
        public static bool RefreshReportCollectionFromContext(CurrentUserEnvironment aEnvironment, int aReportCollectionId, Entities aContext, out ReportCollection aReportCollection, out Status_ReportCollectionSaving aStatus)
        {
            aStatus = Status_ReportCollectionSaving.NoErrors;
            aReportCollection = null;
            try
            {
                // A plain query would return an already tracked instance without overwriting its
                // values. The tracked collection is therefore found here and reloaded explicitly.
                if (aContext.ChangeTracker.Entries<ReportCollection>().Any(s => s.Entity.ReportCollectionID == aReportCollectionId))
                {
                    aReportCollection = aContext.ChangeTracker.Entries<ReportCollection>().FirstOrDefault(s => s.Entity.ReportCollectionID == aReportCollectionId).Entity;
                }
                if (aReportCollection == null)
                {
                    aReportCollection = aContext.ReportCollections.Include(s => s.ReportCollectionSetting).FirstOrDefault(s => s.ReportCollectionID == aReportCollectionId);
                }
                else
                {
                    aContext.Entry(aReportCollection).Reload();
                    // A missing setting on the tracked instance is looked up by a
                    // ReportCollectionSettingID equal to the collection id. An existing setting is
                    // reloaded like the collection.
                    if (aReportCollection.ReportCollectionSetting == null)
                    {
                        aReportCollection.ReportCollectionSetting = aContext.ReportCollectionSettings.FirstOrDefault(s => s.ReportCollectionSettingID == aReportCollectionId);
                    }
                    else
                    {
                        aContext.Entry(aReportCollection.ReportCollectionSetting).Reload();
                    }
                }
                // Reached with null only when the query above found no row.
                if (aReportCollection == null)
                {
                    aStatus = Status_ReportCollectionSaving.Error_ReportCollectionNotFound;
                    aEnvironment.Log(ErrorLogLevel.Critical, "XControllerSave.RefreshReportCollectionFromContext", string.Format("No ReportCollection with ReportCollectionID {0} found. ", aReportCollectionId), null);
                    return false;
                }
            }
            catch (Exception ex)
            {
                aStatus = Status_ReportCollectionSaving.Error_FetchingReportCollectionFromDatabase;
                aEnvironment.Log(ErrorLogLevel.Critical, "XControllerSave.RefreshReportCollectionFromContext", string.Format("Error while fetching and refreshing ReportCollectionID {0}. ", aReportCollectionId), ex);
                return false;
            }
            return true;
        }
    }
}
