/*
 * Applies a task item's pending image, document, attribute-value and linked-report-item changes to
 * the entities tracked by an Entities context; nothing here saves the context. Each helper does
 * nothing unless its ChangeTo flag on the UnsavedChanges_TaskItem is set, then handles removals
 * before additions (and modifications where supported), appends entries to the shared aTaskLogs
 * list, and stamps the task's last-modified fields. Failures set a step-specific status in an
 * inner catch, log, and rethrow; the outer catch keeps that status or sets an Unspecified one,
 * logs again, and rethrows. Because the status is an out parameter, the caller's variable already
 * holds it when the exception reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Windows.Forms;
using Gartetix.GartetixX.Data.UnsavedChanges;
using Gartetix.GartetixX.Data;
using Gartetix.GartetixX.Constants;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.EntityLogging;
using System.Data.Entity.Validation;

namespace Gartetix.GartetixX.Data
{
  public static partial class XControllerSave
  {
    #region Attached Members ...............................................
    /// <summary>
    /// Returns true when it finishes; on failure it throws instead of returning false. Removed
    /// images are soft-deleted by flag, new ones are numbered after the existing ones, and modified
    /// ones get their bytes replaced.
    /// </summary>
    private static bool SaveTaskItemImages(CurrentUserEnvironment aEnvironment, TaskItem aTaskItem, UnsavedChanges_TaskItem aUnsavedChanges, bool aItemIsNew, Entities aContext, List<TaskItemLog> aTaskLogs,
       out Status_TaskItemSaving aStatus)
    {
      // Set first so the outer catch can tell whether an inner step already recorded a more
      // specific error.
      aStatus = Status_TaskItemSaving.NoErrors;
      try
      {
        //Deleting the Images that the User deleted inside the TaskItem ...........................................................................................................................................

        if (aUnsavedChanges.ChangeTo_Images)
        { // I need to set it even when the taskItem doesn't consists of any images so that it's deleted or added to the database

          try
          {
            // An image is matched by TaskItemImageID against the task's own collection; a removed
            // image not found there is skipped and produces no log entry.
            foreach (TaskItemImage lRemovedImage in aUnsavedChanges.ImagesRemoved)
            {
              var lRemovImagFromTask = (aTaskItem.TaskItemImages.FirstOrDefault(s => s.TaskItemImageID == lRemovedImage.TaskItemImageID));
              if (lRemovImagFromTask != null)
              {
                // The log is written before the flag changes, using the formatted name as the old
                // value and an empty new value.
                aTaskLogs.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Remove, LogType.Image, lRemovImagFromTask.ImageNameFormatted, string.Empty));
                // Soft delete: the row stays in the collection with IsDeleted, deletion date and
                // user set, so later Max calls still see its numbers.
                lRemovImagFromTask.IsDeleted = true;
                lRemovImagFromTask.DeletionDate = DateTime.Now;
                lRemovImagFromTask.DeletedByID = aEnvironment.CurrentUserId;
              }
            }
          }
          catch (Exception)
          {
            aStatus = Status_TaskItemSaving.Error_DeletingImages;
            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveTaskItemImages", String.Format("Error during deleting TaskImages for TaskID: {0}", aTaskItem.TaskItemID), null);
            throw;
          }
          //Adding the new empty TaskItemImages added by the User.........................................................................................................................
          try
          {
            // Defaults used when the task has no non-deleted image: sorting starts at 0 and the
            // code at 1, which formats as "001".
            int lNewSortingNumber = 0;
            int lNewCode = 1;
            // The Any check counts only non-deleted images, but the Max calls below span the whole
            // collection, deleted rows included. If every image is deleted, numbering restarts at
            // 0 and "001".
            if (aTaskItem.TaskItemImages.Any(s => s.IsDeleted == false))
            {
              // Example: existing sorting numbers 0 and 1 give 2 for the first new image, and 3
              // for the next one.
              lNewSortingNumber = aTaskItem.TaskItemImages.Max(s => s.SortingNumber);
              lNewSortingNumber++;
              // Code is a string, so Max compares text; the three-digit padding keeps text order
              // equal to number order below 1000. Example: "007" parses to 7, becomes 8, and the
              // first new image gets "008". If the largest code does not parse, TryParse leaves 0
              // and numbering starts at 1 again.
              int.TryParse(aTaskItem.TaskItemImages.Max(s => s.Code), out lNewCode);
              lNewCode++;
            }
            foreach (TaskItemImage lTIImage in aUnsavedChanges.ImagesAdded)
            {
              // Every added image gets its own code and sorting number because both counters are
              // incremented at the end of each pass.
              lTIImage.Code = lNewCode.ToString("D3");
              // Additions are logged only for an existing task; removals and the task stamp are
              // not gated this way.
              if (!aItemIsNew)
              {
                aTaskLogs.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Add, LogType.Image, string.Empty, lTIImage.ImageNameFormatted));
              }
              lTIImage.SortingNumber = lNewSortingNumber;
              lTIImage.CreationDate = DateTime.Now;
              lTIImage.CreatedByID = aEnvironment.CurrentUserId;
              // Adds the image to the task's collection, so it is linked to this task.
              aTaskItem.TaskItemImages.Add(lTIImage);
              lNewSortingNumber++;
              lNewCode++;
            }
          }
          catch(Exception)
          {
            aStatus = Status_TaskItemSaving.Error_AddingImages;
            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveTaskItemImages", String.Format("Error during Adding TaskImages for TaskID: {0}", aTaskItem.TaskItemID), null);
            throw;
          }

          //Overwriting the old Byte[] values of the modified TaskItemImages ...........................................................................................................................

          try
          {
            // Each tuple holds the image ID (Item1), the new modified image bytes (Item2) and the
            // new thumbnail bytes (Item3).
            foreach (var lModifiedImageTuple in aUnsavedChanges.ImagesModified)
            {
              if (aTaskItem.TaskItemImages.Any(s => s.TaskItemImageID == lModifiedImageTuple.Item1))
              {
                var lTaskItemImageFromTask = (aTaskItem.TaskItemImages.FirstOrDefault(s => s.TaskItemImageID == lModifiedImageTuple.Item1));
                if (lTaskItemImageFromTask != null)
                {
                  // Needs the BinaryImage navigation to be loaded, since both byte arrays are
                  // written through it.
                  lTaskItemImageFromTask.BinaryImage.ModifiedImage = lModifiedImageTuple.Item2;
                  lTaskItemImageFromTask.BinaryImage.ThumbnailImage = lModifiedImageTuple.Item3;
                  lTaskItemImageFromTask.LastModifiedDate = DateTime.Now;
                  lTaskItemImageFromTask.LastModifiedByID = aEnvironment.CurrentUserId;
                  if (!aItemIsNew)
                  {
                    aTaskLogs.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Update, LogType.Image, string.Empty, lTaskItemImageFromTask.ImageNameFormatted));
                  }
                }
              }
            }
          }
          catch (Exception)
          {
            // The status name is used as it stands for failures in the modify step.
            aStatus = Status_TaskItemSaving.Error_CommentModifyingImages;
            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveTaskItemImages", String.Format("Error during modifying TaskImages for TaskID: {0}", aTaskItem.TaskItemID), null);
            throw;
          }

          //End of modification
          aTaskItem.LastModifiedDate = DateTime.Now;
          aTaskItem.LastModifiedByID = aEnvironment.CurrentUserId;
        }
      }
      catch (Exception)
      {
        // Keeps the specific status from an inner catch; only failures outside the three steps,
        // such as reading ChangeTo_Images, fall back to Error_ImagesUnspecified.
        if (aStatus == Status_TaskItemSaving.NoErrors) aStatus = Status_TaskItemSaving.Error_ImagesUnspecified;
        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveTaskItemImages", String.Format("Error during handling TaskImages for TaskID: {0}", aTaskItem.TaskItemID), null);
        throw;
      }

      return true;
    }

    /// <summary>
    /// Same flow as SaveTaskItemImages for documents, with removal and addition steps only. It ends
    /// with a call to XControllerDelete.DeleteEntity.
    /// </summary>
    private static bool SaveTaskItemDocuments(CurrentUserEnvironment aEnvironment, TaskItem aTaskItem, UnsavedChanges_TaskItem aUnsavedChanges, bool aItemIsNew, Entities aContext, List<TaskItemLog> aTaskLogs,
       out Status_TaskItemSaving aStatus)
    {
      aStatus = Status_TaskItemSaving.NoErrors;
      try
      {
        //Deleting the Documents that the User deleted inside the TaskItem ...........................................................................................................................................

        if (aUnsavedChanges.ChangeTo_Documents)
        { // I need to set it even when the taskItem doesn't consists of any documents so that it's deleted or added to the database

          try
          {
            // Matched by TaskItemDocumentID within the task's collection; unmatched removals are
            // skipped silently. The log uses the document's code-and-name text.
            foreach (TaskItemDocument lRemovedDocument in aUnsavedChanges.DocumentsRemoved)
            {
              var lRemovedDocumentFromTask = (aTaskItem.TaskItemDocuments.FirstOrDefault(s => s.TaskItemDocumentID == lRemovedDocument.TaskItemDocumentID));
              if (lRemovedDocumentFromTask != null)
              {
                aTaskLogs.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Remove, LogType.Document, lRemovedDocumentFromTask.DocumentCodeAndNameFormatted, string.Empty));
                lRemovedDocumentFromTask.IsDeleted = true;
                lRemovedDocumentFromTask.DeletionDate = DateTime.Now;
                lRemovedDocumentFromTask.DeletedByID = aEnvironment.CurrentUserId;
              }
            }
          }
          catch (Exception)
          {

            aStatus = Status_TaskItemSaving.Error_DeletingDocuments;
            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveTaskItemDocuments", String.Format("Error during deleting TaskDocuments for TaskID: {0}", aTaskItem.TaskItemID), null);
            throw;
          }
          //Adding the new empty TaskItemDocuments...........................................................................................................................
          try
          {
            // Numbering follows the image rules: the Any check ignores deleted documents, while
            // Max over SortingNumber and the string Code includes them. Example: a largest code of
            // "012" makes the first added document "013".
            int lNewSortingNumber = 0;
            int lNewCode = 1;
            if (aTaskItem.TaskItemDocuments.Any(s => s.IsDeleted == false))
            {
              lNewSortingNumber = aTaskItem.TaskItemDocuments.Max(s => s.SortingNumber);
              lNewSortingNumber++;
              int.TryParse(aTaskItem.TaskItemDocuments.Max(s => s.Code), out lNewCode);
              lNewCode++;
            }
            foreach (TaskItemDocument lTIdocument in aUnsavedChanges.DocumentsAdded)
            {
              lTIdocument.Code = lNewCode.ToString("D3");
              if (!aItemIsNew)
              {
                aTaskLogs.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Add, LogType.Document, string.Empty, lTIdocument.DocumentCodeAndNameFormatted));
              }
              lTIdocument.SortingNumber = lNewSortingNumber;
              lTIdocument.CreationDate = DateTime.Now;
              lTIdocument.CreatedByID = aEnvironment.CurrentUserId;
              // Adding to the task's collection links the document to this task. The counters
              // advance so each added document is numbered one past the previous one.
              aTaskItem.TaskItemDocuments.Add(lTIdocument);
              lNewSortingNumber++;
              lNewCode++;
            }
          }
          catch (Exception)
          {
            aStatus = Status_TaskItemSaving.Error_AddingDocuments;
            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveTaskItemDocuments", String.Format("Error during Adding TaskDocuments for TaskID: {0}", aTaskItem.TaskItemID), null);
            throw;
          }

          aTaskItem.LastModifiedDate = DateTime.Now;
          aTaskItem.LastModifiedByID = aEnvironment.CurrentUserId;
        }
      }
      catch (Exception)
      {
        // Keeps the specific status from the inner catch, else records Error_DocumentsUnspecified.
        if (aStatus == Status_TaskItemSaving.NoErrors) aStatus = Status_TaskItemSaving.Error_DocumentsUnspecified;
        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveTaskItemDocuments", String.Format("Error during handling TaskDocuments for TaskID: {0}", aTaskItem.TaskItemID), null);
        throw;
      }
      // Runs after the ChangeTo_Documents block whether or not that flag was set, but only if no
      // exception was thrown. It receives a null entity and the same context.
      XControllerDelete.DeleteEntity(aEnvironment, null, aContext, true, true, false);
      return true;
    }

    /// <summary>
    /// Applies removed, added and modified attribute values. Unlike images and documents, attribute
    /// values get no code or sorting number, and their Value string holds an attribute option ID.
    /// </summary>
    private static bool SaveTaskItemAttributes(CurrentUserEnvironment aEnvironment, TaskItem aTaskItem, UnsavedChanges_TaskItem aUnsavedChanges, bool aItemIsNew, Entities aContext, List<TaskItemLog> aTaskLogs, 
    out Status_TaskItemSaving aStatus)
    {
      aStatus = Status_TaskItemSaving.NoErrors;
      try
      {
        //Deleting the TaskItemAttributeValues that the User deleted inside the TaskItem .................................................................................................................

        if (aUnsavedChanges.ChangeTo_AttributeValues)
        { // I need to set it even when the taskItem doesn't consists of any attribute so that it's deleted or added to the database
          try
          {
            foreach (TaskItemAttributeValue lRemovedValue in aUnsavedChanges.AttributeValuesRemoved)
            {
              // Matched by AttributeValueID within the task; unmatched removals produce neither a
              // log entry nor a change.
              var lValueFromtask = (aTaskItem.TaskItemAttributeValues.FirstOrDefault(s => s.AttributeValueID == lRemovedValue.AttributeValueID));
              if (lValueFromtask != null)
              {
                // Falls back to a context query when the Attribute navigation is not loaded,
                // because the log text needs AttributeComplete.
                var lAttribute = lValueFromtask.Attribute;
                if (lAttribute == null)
                {
                  lAttribute = aContext.Attributes.FirstOrDefault(s => s.AttributeID == lValueFromtask.AttributeID);
                }
                var lRemovalMessage = string.Empty;
                // The log text is "attribute#value" when a value is set, else the attribute text
                // alone.
                if (lValueFromtask.Value != null)
                {
                  lRemovalMessage = string.Format("{0}#{1}", lAttribute.AttributeComplete, lValueFromtask.ValueForDataBinding);
                }
                else
                {
                  lRemovalMessage = string.Format("{0}", lAttribute.AttributeComplete);
                }
                aTaskLogs.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Remove, LogType.TaskItemAttribute, lRemovalMessage, string.Empty));
                lValueFromtask.IsDeleted = true;
                lValueFromtask.DeletionDate = DateTime.Now;
                lValueFromtask.DeletedByID = aEnvironment.CurrentUserId;
              }
            }
          }
          catch (Exception)
          {
            aStatus = Status_TaskItemSaving.Error_DeletingAttributeValues;
            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveTaskItemAttributes", String.Format("Error during deleting TaskItemAttributeValue for TaskID: {0}", aTaskItem.TaskItemID), null);
            throw;
          }
          //Adding the new empty TaskItemAttributeValues added by the User.........................................................................................................................
          try
          {
            // Additions are logged only for an existing task, but the option lookup and creation
            // stamp apply in both cases.
            foreach (TaskItemAttributeValue lAddedValue in aUnsavedChanges.AttributeValuesAdded)
            {
              if (!aItemIsNew)
              {
                var lAttribute = lAddedValue.Attribute;
                if (lAttribute == null)
                {
                  lAttribute = aContext.Attributes.FirstOrDefault(s => s.AttributeID == lAddedValue.AttributeID);
                }
                var lAdditionMessage = string.Empty;
                if (lAddedValue.Value != null)
                {
                  lAdditionMessage = string.Format("{0}#{1}", lAttribute.AttributeComplete, lAddedValue.ValueForDataBinding);
                }
                else
                {
                  lAdditionMessage = string.Format("{0}", lAttribute.AttributeComplete);
                }
                aTaskLogs.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Add, LogType.TaskItemAttribute, string.Empty, lAdditionMessage));

              }
              if (lAddedValue.Value != null)
              {
                // Resolves the option whose ID, as text, equals the stored Value. Example: Value
                // "42" selects AttributeOptionID 42; if none matches, AttributeOption becomes
                // null.
                lAddedValue.AttributeOption = aContext.AttributeOptions.FirstOrDefault(a => a.AttributeOptionID.ToString() == lAddedValue.Value);
              }
              lAddedValue.CreationDate = DateTime.Now;
              lAddedValue.CreatedByID = aEnvironment.CurrentUserId;
              aTaskItem.TaskItemAttributeValues.Add(lAddedValue);
            }
          }
          catch (Exception)
          {
            aStatus = Status_TaskItemSaving.Error_AddingAttributeValues;
            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveTaskItemAttributes", String.Format("Error during Adding TaskItemAttributeValue for TaskID: {0}", aTaskItem.TaskItemID), null);
            throw;
          }

          //Overwriting the old values of the modified TaskItemAttributeValues ...........................................................................................................................

          try
          {
            // Each tuple holds the AttributeValueID (Item1) and the new option ID (Item2), where
            // null means the value is cleared.
            foreach (var lModifiedValue in aUnsavedChanges.AttributeValuesModified)
            {
              var lValueFromtask = (aTaskItem.TaskItemAttributeValues.FirstOrDefault(s => s.AttributeValueID == lModifiedValue.Item1)); // Get the value from the task
              // Values already soft-deleted, for example by the removal step above, are skipped,
              // so removing and modifying the same value in one save only removes it.
              if (lValueFromtask != null && lValueFromtask.IsDeleted == false)
              {
                var lAttribute = lValueFromtask.Attribute;
                if (lAttribute == null)
                {
                  lAttribute = aContext.Attributes.FirstOrDefault(s => s.AttributeID == lValueFromtask.AttributeID);
                }
                // The old log text is built before any field is overwritten, so the entry records
                // both the before and after state.
                var lModificationMessage_Old = string.Empty;
                if (lValueFromtask.Value != null)
                {
                  lModificationMessage_Old = string.Format("{0}#{1}", lAttribute.AttributeComplete, lValueFromtask.ValueForDataBinding);
                }
                else
                {
                  lModificationMessage_Old = string.Format("{0}", lAttribute.AttributeComplete);
                }
                var lModificationMessage_New = string.Empty;
                if (lModifiedValue.Item2 != null) 
                {
                  // The new option is looked up by ID only to build the log text. A missing option
                  // would throw on the next line and be reported as
                  // Error_ModifyingAttributeValues.
                  var lAttributeOption = aContext.AttributeOptions.FirstOrDefault(s => s.AttributeOptionID == lModifiedValue.Item2.Value);
                  lModificationMessage_New = string.Format("{0}#{1}", lAttribute.AttributeComplete, lAttributeOption.AttributeOptionComplete);
                }
                else 
                {
                  lModificationMessage_New = string.Format("{0}", lAttribute.AttributeComplete);
                }
                aTaskLogs.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Modify, LogType.TaskItemAttribute, lModificationMessage_Old, lModificationMessage_New));
                if (lModifiedValue.Item2 != null)
                {
                  lValueFromtask.AttributeOption = aContext.AttributeOptions.FirstOrDefault(a => a.AttributeOptionID == lModifiedValue.Item2.Value);
                  if (lValueFromtask.AttributeOption != null)
                    lValueFromtask.AttributeOptionID = lValueFromtask.AttributeOptionID;
                  // Value keeps the option ID as a string, which matches how the add step resolves
                  // options. Example: Item2 = 42 stores "42".
                  lValueFromtask.Value = lModifiedValue.Item2.ToString();
                }
                else
                {
                  // A null Item2 clears the option navigation, its ID and the Value together, so
                  // no stale option remains.
                  lValueFromtask.AttributeOption = null;
                  lValueFromtask.AttributeOptionID = null;
                  lValueFromtask.Value = null;
                }
                lValueFromtask.LastModifiedDate = DateTime.Now;
                lValueFromtask.LastModifiedByID = aEnvironment.CurrentUserId;
              }
            }
          }
          catch (Exception)
          {
            aStatus = Status_TaskItemSaving.Error_ModifyingAttributeValues;
            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveTaskItemAttributes", String.Format("Error during modifying TaskItemAttributeValue for TaskID: {0}", aTaskItem.TaskItemID), null);
            throw;
          }

          aTaskItem.LastModifiedDate = DateTime.Now;
          aTaskItem.LastModifiedByID = aEnvironment.CurrentUserId;
        }
      }
      catch (Exception)
      {
        // Keeps the specific status from an inner catch, else records
        // Error_AttributeValuesUnspecified.
        if (aStatus == Status_TaskItemSaving.NoErrors) aStatus = Status_TaskItemSaving.Error_AttributeValuesUnspecified;
        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveTaskItemAttributes", String.Format("Error during handling TaskItemAttributeValue for TaskID: {0}", aTaskItem.TaskItemID), null);
        throw;
      }
      return true;
    }

    /// <summary>
    /// Links and unlinks report items. A task always links to the root of a report item's tree, so
    /// each non-root item is first mapped to its root through RootID. This helper takes no new-task
    /// flag, so every link and unlink is logged.
    /// </summary>
    private static bool SaveTaskItemLinkedReportItems(CurrentUserEnvironment aEnvironment, TaskItem aTaskItem, UnsavedChanges_TaskItem aUnsavedChanges, Entities aContext, List<TaskItemLog> aTaskLogs,
  out Status_TaskItemSaving aStatus)
    {
      aStatus = Status_TaskItemSaving.NoErrors;
      try
      {

        //Saving the ReportItems linking that the User added/removed inside the TaskItem .................................................................................................................

        if (aUnsavedChanges.ChangeTo_ReportItems)
        { // I need to set it even when the taskItem doesn't consists of any ReportItems so that it's linking is deleted or added to the database
          try
          {
            foreach (ReportItem lRootReportItem in aUnsavedChanges.ReportItemsRemoved)
            {
              ReportItem lReportItem = lRootReportItem;
              // A non-root item is replaced by its root, and the root is what the task's
              // ReportItems collection is searched for. Example: removing a child whose RootID is
              // 5 unlinks report item 5.
              if (!lReportItem.IsRoot)
              {
                lReportItem = aContext.ReportItems.FirstOrDefault(s => s.ReportItemID == lReportItem.RootID);
              }
              //Unlink the ReportItems
              ReportItem RemoveReportItem = aTaskItem.ReportItems.FirstOrDefault(s => s.ReportItemID == lReportItem.ReportItemID);
              if (RemoveReportItem != null)
              {
                // Reloads the item through the out parameter so that Report and ReportCollection
                // are present for the log text "collection short - report and item code".
                XControllerDataLoad.LoadReportItemCodeComplete(aEnvironment, RemoveReportItem.ReportItemID, aContext, true, out RemoveReportItem);
                aTaskLogs.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Unlink, LogType.LinkedReport, string.Format("{0} - {1}", RemoveReportItem.Report.ReportCollection.CollectionShort, RemoveReportItem.ReportAndReportItemCode), string.Empty));
                // Unlinking both removes the item from the task's collection and clears its
                // TaskItemID foreign key.
                aTaskItem.ReportItems.Remove(RemoveReportItem);
                RemoveReportItem.TaskItemID = null;
                RemoveReportItem.LastModifiedDate = DateTime.Now;
                RemoveReportItem.LastModifiedByID = aEnvironment.CurrentUserId;
              }
            }
          }
          catch (Exception)
          {
            aStatus = Status_TaskItemSaving.Error_DeletingReportItems;
            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveTaskItemLinkedReportItems", String.Format("Error during unlinking of ReportItems for TaskID: {0}", aTaskItem.TaskItemID), null);
            throw;
          }
          //Link new ReportItems to the task
          try
          {
            foreach (ReportItem lNewReportItem in aUnsavedChanges.ReportItemsAdded)
            {
              ReportItem lReportItem = lNewReportItem;
              // Like removal, a non-root item is swapped for its root; the root query also loads
              // the TaskItem navigation.
              if (!lNewReportItem.IsRoot) 
              {
                lReportItem = aContext.ReportItems.Include(s => s.TaskItem).FirstOrDefault(s => s.ReportItemID == lReportItem.RootID); 
              }
              // The out parameter replaces lReportItem with the fully loaded item, which is then
              // logged and linked.
              XControllerDataLoad.LoadReportItemCodeComplete(aEnvironment, lReportItem.ReportItemID,aContext, true, out lReportItem);
              aTaskLogs.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Link, LogType.LinkedReport, string.Empty, string.Format("{0} - {1}", lReportItem.Report.ReportCollection.CollectionShort, lReportItem.ReportAndReportItemCode)));  
              // Setting the navigation links the root to this task. No check is made here for an
              // existing link to another task.
              lReportItem.TaskItem = aTaskItem;
              lReportItem.LastModifiedDate = DateTime.Now;
              lReportItem.LastModifiedByID = aEnvironment.CurrentUserId;
            }
          }
          catch (Exception)
          {
            aStatus = Status_TaskItemSaving.Error_AddingReportItems;
            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveTaskItemLinkedReportItems", String.Format("Error during linking of ReportItems for TaskID: {0}", aTaskItem.TaskItemID), null);
            throw;
          }
          //End of Link new ReportItems to the task

          aTaskItem.LastModifiedDate = DateTime.Now;
          aTaskItem.LastModifiedByID = aEnvironment.CurrentUserId;
        }
      }
      catch (Exception)
      {
        // Keeps the specific status from an inner catch, else records
        // Error_ReportItemsUnspecified.
        if (aStatus == Status_TaskItemSaving.NoErrors) aStatus = Status_TaskItemSaving.Error_ReportItemsUnspecified;
        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveTaskItemLinkedReportItems", String.Format("Error during handling ReportItems for TaskID: {0}", aTaskItem.TaskItemID), null);
        throw;
      }
      return true;
    }
    #endregion Attached Members ............................................
  }
}
