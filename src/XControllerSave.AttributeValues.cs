/*
 * Writes one owning entity's pending attribute-value changes (new, modified and deleted values) to
 * the database through the Entity Framework context. The work runs inside the caller's
 * transaction, or inside one the method opens itself. SaveUnsavedAttributeValueChanges handles new
 * values first, then modified, then deleted. For ReportItem and TaskItem owners, each change also
 * becomes a history log on the owner through HandleLogsForAttributeValue. Every change is appended
 * to the shared WorkLogger singleton, which is bulk-committed only after SaveChanges and any own
 * commit succeed. A failure in these steps rolls back a transaction the method opened, clears the
 * pending work-log entries and returns false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Gartetix.GartetixX.Data;
using Gartetix.GartetixX.Data.UnsavedChanges;
using Gartetix.GartetixX.EntityLogging;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerSave
    {
        #region Private Methods

        /// <summary>
        /// Looks up a single attribute value row by its ID in the table that belongs to aType. It
        /// returns null when no row has that ID. Any type without a case, and any query failure, is
        /// logged with the ID and type and then rethrown to the caller.
        /// </summary>
        private static AttributeValue GetAttributeValueFromDatabase(CurrentUserEnvironment aEnvironment, int aValueId, AttributeValueCollectionType aType, Entities aContext)
        {
            // Stays null when FirstOrDefault finds no match, so a missing row is reported as null
            // rather than as an exception.
            AttributeValue lAttributeValue = null;
            try
            {
                // Each owner type has its own table and its own key column, so the same ID means
                // different rows per type; for example, Plan with ID 7 reads PlanAttributeValues
                // where PlanAttributeValueID is 7.
                switch (aType)
                {
                    case AttributeValueCollectionType.Folder:
                        lAttributeValue = aContext.FolderAttributeValues.FirstOrDefault(s => s.FolderAttributeValueID == aValueId);
                        break;
                    case AttributeValueCollectionType.Project:
                        lAttributeValue = aContext.ProjectAttributeValues.FirstOrDefault(s => s.ProjectAttributeValueID == aValueId);
                        break;
                    case AttributeValueCollectionType.Image:
                        lAttributeValue = aContext.ImageAttributeValues.FirstOrDefault(s => s.ImageAttributeValueID == aValueId);
                        break;
                    case AttributeValueCollectionType.Plan:
                        lAttributeValue = aContext.PlanAttributeValues.FirstOrDefault(s => s.PlanAttributeValueID == aValueId);
                        break;
                    case AttributeValueCollectionType.ReportCollection:
                        lAttributeValue = aContext.ReportCollectionAttributeValues.FirstOrDefault(s => s.ReportCollectionAttributeValueID == aValueId);
                        break;
                    case AttributeValueCollectionType.ImageCollection:
                        lAttributeValue = aContext.ImageCollectionAttributeValues.FirstOrDefault(s => s.ImageCollectionAttributeValueID == aValueId);
                        break;
                    case AttributeValueCollectionType.PlanCollection:
                        lAttributeValue = aContext.PlanCollectionAttributeValues.FirstOrDefault(s => s.PlanCollectionAttributeValueID == aValueId);
                        break;
                    case AttributeValueCollectionType.Company:
                        lAttributeValue = aContext.CompanyAttributeValues.FirstOrDefault(s => s.CompanyAttributeValueID == aValueId);
                        break;
                    case AttributeValueCollectionType.Employee:
                        lAttributeValue = aContext.EmployeeAttributeValues.FirstOrDefault(s => s.EmployeeAttributeValueID == aValueId);
                        break;
                    case AttributeValueCollectionType.QRCode:
                        lAttributeValue = aContext.QRCodeAttributeValues.FirstOrDefault(s => s.QRCodeAttributeValueID == aValueId);
                        break;
                    case AttributeValueCollectionType.Report:
                        lAttributeValue = aContext.ReportAttributeValues.FirstOrDefault(s => s.ReportAttributeValueID == aValueId);
                        break;
                    case AttributeValueCollectionType.ReportItem:
                        lAttributeValue = aContext.ReportItemAttributeValues.FirstOrDefault(s => s.ReportItemAttributeValueID == aValueId);
                        break;
                    case AttributeValueCollectionType.Marker:
                        lAttributeValue = aContext.MarkerAttributeValues.FirstOrDefault(s => s.MarkerAttributeValueID == aValueId);
                        break;
                    case AttributeValueCollectionType.TaskItem:
                        lAttributeValue = aContext.TaskItemAttributeValues.FirstOrDefault(s => s.TaskItemAttributeValueID == aValueId);
                        break;
                    default:
                        // Thrown inside the try block so that an unsupported type is also logged
                        // by the catch below before it reaches the caller.
                        throw new Exception("Getting Unexpected AttributeType: " + aType.ToString());
                }
            }
            catch (Exception)
            {
                // logging
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.GetAttributeValueFromDatabase", $"Error while getting AttributeValueID {aValueId} for Type {aType}. ");
                // A bare rethrow keeps the original exception and stack trace after the error has
                // been logged.
                throw;
            }
            // Null here means the ID was not found for the chosen type.
            return lAttributeValue;
        }

        /// <summary>
        /// Records one attribute change as a history entry on the owning entity. aChangedFrom and
        /// aChangedTo are the before and after texts, and an empty string stands for the side that
        /// does not exist on create or delete. Only ReportItem and TaskItem owners receive an
        /// entry. A null owner always throws, whatever the type.
        /// </summary>
        private static void HandleLogsForAttributeValue(CurrentUserEnvironment aEnvironment, AttributeValueCollectionType aType, object aTargetEntity, string aChangedFrom, string aChangedTo, LogMethod alogMethod, Entities aContext)
        {
            if(aTargetEntity != null)
            {
                switch(aType)
                {
                    // Report item entries go through AddReportItemLogsToRoot as a one-element
                    // list, so they follow the same path as other report item logs.
                    case AttributeValueCollectionType.ReportItem:
                        // The saving status returned by AddReportItemLogsToRoot is received here
                        // but not inspected.
                        Status_ReportItemSaving lSavingStatus;
                        List<ReportItemLog> lReportItemLogs = new List<ReportItemLog>();
                        // Reads the owner's Report navigation for ReportCode, so the Report must
                        // be loaded; the save method makes sure of this when it fetches the
                        // ReportItem.
                        lReportItemLogs.Add(new ReportItemLog(aEnvironment, LogModule.ReportItem_Details, alogMethod, LogType.ReportItem_Attribute, aChangedFrom, aChangedTo, ((ReportItem)aTargetEntity).ReportID, ((ReportItem)aTargetEntity).Report.ReportCode, aContext));
                        AddReportItemLogsToRoot(aEnvironment, (ReportItem)aTargetEntity, lReportItemLogs, aContext, out lSavingStatus);
                        break;
                    case AttributeValueCollectionType.TaskItem:
                        ((TaskItem)aTargetEntity).TaskItemLogs.Add(new TaskItemLog(LogModule.WorkLog_Details, alogMethod, LogType.ReportItem_Attribute, aChangedFrom, aChangedTo));
                        break;
                    // Every other owner type gets no entity-level log; only the work log records
                    // its changes.
                    default:
                        break;
                }
            }
            else
            {
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.HandleLogsForAttributeValue", $"Logs could not be attached for TaretEntityID NULL and Type {aType}. ");
                // In the save method this throw lands in the current phase's catch, is rethrown,
                // and makes the whole save fail and roll back.
                throw new Exception("Could not add Logs as TargetEntity is null.");
            }
        }
        #endregion Private Methods

        #region Save - Public
        /// <summary>
        /// Saves Unsaved Attributes to Database.
        /// </summary>
        /// <remarks>
        /// Gets the UnsavedCHanges Object <paramref name="aUnsavedChanges"/> from containing Object and writes the attribute values to the database.<br />
        /// Change Actions are <see cref="Status_AttributeSaving"/>: New, Modify, Delete.<br />
        /// Modifications are done via <paramref name="aContext"/><br />
        /// Modifications are locked to <paramref name="aDbTransaction"/>.
        /// <para>
        /// Controller returns true or false if undone or sucess.
        /// </para>
        /// </remarks>
        public static bool SaveUnsavedAttributeValueChanges(CurrentUserEnvironment aEnvironment, UnsavedChanges_AttributeValues aUnsavedChanges, Entities aContext, WorkLogModule aWorkLogModule, out Status_AttributeSaving aStatus, DbContextTransaction aDbTransaction = null)
        {
            // Starts at NoErrors so that step-specific error codes can overwrite it. At the end it
            // is promoted to Successfull only if nothing changed it.
            aStatus = Status_AttributeSaving.NoErrors;
            // The only place this becomes false is the outer catch, so it reports whether the
            // database work got through without an exception.
            bool lSucess = true;

            // With no changes object, or no flagged changes, nothing is touched and the method
            // returns true while the status is still NoErrors.
            if (aUnsavedChanges != null && aUnsavedChanges.AttributeValuesChanged)
            {
                aEnvironment.Log(ErrorLogLevel.Detail, "XControllerSave.SaveUnsavedAttributeChanges", $"Handling Unsaved AttributeValues for TargetEntityID {aUnsavedChanges.EntityId} and Type {aUnsavedChanges.AttributeType}. ");

                // A transaction the caller passes in stays owned by the caller: this method never
                // commits, rolls back or disposes it. Only a transaction begun here is committed,
                // rolled back and disposed below.
                DbContextTransaction lDbTransaction = aDbTransaction != null ? aDbTransaction : aContext.Database.BeginTransaction();

                try
                {
                    // Holds the tracked owner entity for ReportItem and TaskItem changes, which is
                    // where history logs and the ChangesWereMade flag are attached. For every
                    // other type it stays null and is only used behind type checks.
                    object lTargetEntity = null;

                    // Get Target Entity (Type) & Attach from Context
                    switch (aUnsavedChanges.AttributeType)
                    {
                        case AttributeValueCollectionType.ReportItem:
                            // Include loads the owning Report in the same query, because report
                            // item logs need its ReportID and ReportCode.
                            lTargetEntity ??= aContext.ReportItems.Include(s => s.Report).FirstOrDefault(s => s.ReportItemID == aUnsavedChanges.EntityId);

                            // Fallback that loads the Report on its own if the Include left the
                            // navigation empty, so HandleLogsForAttributeValue can read
                            // ReportCode.
                            if (((ReportItem)lTargetEntity).Report == null)
                            {
                                ((ReportItem)lTargetEntity).Report = aContext.Reports.FirstOrDefault(s => s.ReportID == ((ReportItem)lTargetEntity).ReportID);
                            }

                            break;

                        case AttributeValueCollectionType.TaskItem:
                            // A TaskItem needs no extra navigation, because its logs are added
                            // straight to its TaskItemLogs collection.
                            lTargetEntity = aContext.TaskItems.FirstOrDefault(s => s.TaskItemID == aUnsavedChanges.EntityId);
                            break;
                        // Other owner types need no loaded entity; their values are linked by
                        // foreign key alone.
                        default:
                            break;
                    }

                    // Deleted New & Modified AttributeValues
                    try
                    {
                        /// Save New Created Attribute Values
                        foreach (AttributeValue lUnsavedAttributeValue in aUnsavedChanges.NewAttributeValues)
                        {
                            // For each pending value, a fresh entity of the owner-specific type is
                            // created and added to the context. The pending object supplies only
                            // AttributeID, Inherited, AttributeOptionID and Value.
                            AttributeValue lNewValue = null;

                            // Each case sets the foreign key to the owning entity's ID and adds
                            // the new row to its own DbSet. SaveChanges inserts all of these rows
                            // together later.
                            switch (aUnsavedChanges.AttributeType)
                            {
                                case AttributeValueCollectionType.Folder:
                                    lNewValue = new FolderAttributeValue { FolderID = aUnsavedChanges.EntityId };
                                    aContext.FolderAttributeValues.Add((FolderAttributeValue)lNewValue);
                                    break;
                                case AttributeValueCollectionType.Project:
                                    lNewValue = new ProjectAttributeValue { ProjectID = aUnsavedChanges.EntityId };
                                    aContext.ProjectAttributeValues.Add((ProjectAttributeValue)lNewValue);
                                    break;
                                case AttributeValueCollectionType.Image:
                                    lNewValue = new ImageAttributeValue { ImageID = aUnsavedChanges.EntityId };
                                    aContext.ImageAttributeValues.Add((ImageAttributeValue)lNewValue);
                                    break;
                                case AttributeValueCollectionType.Plan:
                                    lNewValue = new PlanAttributeValue { PlanID = aUnsavedChanges.EntityId };
                                    aContext.PlanAttributeValues.Add((PlanAttributeValue)lNewValue);
                                    break;
                                case AttributeValueCollectionType.ReportCollection:
                                    lNewValue = new ReportCollectionAttributeValue { ReportCollectionID = aUnsavedChanges.EntityId };
                                    aContext.ReportCollectionAttributeValues.Add((ReportCollectionAttributeValue)lNewValue);
                                    break;
                                case AttributeValueCollectionType.ImageCollection:
                                    lNewValue = new ImageCollectionAttributeValue { ImageCollectionID = aUnsavedChanges.EntityId };
                                    aContext.ImageCollectionAttributeValues.Add((ImageCollectionAttributeValue)lNewValue);
                                    break;
                                case AttributeValueCollectionType.PlanCollection:
                                    lNewValue = new PlanCollectionAttributeValue { PlanCollectionID = aUnsavedChanges.EntityId };
                                    aContext.PlanCollectionAttributeValues.Add((PlanCollectionAttributeValue)lNewValue);
                                    break;
                                case AttributeValueCollectionType.QRCode:
                                    lNewValue = new QRCodeAttributeValue { QRCodeID = aUnsavedChanges.EntityId };
                                    aContext.QRCodeAttributeValues.Add((QRCodeAttributeValue)lNewValue);
                                    break;
                                case AttributeValueCollectionType.Report:
                                    lNewValue = new ReportAttributeValue { ReportID = aUnsavedChanges.EntityId };
                                    aContext.ReportAttributeValues.Add((ReportAttributeValue)lNewValue);
                                    break;
                                case AttributeValueCollectionType.Marker:
                                    lNewValue = new MarkerAttributeValue { MarkerID = aUnsavedChanges.EntityId };
                                    aContext.MarkerAttributeValues.Add((MarkerAttributeValue)lNewValue);
                                    break;
                                case AttributeValueCollectionType.TaskItem:
                                    lNewValue = new TaskItemAttributeValue { TaskItemID = aUnsavedChanges.EntityId };
                                    aContext.TaskItemAttributeValues.Add((TaskItemAttributeValue)lNewValue);
                                    break;

                                case AttributeValueCollectionType.ReportItem:
                                    lNewValue = new ReportItemAttributeValue { ReportItemID = aUnsavedChanges.EntityId };
                                    aContext.ReportItemAttributeValues.Add((ReportItemAttributeValue)lNewValue);
                                    break;

                                case AttributeValueCollectionType.Company:
                                    // Company values attach either to the project-specific company
                                    // data or to the company itself, depending on
                                    // EntityIsProjectType; the same EntityId fills whichever key
                                    // is chosen.
                                    if(aUnsavedChanges.EntityIsProjectType)
                                    {
                                        lNewValue = new CompanyAttributeValue { CompanyProjectDataID = aUnsavedChanges.EntityId };
                                    }
                                    else
                                    {
                                        lNewValue = new CompanyAttributeValue { CompanyID = aUnsavedChanges.EntityId };
                                    }

                                    aContext.CompanyAttributeValues.Add((CompanyAttributeValue)lNewValue);
                                    break;
                                case AttributeValueCollectionType.Employee:
                                    // Same project-data or direct choice as for Company, applied
                                    // to employees.
                                    if(aUnsavedChanges.EntityIsProjectType)
                                    {
                                        lNewValue = new EmployeeAttributeValue { EmployeeProjectDataID = aUnsavedChanges.EntityId };
                                    }
                                    else
                                    {
                                        lNewValue = new EmployeeAttributeValue { EmployeeID = aUnsavedChanges.EntityId };
                                    }

                                    aContext.EmployeeAttributeValues.Add((EmployeeAttributeValue)lNewValue);
                                    break;

                                default:
                                    throw new Exception("Adding Unexpected AttributeType: " + aUnsavedChanges.AttributeType.ToString());
                            }

                            // Copies only the identifying data. Value is worked out below from the
                            // option, or from the checked raw value.
                            lNewValue.AttributeID = lUnsavedAttributeValue.AttributeID;
                            lNewValue.Inherited = lUnsavedAttributeValue.Inherited;
                            lNewValue.AttributeOptionID = lUnsavedAttributeValue.AttributeOptionID;

                            // The Attribute navigation is needed below for AttributeDataType and
                            // for the AttributeComplete text in the logs, so it is loaded by ID
                            // when it is not yet attached.
                            if (lNewValue.Attribute == null)
                            {
                                lNewValue.Attribute = aContext.Attributes.FirstOrDefault(s => s.AttributeID == lNewValue.AttributeID);
                            }

                            // The option navigation is loaded only when an option is chosen, and
                            // is used for display values in the logs.
                            if (lNewValue.AttributeOptionID != null && lNewValue.AttributeOption == null)
                            {
                                lNewValue.AttributeOption = aContext.AttributeOptions.FirstOrDefault(s => s.AttributeOptionID == lNewValue.AttributeOptionID);
                            }

                            if (lNewValue.AttributeOptionID != null)
                            {
                                // The option must belong to this attribute and not just exist. For
                                // example, option 42 is accepted for attribute 5 only if an
                                // AttributeOptions row has both AttributeID 5 and
                                // AttributeOptionID 42.
                                if (aContext.AttributeOptions.Any(s => s.AttributeID == lNewValue.AttributeID && s.AttributeOptionID == (int)lNewValue.AttributeOptionID))
                                {
                                    // Option-based values store the option ID as text, so option
                                    // 42 is stored as "42".
                                    lNewValue.Value = lNewValue.AttributeOptionID.ToString();
                                }
                                else
                                {
                                    throw new Exception(string.Format("AttributeOptionID {0} not found for AttributeID {1} for new AttributeValue.", (int)lNewValue.AttributeOptionID, lNewValue.AttributeID));
                                }
                            }
                            else
                            {
                                string lStringValue;
                                int? lIntegerValue;

                                // Incremental attributes draw their next value from the
                                // attribute's counter: CheckIncrementalValueAvailability returns
                                // the value to store and the attribute's next default. A false
                                // result aborts the whole save.
                                if (lNewValue.Attribute.AttributeDataType == AttributeDataType.Incremental)
                                {
                                    string lRealValueForDbEntry = lUnsavedAttributeValue.Value;
                                    string lNewDefaultValue;

                                    if (!lNewValue.CheckIncrementalValueAvailability(aEnvironment, aContext, aUnsavedChanges.AttributeType, out lRealValueForDbEntry, out lNewDefaultValue))
                                    {
                                        throw new Exception("IncrementalValue for AttributeValue could not be created.");
                                    }

                                    // Writes the allocated value back into the caller's pending
                                    // object, so the validation below checks the real value and
                                    // the caller's object shows it afterwards.
                                    lUnsavedAttributeValue.Value = lRealValueForDbEntry;
                                    // The attribute is tracked by the context, so its new
                                    // DefaultValue is saved by the same SaveChanges, and inside
                                    // the same transaction, as the new value.
                                    lNewValue.Attribute.DefaultValue = lNewDefaultValue;
                                }
                                else if (lNewValue.Attribute.AttributeDataType == AttributeDataType.DateTime)
                                {
                                    // DateTime input is converted to its stored form here. The
                                    // validated string below is then ignored for this type.
                                    lNewValue.Value = Attribute.ConvertAttributeDateToValue(lUnsavedAttributeValue.Value);
                                }

                                // Validation runs on the pending raw value and gives back a
                                // normalized string. Any invalid value throws and fails the whole
                                // batch.
                                if (AttributeValue.CheckIfValueIsValid(aEnvironment, lNewValue.AttributeTypeEnum, lUnsavedAttributeValue.Value, lUnsavedAttributeValue.AttributeOptionID, out lStringValue, out lIntegerValue))
                                {
                                    // DateTime values keep the converted form from above. Every
                                    // other type takes the normalized string from the check.
                                    lNewValue.Value = lNewValue.Attribute.AttributeDataType == AttributeDataType.DateTime ? lNewValue.Value : lStringValue;
                                    // This branch only runs when no option was chosen, so the
                                    // option ID stays cleared for free-value attributes.
                                    lNewValue.AttributeOptionID = null;
                                }
                                else
                                {
                                    throw new Exception("Checking Value failed.");
                                }
                            }

                            //  User & Access
                            lNewValue.CreationDate = DateTime.Now;
                            lNewValue.CreatedByID = aEnvironment.CurrentUser.UserID;
                            // Creation and modification times are read separately from local time,
                            // and both belong to the current user.
                            lNewValue.LastModifiedDate = DateTime.Now;
                            lNewValue.LastModifiedByID = aEnvironment.CurrentUser.UserID;

                            // Logging
                            if (aUnsavedChanges.AttributeType == AttributeValueCollectionType.ReportItem || aUnsavedChanges.AttributeType == AttributeValueCollectionType.TaskItem)
                            {
                                // The log text is "AttributeComplete#ValueForDataBinding", or just
                                // AttributeComplete when there is no value.
                                string lNewValueTo = string.Empty;
                                if (lNewValue.Value != null)
                                {
                                    lNewValueTo = $"{lNewValue.Attribute.AttributeComplete}#{lNewValue.ValueForDataBinding}";
                                }
                                else
                                {
                                    lNewValueTo = $"{lNewValue.Attribute.AttributeComplete}";
                                }

                                // A creation has nothing before it, so the old text is empty.
                                HandleLogsForAttributeValue(aEnvironment, aUnsavedChanges.AttributeType, lTargetEntity, string.Empty, lNewValueTo, LogMethod.CreateNew, aContext);
                            }

                            // Appended for every owner type, and held in the WorkLogger until
                            // LogBulkCommit runs after the database work succeeds.
                            WorkLogger.Instance.LogBulkAppend(aWorkLogModule, WorkLogMethod.New, $"Creating New AttributeValue {lNewValue.Attribute.AttributeComplete}#{lNewValue.ValueForDataBinding} ({aUnsavedChanges.AttributeType})", aUnsavedChanges.EntityId);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logged at Detail level and rethrown, so the outer catch handles rollback
                        // and returns false.
                        aEnvironment.Log(ErrorLogLevel.Detail, "XControllerSave.SaveUnsavedAttributeChanges", $"Error while creating new Attribute for TargetEntityId {aUnsavedChanges.EntityId} and Type {aUnsavedChanges.AttributeType}.");
                        throw;
                    }



                    /// Save Modified Attribute Values
                    try
                    {
                        // Item1 is the AttributeValue ID, Item2 the new raw value, Item3 the
                        // option ID (or null for free values) and Item4 an optional public
                        // modification date.
                        foreach (Tuple<int, string, int?, DateTime?> lChangeInfo in aUnsavedChanges.ModifiedAttributeValues)
                        {
                            AttributeValue lValueToModify = null;
                            // Fetches the tracked row for the ID. Each call overwrites aStatus, so
                            // the status reflects the most recent lookup.
                            if (RefreshAttributeValueFromContext(aEnvironment, lChangeInfo.Item1, aUnsavedChanges.AttributeType, aContext, out lValueToModify, out aStatus))
                            {
                                string lOldValueForLog = string.Empty;

                                // The old log text has to be captured before the value and option
                                // are changed below, so navigations are loaded first for the
                                // display text.
                                if (aUnsavedChanges.AttributeType == AttributeValueCollectionType.ReportItem || aUnsavedChanges.AttributeType == AttributeValueCollectionType.TaskItem)
                                {
                                    if (lValueToModify.Attribute == null)
                                    {
                                        lValueToModify.Attribute = aContext.Attributes.FirstOrDefault(s => s.AttributeID == lValueToModify.AttributeID);
                                    }

                                    if (lValueToModify.AttributeOptionID != null && lValueToModify.AttributeOption == null)
                                    {
                                        lValueToModify.AttributeOption = aContext.AttributeOptions.FirstOrDefault(s => s.AttributeOptionID == lValueToModify.AttributeOptionID);
                                    }

                                    if (lValueToModify.Value != null)
                                    {
                                        lOldValueForLog = $"{lValueToModify.AttributeComplete}#{lValueToModify.ValueForDataBinding}";
                                    }
                                    else
                                    {
                                        lOldValueForLog = $"{lValueToModify.AttributeComplete}";
                                    }

                                }


                                if (lChangeInfo.Item3 != null)
                                {
                                    // The new option must belong to the value's own attribute, the
                                    // same rule that applies to new values.
                                    if (!aContext.AttributeOptions.Any(s => s.AttributeID == lValueToModify.AttributeID && s.AttributeOptionID == (int)lChangeInfo.Item3))
                                    {
                                        throw new Exception(string.Format("AttributeOptionID {0} not found for AttributeID {1} for modifying AttributeValueID {2}.", (int)lChangeInfo.Item3, lValueToModify.AttributeID, lValueToModify.AttributeValueID));
                                    }
                                }

                                // Assigned even when null, so sending no option clears a
                                // previously chosen one.
                                lValueToModify.AttributeOptionID = lChangeInfo.Item3;

                                if (lValueToModify.AttributeOptionID != null)
                                {
                                    // As for new values, an option selection is stored as its ID
                                    // in text form.
                                    lValueToModify.Value = lValueToModify.AttributeOptionID.ToString();
                                }
                                else
                                {
                                    if (lValueToModify.Attribute.AttributeDataType == AttributeDataType.DateTime)
                                    {
                                        // Free DateTime input is converted to its stored form;
                                        // other types store Item2 unchanged.
                                        lValueToModify.Value = Attribute.ConvertAttributeDateToValue(lChangeInfo.Item2);
                                    }
                                    else
                                    {
                                        lValueToModify.Value = lChangeInfo.Item2;
                                    }
                                }

                                // A supplied date is used only if it differs from the stored one.
                                // For example, with stored 10:00 and Item4 11:00 the result is
                                // 11:00, but with Item4 10:00 or null it becomes the current time.
                                if (lChangeInfo.Item4 != null && lValueToModify.LastModifiedDatePublic != (DateTime)lChangeInfo.Item4)
                                {
                                    lValueToModify.LastModifiedDatePublic = (DateTime)lChangeInfo.Item4;
                                }
                                else
                                {
                                    lValueToModify.LastModifiedDatePublic = DateTime.Now;
                                }


                                // Logging
                                if (aUnsavedChanges.AttributeType == AttributeValueCollectionType.ReportItem || aUnsavedChanges.AttributeType == AttributeValueCollectionType.TaskItem)
                                {
                                    string lNewValueString = string.Empty;
                                    if (lValueToModify.Value != null)
                                    {
                                        lNewValueString = $"{lValueToModify.AttributeComplete}#{lValueToModify.ValueForDataBinding}";
                                    }
                                    else
                                    {
                                        lNewValueString = $"{lValueToModify.AttributeComplete}";
                                    }

                                    // Records the before and after texts built from the same
                                    // AttributeComplete#ValueForDataBinding format.
                                    HandleLogsForAttributeValue(aEnvironment, aUnsavedChanges.AttributeType, lTargetEntity, lOldValueForLog, lNewValueString, LogMethod.Modify, aContext);
                                }

                                WorkLogger.Instance.LogBulkAppend(aWorkLogModule, WorkLogMethod.Edit, $"Editing AttributeValue {lValueToModify.Attribute.AttributeComplete}#{lValueToModify.ValueForDataBinding} ({aUnsavedChanges.AttributeType} AVId:{lValueToModify.AttributeValueID})", aUnsavedChanges.EntityId);
                            }
                            else
                            {
                                // A value that cannot be found is skipped and logged rather than
                                // treated as an error, because it may have been deleted already.
                                aEnvironment.Log(ErrorLogLevel.Detail, "XControllerSave.SaveUnsavedAttributeChanges", $"Attribute not found for Modifying in context AttributeValueID {lChangeInfo.Item1} for Type {aUnsavedChanges.AttributeType}. Attribute might already be deleted.");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        aEnvironment.Log(ErrorLogLevel.Detail, "XControllerSave.SaveUnsavedAttributeChanges", $"Error while modifying AttributeValue for TargetEntityId {aUnsavedChanges.EntityId} and Type {aUnsavedChanges.AttributeType}.");
                        throw;
                    }


                    /// Delete Attribute Values
                    try
                    {
                        // Deletions run last, after new and modified values have been handled.
                        foreach (int lValueIdToDelete in aUnsavedChanges.DeletedAttributeValues)
                        {
                            AttributeValue lValueToDelete = null;
                            // Uses the same lookup as modification, and likewise overwrites
                            // aStatus on each call.
                            if (RefreshAttributeValueFromContext(aEnvironment, lValueIdToDelete, aUnsavedChanges.AttributeType, aContext, out lValueToDelete, out aStatus))
                            {
                                // Logging
                                if (aUnsavedChanges.AttributeType == AttributeValueCollectionType.ReportItem || aUnsavedChanges.AttributeType == AttributeValueCollectionType.TaskItem)
                                {
                                    // The old text is built before deletion while the entity is
                                    // still readable; the new side is empty.
                                    string lOldValueForLog = string.Empty;
                                    if (lValueToDelete.Value != null)
                                    {
                                        lOldValueForLog = $"{lValueToDelete.AttributeComplete}#{lValueToDelete.ValueForDataBinding}";
                                    }
                                    else
                                    {
                                        lOldValueForLog = $"{lValueToDelete.AttributeComplete}";
                                    }

                                    HandleLogsForAttributeValue(aEnvironment, aUnsavedChanges.AttributeType, lTargetEntity, lOldValueForLog, string.Empty, LogMethod.Delete, aContext);
                                }

                                // The work-log text is built before DeleteEntity runs, because it
                                // reads the entity's attribute and value.
                                WorkLogger.Instance.LogBulkAppend(aWorkLogModule, WorkLogMethod.Delete, $"Deleting AttributeValue {lValueToDelete.Attribute.AttributeComplete}#{lValueToDelete.ValueForDataBinding} ({aUnsavedChanges.AttributeType} AVId:{lValueToDelete.AttributeValueID})", aUnsavedChanges.EntityId);

                                // Deletion goes through the delete controller instead of removing
                                // the row from the DbSet directly. A false result aborts the whole
                                // save.
                                if (!XControllerDelete.DeleteEntity(aEnvironment, lValueToDelete, aContext))
                                {
                                    throw new Exception("Error while deleteing AttributeValue via DeleteController.");
                                }
                            }
                            else
                            {
                                // As with modification, an ID that is not found is logged and
                                // skipped.
                                aEnvironment.Log(ErrorLogLevel.Detail, "XControllerSave.SaveUnsavedAttributeChanges", $"Attribute not found for Deletion in context AttributeValueID {lValueIdToDelete} for Type {aUnsavedChanges.AttributeType}. Attribute might already be deleted.");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        aEnvironment.Log(ErrorLogLevel.Detail, "XControllerSave.SaveUnsavedAttributeChanges", $"Error while deleting AttributeValue for TargetEntityId {aUnsavedChanges.EntityId} and Type {aUnsavedChanges.AttributeType}.");
                        throw;
                    }

                    /// Need to perform a pseudo check for ReportItem if changes were made
                    if (aUnsavedChanges.AttributeType == AttributeValueCollectionType.ReportItem)
                    {
                        // Runs after all three phases so that the report item's change check sees
                        // the final set of values.
                        bool lChangesWereMade;
                        Status_ReportItemSaving lSavingStatus;

                        // A failed check sets a ReportItem-specific status and throws, so the
                        // outer catch rolls back and returns false.
                        if (!CheckForChangesWereMade(aEnvironment, (ReportItem)lTargetEntity, aContext, out lChangesWereMade, out lSavingStatus))
                        {
                            aStatus = Status_AttributeSaving.Error_UpdatingAttachedEntity_ReportItem;
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveUnsavedAttributeChanges", $"Error handling UnsavedChanges for AttributeValues while checking for Changes for {((ReportItem)lTargetEntity).ReportAndReportItemCode}.");
                            throw new Exception($"Error handling UnsavedChanges for AttributeValues while checking for Changes for {((ReportItem)lTargetEntity).ReportAndReportItemCode}.");
                        }

                        ((ReportItem)lTargetEntity).ChangesWereMade = lChangesWereMade;
                    }

                    //// Saving UserContext Changes to database
                    try
                    {
                        // Sends all inserts, updates, deletes, logs and the changed attribute
                        // defaults in one call within the transaction.
                        aContext.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        // Marks the failure as a SaveChanges error before the outer catch handles
                        // rollback.
                        aStatus = Status_AttributeSaving.Error_SaveChanges;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveUnsavedAttributeChanges", $"Could not save AttributeValues.");
                        throw;
                    }

                    // Only a transaction opened by this method is committed here; a caller's
                    // transaction stays open for the caller to commit.
                    if (aDbTransaction == null)
                    {
                        //// Save Transaction
                        try
                        {
                            aEnvironment.Log(ErrorLogLevel.AccessCheck, "XControllerSave.SaveUnsavedAttributeChanges", "Committing to GartetixX.");
                            // Commits and then disposes the transaction this method opened.
                            aContext.CommitAndDispose(lDbTransaction);
                            aEnvironment.Log(ErrorLogLevel.AccessCheck, "XControllerSave.SaveUnsavedAttributeChanges", "Committed to GartetixX");
                        }
                        catch (Exception ex)
                        {
                            aStatus = Status_AttributeSaving.Error_CommittingTransaction;
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveUnsavedAttributeChanges", "Error while commit User Transaction to GartetixX.");
                            throw;
                        }
                    }

                    //// Save/Commit WorkLog
                    if(lSucess)
                    {
                        try
                        {
                            // Runs after the database work has succeeded, and writes the appended
                            // work-log entries using the same context.
                            WorkLogger.Instance.LogBulkCommit(aEnvironment, aContext);
                        }
                        catch (Exception ex)
                        {
                            // A work-log failure only changes the status and discards the pending
                            // entries. It neither rethrows nor changes the return value, so the
                            // saved attribute data remains committed.
                            aStatus = Status_AttributeSaving.Error_SavingWorkLog;
                            // Clears the entries so that they are not carried into a later
                            // LogBulkCommit.
                            WorkLogger.Instance.ClearWorkLogEntries();
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveUnsavedAttributeChanges", "Error while commit User-WorkLog.", ex);
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Rolls back only a transaction opened here; a caller's transaction is left
                    // for the caller to roll back.
                    if (aDbTransaction == null)
                    {
                        // Rollback all changes if Error, only if transaction started here
                        RollbackTransactions(lDbTransaction);
                    }

                    // Logging
                    WorkLogger.Instance.ClearWorkLogEntries();

                    // Failures are logged and absorbed, so callers learn of them from the returned
                    // bool and the status rather than from an exception.
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveUnsavedAttributeChanges", $"Error preparing AttributeValue.", ex);
                    // Callers see failure through the false return value; the status may hold a
                    // step-specific error code.
                    lSucess = false;

                }

                finally
                {
                    // Disposes the transaction this method opened, on both the success and the
                    // failure paths.
                    if (aDbTransaction == null && lDbTransaction != null)
                    {
                        lDbTransaction.Dispose();
                    }
                }

                // Only a status still at NoErrors is promoted to Successfull; error statuses set
                // by the steps above are kept.
                if (aStatus == Status_AttributeSaving.NoErrors)
                {
                    aStatus = Status_AttributeSaving.Successfull;
                }
            }
            // True unless the outer catch ran, including the case where no changes were pending.
            return lSucess;
        }
        #endregion
    }
}
