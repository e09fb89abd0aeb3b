/*
 * Saves one task from a change set through a fixed series of stages. An existing task is reloaded
 * through the context; a new one is created and added. Each flagged change is then copied onto the
 * tracked entity while TaskItemLog entries are queued. Report items, images, documents, attribute
 * values and the comment go to sibling methods that share the same log list. Afterwards the
 * entries are attached, a work log is written, the context is saved, the TaskItemUsers read
 * markers are adjusted with SQL and the work is committed. Each stage sets its own status and
 * rethrows, and the outermost catch swallows the exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using Gartetix.GartetixX.EntityLogging;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Message;
using Gartetix.GartetixX.Data.UnsavedChanges;

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerSave
    {
        /// <summary>
        /// Returns the tracked instance, not the caller's object. For an existing task that is the
        /// refreshed copy; for a new one it is a fresh TaskItem whose values come only from
        /// aUnsavedChanges, since only the ID of the passed object is read. No exception leaves
        /// this method, so after a failure the returned entity may carry changes that were never
        /// saved. When aUseMessageProgress is set, MessageProgress advances one step between
        /// stages.
        /// </summary>
        public static TaskItem SaveTaskItem(CurrentUserEnvironment aEnvironment, TaskItem aTaskItem, UnsavedChanges_TaskItem aUnsavedChanges, Entities aContext, bool aUseMessageProgress, out Status_TaskItemSaving aStatus)
        {
            aStatus = Status_TaskItemSaving.NoErrors;
            Status_TaskItemRefresh lStatus_TaskItemRefresh = Status_TaskItemRefresh.NoErrors;

            // One shared list collects every entry of this save, including those from the sibling
            // save methods, in the order they are to be attached.
            List<TaskItemLog> lTaskItemLogsToCreate = new List<TaskItemLog>();

            // An ID of zero or less marks a new task. Most per-field entries below are skipped for
            // new tasks, so their history starts with this creation entry.
            bool lIsNewEntry = aTaskItem.TaskItemID <= 0;
            if (lIsNewEntry)
            {
                lTaskItemLogsToCreate.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.New, LogType.TaskItemInitialCreation, string.Empty, string.Empty));
            }

            if (aUseMessageProgress)
            {
                MessageProgress.Step();
            }

            try
            {
                if (aTaskItem.TaskItemID > 0)
                {
                    // The refresh replaces aTaskItem with the context's instance; from here on,
                    // the caller's object is no longer touched.
                    XControllerRefreshEntity.RefreshTaskItemFromContext(aEnvironment, aTaskItem.TaskItemID, aContext, out aTaskItem, out lStatus_TaskItemRefresh, true, true, true,true);
                    if (lStatus_TaskItemRefresh == Status_TaskItemRefresh.Error_TaskItemNotFoundInDataBase)
                    {
                        // A task deleted in the meantime ends the save at once, without an
                        // exception, and the returned value is whatever the refresh produced.
                        aStatus = Status_TaskItemSaving.Error_SavingTaskItemAlreadyDeleted;
                        return aTaskItem;
                    }
                }
                else
                {
                    aTaskItem = new TaskItem();
                    aTaskItem.CreationDate = DateTime.Now;
                    aTaskItem.CreatedByID = aEnvironment.CurrentUserId;
                    // The new task is added to the context before any value is set on it, so the
                    // values and children assigned below are part of the same insert.
                    aContext.TaskItems.Add(aTaskItem);
                }
                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }
                try
                {
                    // With AllPropertiesChanged, each field that is not flagged as changed gets a
                    // value in the change set: the task's current value or a default. This block
                    // writes only to aUnsavedChanges; the task itself is changed by the flagged
                    // stages further down.
                    if (aUnsavedChanges.AllPropertiesChanged)
                    {
                        if (!aUnsavedChanges.ChangeTo_ReadByResponsible)
                            aUnsavedChanges.ReadByInvolvedChanged = false;
                        // A change set marked as complete must carry an involved; otherwise the
                        // save ends with Error_ApplyingSaveAllUnchangedValues.
                        if (!aUnsavedChanges.ChangeTo_Involved)
                            throw new Exception("Task does not contain an involved!");
                        // A type, priority or status ID of zero or less falls back to the default
                        // row found by name. If no such row exists, FirstOrDefault yields null and
                        // reading its ID throws, which ends in the same status.
                        if (!aUnsavedChanges.ChangeTo_TaskType)
                            aUnsavedChanges.TaskTypeIdChanged = aTaskItem.TaskItemTypeID > 0 ? aTaskItem.TaskItemTypeID : aContext.TaskItemTypes.FirstOrDefault(s => s.Name == "Task" && s.IsDefault == true).TaskItemTypeID;
                        if (!aUnsavedChanges.ChangeTo_TaskPriority)
                            aUnsavedChanges.TaskPriorityIdChanged = aTaskItem.TaskItemPriorityID > 0 ? aTaskItem.TaskItemPriorityID : aContext.TaskItemPriorities.FirstOrDefault(s => s.Name == "PriorityNormal" && s.IsDefault == true).TaskItemPriorityID;
                        if (!aUnsavedChanges.ChangeTo_TaskStatus)
                            aUnsavedChanges.TaskStatusIdChanged = aTaskItem.TaskItemStatusID > 0 ? aTaskItem.TaskItemStatusID : aContext.TaskItemStatus.FirstOrDefault(s => s.Name == "StatusOpen" && s.IsDefault == true).TaskItemStatusID;
                        // Subject, phone, mail and location keep their current text, with blank or
                        // null values normalised to empty strings.
                        if (!aUnsavedChanges.ChangeTo_Subject)
                            aUnsavedChanges.SubjectChanged = !string.IsNullOrWhiteSpace(aTaskItem.Subject) ? aTaskItem.Subject : string.Empty;
                        if (!aUnsavedChanges.ChangeTo_Phone)
                            aUnsavedChanges.PhoneChanged = !string.IsNullOrWhiteSpace(aTaskItem.Phone) ? aTaskItem.Phone : string.Empty;
                        if (!aUnsavedChanges.ChangeTo_Mail)
                            aUnsavedChanges.MailChanged = !string.IsNullOrWhiteSpace(aTaskItem.Mail) ? aTaskItem.Mail : string.Empty;
                        if (!aUnsavedChanges.ChangeTo_Location)
                            aUnsavedChanges.LocationChanged = !string.IsNullOrWhiteSpace(aTaskItem.Location) ? aTaskItem.Location : string.Empty;
                        // Keeps the stored start only if it lies in the future, otherwise uses
                        // now; a stored start of yesterday 10:00 becomes the current time.
                        if (!aUnsavedChanges.ChangeTo_StartDateTime)
                            aUnsavedChanges.StartDateTimeChanged = (aTaskItem.StartDateTime > DateTime.Now) ? aTaskItem.StartDateTime : DateTime.Now;
                        // An end before the stored start becomes one hour after that start: a
                        // start of 14:00 with an end of 12:00 gives 15:00.
                        if (!aUnsavedChanges.ChangeTo_EndDateTime)
                            aUnsavedChanges.EndDateTimeChanged = (aTaskItem.StartDateTime > aTaskItem.EndDateTime) ? aTaskItem.StartDateTime.AddHours(1) : aTaskItem.EndDateTime;
                        if (!aUnsavedChanges.ChangeTo_IsAllDay)
                            aUnsavedChanges.IsAllDayChanged = aTaskItem.IsAllDay;
                        // Blank description text is normalised, together with its RTF, to empty
                        // strings; non-blank text and its RTF stay as they are.
                        if (!aUnsavedChanges.ChangeTo_Description)
                        {
                            if (!string.IsNullOrWhiteSpace(aUnsavedChanges.DescriptionTextChanged))
                            {
                                aUnsavedChanges.DescriptionTextChanged = aUnsavedChanges.DescriptionTextChanged;
                                aUnsavedChanges.DescriptionRtfChanged = aUnsavedChanges.DescriptionRtfChanged;
                            }
                            else
                            {
                                aUnsavedChanges.DescriptionTextChanged = string.Empty;
                                aUnsavedChanges.DescriptionRtfChanged = string.Empty;
                            }
                        }
                        
                    }
                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }
                }
                catch (Exception)
                {
                    aStatus = Status_TaskItemSaving.Error_ApplyingSaveAllUnchangedValues;
                    // InvolvedChanged may be null here, because a missing involved is one of the
                    // errors this catch handles; hence the null-conditional access.
                    aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveTaskItem", string.Format("Error applying Values for AllPropertiesChanged with EmployeProjectDataID: {0} for TaskItemID: {1}.", aUnsavedChanges.InvolvedChanged?.EmployeeProjectDataID == null ? "NULL" : aUnsavedChanges.InvolvedChanged.EmployeeProjectDataID.ToString(), aTaskItem.TaskItemID));
                    throw;
                }

                try
                {
                    if (aUnsavedChanges.ChangeTo_Involved)
                    {
                        // The involved is replaced only if there is none yet or it points to a
                        // different EmployeeProjectDataID; sending the same entry again changes
                        // nothing.
                        if (aTaskItem.TaskItemInvolved == null || aTaskItem.TaskItemInvolved.EmployeeProjectDataID != aUnsavedChanges.InvolvedChanged.EmployeeProjectDataID)
                        {
                            if (!lIsNewEntry)
                            {
                                // For existing tasks, New is logged when no involved existed and
                                // Update otherwise, with the short names as old and new values.
                                if (aTaskItem.TaskItemInvolved == null)
                                    lTaskItemLogsToCreate.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.New, LogType.TaskItemInvolved, string.Empty, aUnsavedChanges.InvolvedChanged.InvolvedShortName));
                                else
                                    lTaskItemLogsToCreate.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Update, LogType.TaskItemInvolved, aTaskItem.TaskItemInvolved.InvolvedShortName, aUnsavedChanges.InvolvedChanged.InvolvedShortName));
                            }

                            // Every active involved entry is soft-deleted before the new one is
                            // added, so in the collection the new entry is the only one left
                            // active.
                            if (aTaskItem.TaskItemInvolvedEntities.Any(s => s.IsDeleted == false))
                            {
                                foreach (TaskItemInvolved lTaskItemInvolved in aTaskItem.TaskItemInvolvedEntities.Where(s => s.IsDeleted == false))
                                {
                                    lTaskItemInvolved.IsDeleted = true;
                                    lTaskItemInvolved.DeletionDate = DateTime.Now;
                                    lTaskItemInvolved.DeletedByID = aEnvironment.CurrentUserId;
                                }
                            }

                            // The change set's own TaskItemInvolved object is stamped and
                            // attached; no copy is made.
                            TaskItemInvolved lTaskItemInvolved_New = aUnsavedChanges.InvolvedChanged;
                            lTaskItemInvolved_New.CreatedByID = aEnvironment.CurrentUserId;
                            lTaskItemInvolved_New.CreationDate = DateTime.Now;

                            lTaskItemInvolved_New.LastModifiedDate = DateTime.Now;
                            lTaskItemInvolved_New.LastModifiedByID = aEnvironment.CurrentUserId;

                            aTaskItem.TaskItemInvolvedEntities.Add(lTaskItemInvolved_New);

                            // A move to another project forces a new task code. It also queues for
                            // removal each report item whose report folder belongs to another
                            // project, and each attribute value bound to another project.
                            // Attributes without a ProjectID stay. The flags set here make the
                            // report item and attribute stages below run with these lists.
                            if (aTaskItem.ProjectID != lTaskItemInvolved_New.InvolvedProjectId)
                            {
                                aUnsavedChanges.ChangeTo_TaskItemCode = true;
                                int? lOriginProjectId = aTaskItem.ProjectID;
                                int? lTargetProjectId = lTaskItemInvolved_New.InvolvedProjectId;
                                aTaskItem.ProjectID = lTaskItemInvolved_New.InvolvedProjectId;
                                foreach (ReportItem lReportItem in aTaskItem.ReportItems.Where(s => s.Report.ReportCollection.Folder.ProjectID != aTaskItem.ProjectID))
                                {
                                    aUnsavedChanges.ChangeTo_ReportItems = true;
                                    aUnsavedChanges.ReportItemsRemoved.Add(lReportItem);
                                }
                                foreach (TaskItemAttributeValue lTaskItemAttributeValue in aTaskItem.TaskItemAttributeValues.Where(s => s.Attribute.ProjectID != null && s.Attribute.ProjectID.Value != aTaskItem.ProjectID))
                                {
                                    aUnsavedChanges.ChangeTo_AttributeValues = true;
                                    aUnsavedChanges.AttributeValuesRemoved.Add(lTaskItemAttributeValue);
                                }
                                
                                
                                if (!lIsNewEntry)
                                {
                                    string lOriginProject = string.Empty;
                                    string lTargetProject = string.Empty;

                                    if(lOriginProjectId != null)
                                    {
                                        // A project name stays an empty string when its ID is null
                                        // or no project matches.
                                        Project lOriginProjectEntity = aContext.Projects.Include(s => s.UserRightsProject).FirstOrDefault(s => s.ProjectID == lOriginProjectId.Value);
                                        if (lOriginProjectEntity != null)
                                            lOriginProject = lOriginProjectEntity.ProjectComplete;
                                    }

                                    if (lTargetProjectId != null)
                                    {
                                        Project lTargetProjectEntity = aContext.Projects.Include(s => s.UserRightsProject).FirstOrDefault(s => s.ProjectID == lTargetProjectId.Value);
                                        if (lTargetProjectEntity != null)
                                            lTargetProject = lTargetProjectEntity.ProjectComplete;
                                    }

                                    // Inserted at index 0 so that the project change heads this
                                    // save's log entries.
                                    lTaskItemLogsToCreate.Insert(0, new TaskItemLog(LogModule.TaskItem, LogMethod.Update, LogType.TaskItemProject, lOriginProject, lTargetProject));
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    aStatus = Status_TaskItemSaving.Error_SavingTaskItemInvolved;
                    aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveTaskItem", string.Format("Error during saving new Involved with EmployeProjectDataID: {0} for TaskItemID: {1}.", aUnsavedChanges.InvolvedChanged.EmployeeProjectDataID, aTaskItem.TaskItemID));
                    throw;
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }

                try
                {
                    // A type change applies only when the ID differs. An ID missing from the
                    // database throws and ends the save with Error_SavingTaskItemType. The
                    // navigation property and the foreign key are both set, so they agree before
                    // saving.
                    if (aUnsavedChanges.ChangeTo_TaskType && aTaskItem.TaskItemTypeID != aUnsavedChanges.TaskTypeIdChanged)
                    {
                        var lTaskItemType = aContext.TaskItemTypes.FirstOrDefault(s => s.TaskItemTypeID == aUnsavedChanges.TaskTypeIdChanged);
                        if (lTaskItemType != null)
                        {
                            if (!lIsNewEntry)
                            {
                                lTaskItemLogsToCreate.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Update, LogType.PrimaryTaskItemType, aTaskItem.TaskItemType != null ? aTaskItem.TaskItemType.DisplayName : string.Empty, lTaskItemType.DisplayName));
                            }
                            aTaskItem.TaskItemType = lTaskItemType;
                            aTaskItem.TaskItemTypeID = lTaskItemType.TaskItemTypeID;
                        }
                        else
                        {
                            throw new Exception(string.Format("TaskItemTypeID: {0} not found in Database.", aUnsavedChanges.TaskTypeIdChanged));
                        }
                    }
                }
                catch (Exception)
                {
                    aStatus = Status_TaskItemSaving.Error_SavingTaskItemType;
                    aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveTaskItem", string.Format("Error during saving new TaskItemType with ID: {0} for TaskItemID: {1}.", aUnsavedChanges.TaskTypeIdChanged, aTaskItem.TaskItemID));
                    throw;
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }

                try
                {
                    // Same rules as for the type, failing with Error_SavingTaskItemPriority.
                    if (aUnsavedChanges.ChangeTo_TaskPriority && aTaskItem.TaskItemPriorityID != aUnsavedChanges.TaskPriorityIdChanged)
                    {
                        var lTaskItemPriority = aContext.TaskItemPriorities.FirstOrDefault(s => s.TaskItemPriorityID == aUnsavedChanges.TaskPriorityIdChanged);
                        if (lTaskItemPriority != null)
                        {
                            if (!lIsNewEntry)
                            {
                                lTaskItemLogsToCreate.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Update, LogType.PrimaryTaskItemPriority, aTaskItem.TaskItemPriority != null ? aTaskItem.TaskItemPriority.DisplayName : string.Empty, lTaskItemPriority.DisplayName));
                            }
                            aTaskItem.TaskItemPriority = lTaskItemPriority;
                            aTaskItem.TaskItemPriorityID = lTaskItemPriority.TaskItemPriorityID;
                        }
                        else
                        {
                            throw new Exception(string.Format("TaskItemPriorityID: {0} not found in Database.", aUnsavedChanges.TaskPriorityIdChanged));
                        }
                    }
                }
                catch (Exception)
                {
                    aStatus = Status_TaskItemSaving.Error_SavingTaskItemPriority;
                    aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveTaskItem", string.Format("Error during saving new TaskItemPriority with ID: {0} for TaskItemID: {1}.", aUnsavedChanges.TaskPriorityIdChanged, aTaskItem.TaskItemID));
                    throw;
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }

                try
                {
                    // Same rules as for the type, failing with Error_SavingTaskItemStatus.
                    if (aUnsavedChanges.ChangeTo_TaskStatus && aTaskItem.TaskItemStatusID != aUnsavedChanges.TaskStatusIdChanged)
                    {
                        var lTaskItemStatus = aContext.TaskItemStatus.FirstOrDefault(s => s.TaskItemStatusID == aUnsavedChanges.TaskStatusIdChanged);
                        if (lTaskItemStatus != null)
                        {
                            if (!lIsNewEntry)
                            {
                                lTaskItemLogsToCreate.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Update, LogType.PrimaryTaskItemStatus, aTaskItem.TaskItemStatus != null ? aTaskItem.TaskItemStatus.DisplayName : string.Empty, lTaskItemStatus.DisplayName));
                            }
                            aTaskItem.TaskItemStatus = lTaskItemStatus;
                            aTaskItem.TaskItemStatusID = lTaskItemStatus.TaskItemStatusID;
                        }
                        else
                        {
                            throw new Exception(string.Format("TaskItemStatusID: {0} not found in Database.", aUnsavedChanges.TaskStatusIdChanged));
                        }
                    }
                }
                catch (Exception)
                {
                    aStatus = Status_TaskItemSaving.Error_SavingTaskItemStatus;
                    aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveTaskItem", string.Format("Error during saving new TaskItemStatus with ID: {0} for TaskItemID: {1}.", aUnsavedChanges.TaskStatusIdChanged, aTaskItem.TaskItemID));
                    throw;
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }

                try
                {
                    // Only a switch to read is logged, and only for existing tasks; switching back
                    // to unread changes the value without an entry.
                    if (aUnsavedChanges.ChangeTo_ReadByResponsible && aTaskItem.ReadByInvolved != aUnsavedChanges.ReadByInvolvedChanged)
                    {
                        if (!lIsNewEntry && aUnsavedChanges.ReadByInvolvedChanged)
                        {
                            lTaskItemLogsToCreate.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.New, LogType.ReadByResponsible, aTaskItem.ReadByInvolved.ToString(), aUnsavedChanges.ReadByInvolvedChanged.ToString()));
                        }
                        aTaskItem.ReadByInvolved = aUnsavedChanges.ReadByInvolvedChanged;
                    }

                    // Subject, phone, mail and location each apply only when flagged and
                    // different, and log old and new text for existing tasks.
                    if (aUnsavedChanges.ChangeTo_Subject && aTaskItem.Subject != aUnsavedChanges.SubjectChanged)
                    {
                        if (!lIsNewEntry)
                        {
                            lTaskItemLogsToCreate.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Update, LogType.Subject, aTaskItem.Subject, aUnsavedChanges.SubjectChanged));
                        }
                        aTaskItem.Subject = aUnsavedChanges.SubjectChanged;
                    }

                    if (aUnsavedChanges.ChangeTo_Phone && aTaskItem.Phone != aUnsavedChanges.PhoneChanged)
                    {
                        if (!lIsNewEntry)
                        {
                            lTaskItemLogsToCreate.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Update, LogType.Phone, aTaskItem.Phone, aUnsavedChanges.PhoneChanged));
                        }
                        aTaskItem.Phone = aUnsavedChanges.PhoneChanged;
                    }

                    if (aUnsavedChanges.ChangeTo_Mail && aTaskItem.Mail != aUnsavedChanges.MailChanged)
                    {
                        if (!lIsNewEntry)
                        {
                            lTaskItemLogsToCreate.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Update, LogType.Mail, aTaskItem.Mail, aUnsavedChanges.MailChanged));
                        }
                        aTaskItem.Mail = aUnsavedChanges.MailChanged;
                    }

                    if (aUnsavedChanges.ChangeTo_Location && aTaskItem.Location != aUnsavedChanges.LocationChanged)
                    {
                        if (!lIsNewEntry)
                        {
                            lTaskItemLogsToCreate.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Update, LogType.Location, aTaskItem.Location, aUnsavedChanges.LocationChanged));
                        }
                        aTaskItem.Location = aUnsavedChanges.LocationChanged;
                    }
                    if (aUnsavedChanges.ChangeTo_Locked && aTaskItem.LockedForInvolved != aUnsavedChanges.LockedChanged)
                    {
                        // Locking is logged even on a new task, unlocking only on an existing one.
                        // New marks a lock and Delete an unlock, neither with values. A new task
                        // saved unlocked gets no entry.
                        if (!lIsNewEntry || aUnsavedChanges.LockedChanged)
                        {
                            LogMethod lLogMethod = LogMethod.Delete;
                            if (aUnsavedChanges.LockedChanged)
                                lLogMethod = LogMethod.New;
                            lTaskItemLogsToCreate.Add(new TaskItemLog(LogModule.TaskItem, lLogMethod, LogType.IsLocked, null, null));
                        }

                        aTaskItem.LockedForInvolved = aUnsavedChanges.LockedChanged;
                    }
                }
                catch (Exception)
                {
                    aStatus = Status_TaskItemSaving.Error_SavingTaskItemCoreData;
                    aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveTaskItem", string.Format("Error during saving new CoreData for TaskItemID: {0}.", aTaskItem.TaskItemID));
                    throw;
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }

                try
                {
                    // Set only when the task switches to all-day. It then suppresses the end-time
                    // entry below, but the end itself is still written.
                    bool lIsAllDayChanged = false;
                    if (aUnsavedChanges.ChangeTo_IsAllDay && aTaskItem.IsAllDay != aUnsavedChanges.IsAllDayChanged)
                    {
                        if (!lIsNewEntry)
                        {
                            lTaskItemLogsToCreate.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Update, LogType.IsAllDay, aTaskItem.IsAllDay.ToString(), aUnsavedChanges.IsAllDayChanged.ToString()));
                        }
                        aTaskItem.IsAllDay = aUnsavedChanges.IsAllDayChanged;
                        if (aTaskItem.IsAllDay == true)
                        {
                            lIsAllDayChanged = true;
                        }
                    }

                    // A date part equal to DateTime.MinValue marks a time entered without a date,
                    // and such a time is placed on an anchor date. The anchor is the new end if
                    // that was changed with a real date. Otherwise it is the stored end, if the
                    // change set's end has a real date. Otherwise it is today.
                    if (aUnsavedChanges.ChangeTo_StartDateTime)
                    {
                        DateTime lDateTimeForStartDate = DateTime.Now;
                        if (aUnsavedChanges.ChangeTo_EndDateTime && aUnsavedChanges.EndDateTimeChanged.Date != DateTime.MinValue)
                        {
                            lDateTimeForStartDate = aUnsavedChanges.EndDateTimeChanged;
                        }
                        else if (aUnsavedChanges.EndDateTimeChanged.Date != DateTime.MinValue)
                        {
                            lDateTimeForStartDate = aTaskItem.EndDateTime;
                        }

                        // Check if new StartDateTime is only Time without Date
                        if (aUnsavedChanges.StartDateTimeChanged.Date == DateTime.MinValue)
                        {
                            
                            // Seconds are set to zero. Example: a start of 09:30 with no date and
                            // a changed end on day D becomes D at 09:30:00.
                            aUnsavedChanges.StartDateTimeChanged = new DateTime(lDateTimeForStartDate.Year, lDateTimeForStartDate.Month, lDateTimeForStartDate.Day,  aUnsavedChanges.StartDateTimeChanged.Hour, aUnsavedChanges.StartDateTimeChanged.Minute,00);
                        }
                        else if (aUnsavedChanges.StartDateTimeChanged.Date == DateTime.MinValue)
                        {
                            aUnsavedChanges.StartDateTimeChanged = lDateTimeForStartDate.Date;
                        }

                        // The start is written only when it differs from the stored value.
                        if (aTaskItem.StartDateTime != aUnsavedChanges.StartDateTimeChanged)
                        {
                            if (!lIsNewEntry)
                            {
                                lTaskItemLogsToCreate.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Update, LogType.StartDateTime, aTaskItem.StartDateTime.ToString(), aUnsavedChanges.StartDateTimeChanged.ToString()));
                            }
                            aTaskItem.StartDateTime = aUnsavedChanges.StartDateTimeChanged;
                        }
                    }

                    // The end is resolved after the start, so when both arrive as bare times the
                    // end is anchored on the already resolved start. Example: 09:00 and 17:00,
                    // both undated and both flagged. The start's anchor is today, giving today
                    // 09:00. The end then takes that date, giving today 17:00.
                    if (aUnsavedChanges.ChangeTo_EndDateTime)
                    {
                        DateTime lDateTimeForEndDate = DateTime.Now;
                        if (aUnsavedChanges.ChangeTo_StartDateTime && aUnsavedChanges.StartDateTimeChanged.Date != DateTime.MinValue)
                        {
                            lDateTimeForEndDate = aUnsavedChanges.StartDateTimeChanged;
                        }
                        else if (aUnsavedChanges.StartDateTimeChanged.Date != DateTime.MinValue)
                        {
                            lDateTimeForEndDate = aTaskItem.StartDateTime;
                        }

                        // Check if new EndDateTime is only Time without Date
                        if (aUnsavedChanges.EndDateTimeChanged.Date == DateTime.MinValue)
                        {
                            aUnsavedChanges.EndDateTimeChanged = new DateTime(lDateTimeForEndDate.Year, lDateTimeForEndDate.Month, lDateTimeForEndDate.Day, aUnsavedChanges.EndDateTimeChanged.Hour, aUnsavedChanges.EndDateTimeChanged.Minute, 00);
                        }
                        else if (aUnsavedChanges.EndDateTimeChanged.Date == DateTime.MinValue)
                        {
                            aUnsavedChanges.EndDateTimeChanged = lDateTimeForEndDate.Date;
                        }

                        // Unlike the start, the end is written whenever it is flagged. The entry
                        // needs a real difference, an existing task and no switch to all-day.
                        if (aTaskItem.EndDateTime != aUnsavedChanges.EndDateTimeChanged && !lIsNewEntry && !lIsAllDayChanged)
                        {
                            lTaskItemLogsToCreate.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Update, LogType.EndDateTime, aTaskItem.EndDateTime.ToString(), aUnsavedChanges.EndDateTimeChanged.ToString()));
                        }
                        aTaskItem.EndDateTime = aUnsavedChanges.EndDateTimeChanged;
                    }
                }
                catch (Exception)
                {
                    aStatus = Status_TaskItemSaving.Error_SavingTaskItemDateTime;
                    aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveTaskItem", string.Format("Error during saving new DateTimes for TaskItemID: {0}.", aTaskItem.TaskItemID));
                    throw;
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }

                try
                {
                    // A null time span removes the reminder, and values are stored as ticks.
                    // Existing tasks get New, Update or Delete entries without comparing old and
                    // new values, so saving the same reminder again still logs an Update.
                    if (aUnsavedChanges.ChangeTo_ReminderInfo)
                    {
                        if (aUnsavedChanges.ReminderInfoTimeSpanForChange != null)
                        {
                            if (!lIsNewEntry)
                            {
                                LogMethod lMethod = LogMethod.New;
                                if(aTaskItem.ReminderTimeSpanTicks != null)
                                {
                                    lMethod = LogMethod.Update;
                                }
                                lTaskItemLogsToCreate.Add(new TaskItemLog(LogModule.TaskItem, lMethod, LogType.ReminderTimeSpanTicks, aTaskItem.ReminderTimeSpanTicks == null ? string.Empty : aTaskItem.ReminderTimeSpanTicks.ToString(), aUnsavedChanges.ReminderInfoTimeSpanForChange.Value.Ticks.ToString()));
                            }
                            aTaskItem.ReminderTimeSpanTicks = aUnsavedChanges.ReminderInfoTimeSpanForChange.Value.Ticks;
                        }
                        else
                        {
                            if (!lIsNewEntry)
                            {
                                lTaskItemLogsToCreate.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Delete, LogType.ReminderTimeSpanTicks, aTaskItem.ReminderTimeSpanTicks == null ? string.Empty : aTaskItem.ReminderTimeSpanTicks.ToString(), string.Empty));
                            }

                            aTaskItem.ReminderTimeSpanTicks = null;
                        }
                    }
                }
                catch (Exception)
                {
                    aStatus = Status_TaskItemSaving.Error_SavingTaskItemReminderInfo;
                    aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveTaskItem", string.Format("Error during saving new ReminderInfo for TaskItemID: {0}.", aTaskItem.TaskItemID));
                    throw;
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }

                try
                {
                    // Only the plain text is compared, and the RTF is copied along with it. A
                    // change to the RTF alone, with identical text, is therefore not written.
                    if (aUnsavedChanges.ChangeTo_Description && aTaskItem.Description != aUnsavedChanges.DescriptionTextChanged)
                    {
                        if (!lIsNewEntry)
                        {
                            lTaskItemLogsToCreate.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Update, LogType.Description, aTaskItem.Description, aUnsavedChanges.DescriptionTextChanged));
                        }
                        aTaskItem.Description = aUnsavedChanges.DescriptionTextChanged;
                        aTaskItem.DescriptionRTF = aUnsavedChanges.DescriptionRtfChanged;
                    }
                }
                catch (Exception)
                {
                    aStatus = Status_TaskItemSaving.Error_SavingTaskItemDescription;
                    aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveTaskItem", string.Format("Error during saving new Description for TaskItemID: {0}.", aTaskItem.TaskItemID));
                    throw;
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }

                try
                {
                    // Same rule as for the description: the text decides, and the RTF follows.
                    if (aUnsavedChanges.ChangeTo_InternalNote && aTaskItem.InternalAnnotation != aUnsavedChanges.InternalNoteTextChanged)
                    {
                        if (!lIsNewEntry)
                        {
                            lTaskItemLogsToCreate.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Update, LogType.InternalNote, aTaskItem.InternalAnnotation, aUnsavedChanges.InternalNoteTextChanged));
                        }
                        aTaskItem.InternalAnnotation = aUnsavedChanges.InternalNoteTextChanged;
                        aTaskItem.InternalAnnotationRTF = aUnsavedChanges.InternalNoteRtfChanged;
                    }
                }
                catch (Exception)
                {
                    aStatus = Status_TaskItemSaving.Error_SavingTaskItemInternalNote;
                    aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveTaskItem", string.Format("Error during saving new Internal Note for TaskItemID: {0}.", aTaskItem.TaskItemID));
                    throw;
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }
                // A code is generated for every new task, and for any task that the involved
                // change moved to another project.
                if (lIsNewEntry || aUnsavedChanges.ChangeTo_TaskItemCode)
                {
                    try
                    {
                        // The value is discarded. The line throws when no project matches the
                        // task's ProjectID, which ends the save with Error_GettingTaskItemCode.
                        _ = aContext.Projects.FirstOrDefault(s => s.ProjectID == aTaskItem.ProjectID).ProjectShort;


                        string lSuffix = "000"; //default

                        // The codes of all the project's tasks are read from the database to find
                        // the highest suffix.
                        List<TaskItem> lTaskItems = aContext.TaskItems.Where(s => s.ProjectID == aTaskItem.ProjectID).ToList();


                        if (lTaskItems.Any())
                        {
                            // Codes are ranked by the length of their last dot-separated segment,
                            // then by that segment as text, so the longest and then greatest
                            // segment comes last. Codes 009 and 012 give 013; adding 1000 ranks it
                            // last and gives 1001.
                            string lStringWithMaxValue = lTaskItems.Select(s => s.TaskItemCode).OrderBy(s => s == null ? 0 : s.Split('.').Last().Length).ThenBy(s => s == null ? string.Empty : s.Split('.').Last()).Last();
                            if (lStringWithMaxValue.Contains("."))
                            {
                                lStringWithMaxValue = lStringWithMaxValue.Split('.').Last();
                            }

                            if (int.TryParse(lStringWithMaxValue, out int lParseValue))
                            {
                                lParseValue++;
                                lSuffix = lParseValue.ToString("D3");
                            }
                            else
                            {
                                // A highest code that is not numeric stops the save instead of
                                // reusing a suffix.
                                throw new Exception(string.Format("Could not parse Last TaskItemCode: {0}", string.IsNullOrWhiteSpace(lStringWithMaxValue) ? "NULL" : lStringWithMaxValue)); 
                            }

                        }
                        else
                        {
                            // The first task of a project gets 001.
                            lSuffix = "001";
                        }

                        if (!lIsNewEntry)
                        {
                            // The code entry goes directly behind the first queued entry, or at
                            // the head of an empty list. On an existing task that changed project,
                            // that first entry is the project change.
                            int lIndex = 0;
                            if(lTaskItemLogsToCreate.Any())
                            {
                                lIndex = 1;
                            }
                            lTaskItemLogsToCreate.Insert(lIndex,new TaskItemLog(LogModule.TaskItem, LogMethod.Update, LogType.TaskItemCode, aTaskItem.TaskItemCode, string.Format("{0}", lSuffix)));
                        }
                        // Formatting with a single placeholder leaves the suffix unchanged, so the
                        // stored code is just the number, such as 013.
                        aTaskItem.TaskItemCode = string.Format("{0}", lSuffix);
                    }
                    catch (Exception)
                    {
                        aStatus = Status_TaskItemSaving.Error_GettingTaskItemCode;
                        aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveTaskItem", string.Format("Error during getting TaskItemCode for TaskItemID: {0}.", aTaskItem.TaskItemID));
                        throw;
                    }
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }
                if (aUnsavedChanges.ChangeTo_ReportItems)
                {
                    // Each sibling save receives the shared log list and overwrites aStatus
                    // through its out parameter. If one throws, the outer catch keeps the status
                    // it set unless that is still NoErrors.
                    SaveTaskItemLinkedReportItems(aEnvironment, aTaskItem, aUnsavedChanges, aContext, lTaskItemLogsToCreate, out aStatus);
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }
                if (aUnsavedChanges.ChangeTo_Images)
                {
                    SaveTaskItemImages(aEnvironment, aTaskItem, aUnsavedChanges, lIsNewEntry, aContext, lTaskItemLogsToCreate, out aStatus);
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }
                if (aUnsavedChanges.ChangeTo_Documents)
                {
                    SaveTaskItemDocuments(aEnvironment, aTaskItem, aUnsavedChanges, lIsNewEntry, aContext, lTaskItemLogsToCreate, out aStatus);
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }
                if (aUnsavedChanges.ChangeTo_AttributeValues)
                {
                    SaveTaskItemAttributes(aEnvironment, aTaskItem, aUnsavedChanges, lIsNewEntry, aContext, lTaskItemLogsToCreate, out aStatus);
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }
                if (aUnsavedChanges.TaskItemCommentChanged)
                {
                    // Runs under the same flag that SaveTaskItemComment checks again on its own.
                    SaveTaskItemComment(aEnvironment, aTaskItem,  aUnsavedChanges, aContext, lTaskItemLogsToCreate,out aStatus);
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }

                try
                {
                    // The current user's read state is logged before the entries are attached:
                    // ReadByUserChanged true logs New, and false logs Delete.
                    if (aUnsavedChanges.ChangeTo_ReadByUser)
                    {
                        if (aUnsavedChanges.ReadByUserChanged)
                        {
                            lTaskItemLogsToCreate.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.New, LogType.ReadHistory, null, null));
                        }
                        else if(!aUnsavedChanges.ReadByUserChanged)
                        {
                            lTaskItemLogsToCreate.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.Delete, LogType.ReadHistory, null, null));
                        }
                    }

                    // Queued entries join the task's graph here and are inserted by the
                    // SaveChanges below.
                    foreach (TaskItemLog lTaskItemLog in lTaskItemLogsToCreate)
                    {
                        aTaskItem.TaskItemLogs.Add(lTaskItemLog);
                    }
                }
                catch (Exception)
                {
                    aStatus = Status_TaskItemSaving.Error_AddingTaskItemLogs;
                    aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveTaskItem", string.Format("Error during adding of TaskItemLogs to TaskItemID: {0}.", aTaskItem.TaskItemID));
                    throw;
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }

                try
                {
                    // The involved collection is loaded explicitly when TaskItemInvolved is null,
                    // because the work log call below reads its EmployeeProjectDataID.
                    if (aTaskItem.TaskItemInvolved == null)
                    {
                        aContext.Entry(aTaskItem).Collection(c => c.TaskItemInvolvedEntities).Load();
                    }
                    
                    // A work log failure is recorded as Error_SavingWorkLog but not rethrown, so
                    // the save continues. A later failing stage overwrites that status; a fully
                    // successful save ends with it.
                    if (lIsNewEntry)
                    {
                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.TaskItem, Gartetix.GartetixX.EntityLogging.Logs.WorkLogMethod.New, string.Format("Saving new TaskItem {0}", aTaskItem.TaskItemCodeFormatted), aTaskItem.TaskItemInvolved.EmployeeProjectDataID);
                    }
                    else
                    {
                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.TaskItem, WorkLogMethod.Edit, string.Format("Saving TaskItem {0}", aTaskItem.TaskItemCodeFormatted), aTaskItem.TaskItemInvolved.EmployeeProjectDataID);
                    }

                    WorkLogger.Instance.LogBulkCommit(aEnvironment, aContext);
                }
                catch (Exception exc)
                {
                    aStatus = Status_TaskItemSaving.Error_SavingWorkLog;
                    aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveTaskItem for: " + aTaskItem.TaskItemID.ToString(), "Error while committing TaskItem-WorkLog.", exc);
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }

                // Eine schon offene Transaktion endet auf diesem Thread nicht: dann wird in ihr gespeichert, der Aufrufer schließt sie ab
                using (var dbContextTransaction = aContext.Database.CurrentTransaction == null ? aContext.Database.BeginTransaction() : null)
                {
                    try
                    {
                        // The modification stamp is set on every save that gets this far, even
                        // when no field changed.
                        aTaskItem.LastModifiedDate = DateTime.Now;
                        aTaskItem.LastModifiedByID = aEnvironment.CurrentUserId;
                        // SaveChanges runs before the SQL below, so the statements use the
                        // TaskItemID stored by this save, including a new task's.
                        aContext.SaveChanges();
                    }
                    catch (Exception)
                    {
                        aStatus = Status_TaskItemSaving.Error_SaveChanges;
                        aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveTaskItem for: " + aTaskItem.TaskItemID.ToString(), "Error during SaveChanges.");
                        throw;
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    try
                    {
                        string lSql = string.Empty;
                        // Any change other than the read state clears the read markers of all
                        // users for this task. Entity Framework passes the placeholder values as
                        // SQL parameters.
                        if (aUnsavedChanges.ChangesApartFromUserRead)
                        {
                            lSql = "DELETE FROM TaskItemUsers WHERE TaskItem_TaskItemID = {0}";
                            aContext.Database.ExecuteSqlCommand(lSql, aTaskItem.TaskItemID);
                        }

                        if (aUnsavedChanges.ChangeTo_ReadByUser)
                        {
                            lSql = "SELECT COUNT(*) FROM TaskItemUsers WHERE TaskItem_TaskItemID = {0} AND User_UserID = {1}";
                            // Example: an edit that also marks the task read first clears all
                            // markers, finds a count of 0 and inserts this user's row. Marking a
                            // task unread that has a row deletes only this user's row.
                            int lAlreadyReadStateCounter = aContext.Database.SqlQuery<int>(lSql, aTaskItem.TaskItemID, aEnvironment.CurrentUserId).Single();

                            if (aUnsavedChanges.ReadByUserChanged && lAlreadyReadStateCounter == 0)
                            {
                                lSql = "INSERT INTO TaskItemUsers (TaskItem_TaskItemID, User_UserID) VALUES ({0}, {1})";
                                aContext.Database.ExecuteSqlCommand(lSql, aTaskItem.TaskItemID, aEnvironment.CurrentUserId);
                                lTaskItemLogsToCreate.Add(new TaskItemLog(LogModule.TaskItem, LogMethod.New, LogType.ReadHistory, null, null));
                            }
                            else if (!aUnsavedChanges.ReadByUserChanged && lAlreadyReadStateCounter > 0)
                            {
                                lSql = "DELETE FROM TaskItemUsers WHERE TaskItem_TaskItemID = {0} AND User_UserID = {1}";
                                aContext.Database.ExecuteSqlCommand(lSql, aTaskItem.TaskItemID, aEnvironment.CurrentUserId);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        aStatus = Status_TaskItemSaving.Error_SavingTaskItemCoreData;
                        aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveTaskItem", string.Format("Error during saving is read state for TaskItemID: {0}.", aTaskItem.TaskItemID));
                        throw;
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }
                    try
                    {
                        aEnvironment.Log(ErrorLogLevel.Verbose, "XControllerSave.SaveTaskItem for: " + aTaskItem.TaskItemID.ToString(), "Committing to GartetixX.");
                        // When this method opened the transaction, SaveChanges and the SQL
                        // statements are committed together here.
                        aContext.CommitAndDispose(dbContextTransaction);
                        aEnvironment.Log(ErrorLogLevel.Verbose, "XControllerSave.SaveTaskItem for: " + aTaskItem.TaskItemID.ToString(), "Committed to GartetixX");
                    }
                    catch (Exception)
                    {
                        // A failed commit is rolled back before the status is set and the
                        // exception rethrown.
                        RollbackTransactions(dbContextTransaction);
                        aStatus = Status_TaskItemSaving.Error_CommittingTransaction;
                        aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveTaskItem for: " + aTaskItem.TaskItemID.ToString(), "Error while commit TaskItem Transaction.");
                        throw;
                    }
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }
            }
            catch (Exception exc)
            {
                // Stages set their own status before rethrowing, so NoErrors here means the
                // refresh or an unguarded step failed. A new task is never refreshed and keeps
                // NoErrors, not Successfull, so such a failure on a new task reports
                // Error_RefreshingTaskItem.
                if (aStatus == Status_TaskItemSaving.NoErrors)
                {
                    if (lStatus_TaskItemRefresh != Status_TaskItemRefresh.Successfull)
                    {
                        aStatus = Status_TaskItemSaving.Error_RefreshingTaskItem;
                    }
                    else
                    {
                        aStatus = Status_TaskItemSaving.Error_Unspecified;
                    }
                }

                // The exception is logged and not rethrown.
                aEnvironment.Log(ErrorLogLevel.Warning, "XControllerSave.SaveTaskItem", string.Format("Error during saving of TaskItem {0}.", aTaskItem.TaskItemID), exc);
            }
            // Returned after success and failure alike; only aStatus tells them apart.
            return aTaskItem;
        }
    }
}
