/*
 * Saves licence settings and templates inside explicit database transactions, records timing
 * measurement points on a shared global context, and provides helpers for building log entries,
 * rolling back and clearing a context. SaveAndUpdateLicenceCoreData and SaveTemplateX follow the
 * same order: open a transaction on the caller's context, stage changes and work-log entries, call
 * SaveChanges, then CommitAndDispose. Each returns a Boolean and reports the first failure through
 * an out status. SaveTemplateX calls RefreshTemplateFromContext to load the stored row before
 * copying edited fields onto it. SaveMeasurementPoint works instead on CurrentState.GlobalContext,
 * one caller at a time through CurrentState.GlobalContextThrottler, and keeps unfinished points in
 * the caller's environment between calls.
 */
using Newtonsoft.Json;
using Gartetix.GartetixX.Constants;
using Gartetix.GartetixX.Crypto;
using Gartetix.GartetixX.EntityLogging;
using Gartetix.GartetixX.Log;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerSave
    {
        #region Prepare Processing Steps

        /// <summary>
        /// These step counts are public, mutable statics, so any code can reassign them, and the
        /// new value is then seen by every later reader in the process.
        /// </summary>
        public static int StepsToCompleteReportItemSave = 16;
        public static int SaveReportItemContent_Steps = 10;
        public static int SaveNewReportItemImages_Steps = 15;
        public static int SaveReportItemAddReportItemDocuments_Steps = 13;
        public static int SaveReportItemDocumentFromProtocollView_Steps = 5;
        public static int SaveTaskItem_Steps = 22;
        public static int SaveComment_Steps = 14;
        public static int SaveRequest_Steps = 11;
        public static int SaveUserTaskWatchItem_Steps = 7;

        #endregion

        #region SpecialContext Functions

        /// <summary>
        /// Created once, when the class is first initialized, and then shared as a single instance
        /// by every part of this partial class. If GetDefaultEntities throws at that moment, the
        /// type initializer fails and the whole class becomes unusable.
        /// </summary>
        private static Entities _specialContext = CurrentState.GetDefaultEntities();

        #endregion

        #region Licence Core Save

        /// <summary>
        /// Writes five licence values as hidden admin Settings rows in the Licence/Internal group.
        /// A row is created on first use and otherwise updated only when its stored text differs.
        /// All five blocks share one transaction and the hasChanges flag, so nothing is saved or
        /// committed when every value already matches. A failure in any block rolls back, sets
        /// Error_SettingCreation and rethrows to the outer catch, which returns false, so the
        /// blocks after it are not attempted.
        /// </summary>
        public static Boolean SaveAndUpdateLicenceCoreData(CurrentUserEnvironment aEnvironment, LicenceCoreData aLicenceCoreData, Entities aContext, out Status_LicenceCoreSave aStatus)
        {
            aStatus = Status_LicenceCoreSave.NoErrors;
            Boolean hasChanges = false;
            // This single transaction covers every Settings change below, so the five licence
            // values are committed together or not at all.
            using (var lDbcxtransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    #region Save LicenceNumber

                    try
                    {
                        // Looked up by SettingName alone. If several rows share the name, only the
                        // one the query returns first is changed.
                        var LicenceNumberSetting = aContext.Settings.FirstOrDefault(s => s.SettingName == "LicenceNumber");
                        if (LicenceNumberSetting == null)
                        {
                            aEnvironment.Log(ErrorLogLevel.Systemcritical, "XControllerSave.SaveLicenceCoreData()", string.Format("Create internal LicenceNumber-Setting first time. {0}", aLicenceCoreData.LicenceNumber));
                            WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Licence, WorkLogMethod.New, string.Format("AutoCreate internal LicenceNumber-Setting to {0}", aLicenceCoreData.LicenceNumber), aEnvironment.CurrentUserId);
                            // A new row is flagged as an admin setting and hidden in every view
                            // (standard, laptop, collab). The other four blocks repeat this same
                            // shape with their own name and value.
                            LicenceNumberSetting = new Setting();
                            LicenceNumberSetting.AdminSetting = true;
                            LicenceNumberSetting.isVisible = false;
                            LicenceNumberSetting.isVisibleLaptop = false;
                            LicenceNumberSetting.isVisibleCollab = false;
                            LicenceNumberSetting.SettingCategory = "Licence";
                            LicenceNumberSetting.SettingGroup = "Internal";
                            LicenceNumberSetting.SettingName = "LicenceNumber";
                            LicenceNumberSetting.Value = aLicenceCoreData.LicenceNumber;
                            aContext.Settings.Add(LicenceNumberSetting);
                            hasChanges = true;
                        }
                        else if (LicenceNumberSetting.Value != aLicenceCoreData.LicenceNumber)
                        {
                            LicenceNumberSetting.Value = aLicenceCoreData.LicenceNumber;
                            aEnvironment.Log(ErrorLogLevel.Systemcritical, "XControllerSave.SaveLicenceCoreData()", string.Format("Setting LicenceNumber-Setting to {0}", aLicenceCoreData.LicenceNumber));
                            WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Licence, WorkLogMethod.Flow, string.Format("LicenceNumber-Setting set to {0}", aLicenceCoreData.LicenceNumber), aEnvironment.CurrentUserId);
                            hasChanges = true;
                        }
                    }
                    catch (Exception)
                    {
                        // Rolls back before rethrowing, so changes staged by earlier blocks are
                        // discarded along with this one. The status set here survives, because the
                        // outer catch does not overwrite it.
                        RollbackTransactions(lDbcxtransaction);
                        aStatus = Status_LicenceCoreSave.Error_SettingCreation;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveLicenceCoreData", string.Format("Error LicenceNumber-Setting to " + aLicenceCoreData.LicenceNumber));
                        throw;
                    }

                    #endregion

                    #region Save LicenceCustomerName

                    try
                    {
                        var LicenceCustomerSetting = aContext.Settings.FirstOrDefault(s => s.SettingName == "LicenceCustomer");
                        if (LicenceCustomerSetting == null)
                        {
                            aEnvironment.Log(ErrorLogLevel.Systemcritical, "XControllerSave.SaveLicenceCoreData()", string.Format("Create internal LicenceCustomer-Setting first time. {0}", aLicenceCoreData.LicenceCustomerName));
                            WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Licence, WorkLogMethod.New, string.Format("AutoCreate internal LicenceCustomer-Setting to {0}", aLicenceCoreData.LicenceCustomerName), aEnvironment.CurrentUserId);
                            LicenceCustomerSetting = new Setting();
                            LicenceCustomerSetting.AdminSetting = true;
                            LicenceCustomerSetting.isVisible = false;
                            LicenceCustomerSetting.isVisibleLaptop = false;
                            LicenceCustomerSetting.isVisibleCollab = false;
                            LicenceCustomerSetting.SettingCategory = "Licence";
                            LicenceCustomerSetting.SettingGroup = "Internal";
                            LicenceCustomerSetting.SettingName = "LicenceCustomer";
                            LicenceCustomerSetting.Value = aLicenceCoreData.LicenceCustomerName;
                            aContext.Settings.Add(LicenceCustomerSetting);
                            hasChanges = true;
                        }
                        else if (LicenceCustomerSetting.Value != aLicenceCoreData.LicenceCustomerName)
                        {
                            LicenceCustomerSetting.Value = aLicenceCoreData.LicenceCustomerName;
                            aEnvironment.Log(ErrorLogLevel.Systemcritical, "XControllerSave.SaveLicenceCoreData()", string.Format("Setting LicenceCustomer-Setting to {0}", aLicenceCoreData.LicenceCustomerName));
                            WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Licence, WorkLogMethod.Flow, string.Format("LicenceCustomer-Setting set to {0}", aLicenceCoreData.LicenceCustomerName), aEnvironment.CurrentUserId);
                            hasChanges = true;
                        }
                    }
                    catch (Exception)
                    {
                        RollbackTransactions(lDbcxtransaction);
                        aStatus = Status_LicenceCoreSave.Error_SettingCreation;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveLicenceCoreData", string.Format("Error LicenceCustomer-Setting to " + aLicenceCoreData.LicenceCustomerName));
                        throw;
                    }

                    #endregion

                    #region Save LicenceType

                    try
                    {
                        // The enum is stored by its integer value, not its name. For example, a
                        // member with value 3 is stored as "3", while the log lines below print
                        // the member name.
                        string lNewLicenceType = ((Int32)aLicenceCoreData.LicenceType).ToString();
                        var LicenceTypeSetting = aContext.Settings.FirstOrDefault(s => s.SettingName == "LicenceType");
                        if (LicenceTypeSetting == null)
                        {
                            aEnvironment.Log(ErrorLogLevel.Systemcritical, "XControllerSave.SaveLicenceCoreData()", string.Format("Create internal LicenceType-Setting first time. {0}", aLicenceCoreData.LicenceType.ToString()));
                            WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Licence, WorkLogMethod.New, string.Format("AutoCreate internal LicenceType-Setting to {0}", aLicenceCoreData.LicenceType.ToString()), aEnvironment.CurrentUserId);
                            LicenceTypeSetting = new Setting();
                            LicenceTypeSetting.AdminSetting = true;
                            LicenceTypeSetting.isVisible = false;
                            LicenceTypeSetting.isVisibleLaptop = false;
                            LicenceTypeSetting.isVisibleCollab = false;
                            LicenceTypeSetting.SettingCategory = "Licence";
                            LicenceTypeSetting.SettingGroup = "Internal";
                            LicenceTypeSetting.SettingName = "LicenceType";
                            LicenceTypeSetting.Value = lNewLicenceType;
                            aContext.Settings.Add(LicenceTypeSetting);
                            hasChanges = true;
                        }
                        else if (LicenceTypeSetting.Value != lNewLicenceType)
                        {
                            LicenceTypeSetting.Value = lNewLicenceType;
                            aEnvironment.Log(ErrorLogLevel.Systemcritical, "XControllerSave.SaveLicenceCoreData()", string.Format("Setting LicenceType-Setting to {0}", aLicenceCoreData.LicenceType.ToString()));
                            WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Licence, WorkLogMethod.Flow, string.Format("LicenceType-Setting set to {0}", aLicenceCoreData.LicenceType.ToString()), aEnvironment.CurrentUserId);
                            hasChanges = true;
                        }
                    }
                    catch (Exception)
                    {
                        RollbackTransactions(lDbcxtransaction);
                        aStatus = Status_LicenceCoreSave.Error_SettingCreation;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveLicenceCoreData", string.Format("Error LicenceType-Setting to " + aLicenceCoreData.LicenceType.ToString()));
                        throw;
                    }

                    #endregion

                    #region Save LicenceDays

                    try
                    {
                        // Stored encrypted with the internal licence pass phrase. The comparison
                        // below is made on the encrypted text, so the row is rewritten whenever
                        // the freshly encrypted string differs from the stored one.
                        string lNewLicenceDaysEncrypted = StringCipher.Encrypt(aLicenceCoreData.LicenceDays.ToString(), CryptoTools.GetInternalLicencePassPhrase());
                        var LicenceDaysSetting = aContext.Settings.FirstOrDefault(s => s.SettingName == "LicenceDays");
                        if (LicenceDaysSetting == null)
                        {
                            aEnvironment.Log(ErrorLogLevel.Systemcritical, "XControllerSave.SaveLicenceCoreData()", string.Format("Create internal LicenceDays-Setting first time. {0}", aLicenceCoreData.LicenceDays));
                            WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Licence, WorkLogMethod.New, string.Format("AutoCreate internal LicenceDays-Setting to {0}", aLicenceCoreData.LicenceDays), aEnvironment.CurrentUserId);
                            LicenceDaysSetting = new Setting();
                            LicenceDaysSetting.AdminSetting = true;
                            LicenceDaysSetting.isVisible = false;
                            LicenceDaysSetting.isVisibleLaptop = false;
                            LicenceDaysSetting.isVisibleCollab = false;
                            LicenceDaysSetting.SettingCategory = "Licence";
                            LicenceDaysSetting.SettingGroup = "Internal";
                            LicenceDaysSetting.SettingName = "LicenceDays";
                            LicenceDaysSetting.Value = lNewLicenceDaysEncrypted;
                            aContext.Settings.Add(LicenceDaysSetting);
                            hasChanges = true;
                        }
                        else if (LicenceDaysSetting.Value != lNewLicenceDaysEncrypted)
                        {
                            LicenceDaysSetting.Value = lNewLicenceDaysEncrypted;
                            aEnvironment.Log(ErrorLogLevel.Systemcritical, "XControllerSave.SaveLicenceCoreData()", string.Format("Setting LicenceDays-Setting to {0}", aLicenceCoreData.LicenceDays));
                            WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Licence, WorkLogMethod.Flow, string.Format("LicenceDays-Setting set to {0}", aLicenceCoreData.LicenceDays), aEnvironment.CurrentUserId);
                            hasChanges = true;
                        }
                    }
                    catch (Exception)
                    {
                        RollbackTransactions(lDbcxtransaction);
                        aStatus = Status_LicenceCoreSave.Error_SettingCreation;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveLicenceCoreData", string.Format("Error LicenceDays-Setting to " + aLicenceCoreData.LicenceDays.ToString()));
                        throw;
                    }

                    #endregion

                    #region Save MaxAvailableLicences

                    try
                    {
                        // Saved under the setting name "LicenceMaxAvailable", while its log
                        // messages call it LicenceAvailable. Searching the logs for the setting
                        // name will not find them.
                        string lNewMaxAvailableLicencesEncrypted = StringCipher.Encrypt(aLicenceCoreData.MaxAvailableLicences.ToString(), CryptoTools.GetInternalLicencePassPhrase());
                        var LicenceAvailableSetting = aContext.Settings.FirstOrDefault(s => s.SettingName == "LicenceMaxAvailable");
                        if (LicenceAvailableSetting == null)
                        {
                            aEnvironment.Log(ErrorLogLevel.Systemcritical, "XControllerSave.SaveLicenceCoreData()", string.Format("Create internal LicenceAvailable-Setting first time. {0}", aLicenceCoreData.MaxAvailableLicences));
                            WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Licence, WorkLogMethod.New, string.Format("AutoCreate internal LicenceAvailable-Setting to {0}", aLicenceCoreData.MaxAvailableLicences), aEnvironment.CurrentUserId);
                            LicenceAvailableSetting = new Setting();
                            LicenceAvailableSetting.AdminSetting = true;
                            LicenceAvailableSetting.isVisible = false;
                            LicenceAvailableSetting.isVisibleLaptop = false;
                            LicenceAvailableSetting.isVisibleCollab = false;
                            LicenceAvailableSetting.SettingCategory = "Licence";
                            LicenceAvailableSetting.SettingGroup = "Internal";
                            LicenceAvailableSetting.SettingName = "LicenceMaxAvailable";
                            LicenceAvailableSetting.Value = lNewMaxAvailableLicencesEncrypted;
                            aContext.Settings.Add(LicenceAvailableSetting);
                            hasChanges = true;
                        }
                        else if (LicenceAvailableSetting.Value != lNewMaxAvailableLicencesEncrypted)
                        {
                            LicenceAvailableSetting.Value = lNewMaxAvailableLicencesEncrypted;
                            aEnvironment.Log(ErrorLogLevel.Systemcritical, "XControllerSave.SaveLicenceCoreData()", string.Format("Setting LicenceAvailable-Setting to {0}", aLicenceCoreData.MaxAvailableLicences));
                            WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Licence, WorkLogMethod.Flow, string.Format("LicenceAvailable-Setting set to {0}", aLicenceCoreData.MaxAvailableLicences), aEnvironment.CurrentUserId);
                            hasChanges = true;
                        }
                    }
                    catch (Exception)
                    {
                        RollbackTransactions(lDbcxtransaction);
                        aStatus = Status_LicenceCoreSave.Error_SettingCreation;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveLicenceCoreData", string.Format("Error LicenceAvailable-Setting to " + aLicenceCoreData.MaxAvailableLicences.ToString()));
                        throw;
                    }

                    #endregion
                }
                catch (Exception e)
                {
                    // Reached only through a rethrow from one of the five blocks. It logs the
                    // exception and returns false with the status that block set, and nothing is
                    // saved or committed.
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveLicenceCoreData", "Error handling internal LicenceSettings", e);
                    return false;
                }



                #region Saving DataModell

                // With no changes, SaveChanges and the commit are skipped and the transaction
                // simply ends with the using block. The method still returns true.
                if (hasChanges)
                {
                    try
                    {
                        // On failure the transaction is rolled back and the method returns
                        // Error_SaveChanges without throwing, unlike the staging blocks above.
                        aContext.SaveChanges();
                    }
                    catch (Exception e)
                    {
                        RollbackTransactions(lDbcxtransaction);
                        aStatus = Status_LicenceCoreSave.Error_SaveChanges;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveLicenceCoreData", string.Format("Could not save internal LicenceSettings"), e);
                        return false;
                    }

                    try
                    {
                        aEnvironment.Log(ErrorLogLevel.TraceNoEntryLog, "XControllerSave.SaveLicenceCoreData", "Committing to GartetixX.");
                        // The commit only happens after a successful SaveChanges. Its own failure
                        // is reported separately as Error_CommittingTransaction.
                        aContext.CommitAndDispose(lDbcxtransaction);
                        aEnvironment.Log(ErrorLogLevel.TraceNoEntryLog, "XControllerSave.SaveLicenceCoreData", "Committed to GartetixX");
                    }
                    catch (Exception ec)
                    {
                        aStatus = Status_LicenceCoreSave.Error_CommittingTransaction;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveLicenceCoreData", "Error while commit User Transaction to GartetixX.", ec);
                        RollbackTransactions(lDbcxtransaction);
                        return false;
                    }
                }

                #endregion
            }

            // NoErrors becomes Successfull only here, so a caller sees Successfull both when
            // values were written and when nothing needed to change.
            if (aStatus == Status_LicenceCoreSave.NoErrors)
                aStatus = Status_LicenceCoreSave.Successfull;
            return true;
        }

        #endregion

        #region Template/Contact Save

        /// <summary>
        /// Returns the stored template for an ID, preferring an instance this context already
        /// tracks. Only HeaderAndFooter templates are handled. An unknown type sets
        /// Error_TemplateTypeNotRecognized and a missing row sets Error_TemplateNotFound. Either
        /// failure is logged and returns false with a null template, and no exception leaves the
        /// method.
        /// </summary>
        public static Boolean RefreshTemplateFromContext(CurrentUserEnvironment aEnvironment, Int32 aTemplateId, TemplateType aType, Entities aContext, out TemplateXBase aTemplate, out Status_TemplateSaving aStatus)
        {
            aStatus = Status_TemplateSaving.NoErrors;
            aTemplate = null;
            try
            {
                switch (aType)
                {
                    case TemplateType.HeaderAndFooter:
                        // Searches only entities already tracked by this context, without a
                        // database query, so a template loaded earlier in the same context is
                        // found and reused.
                        if (aContext.ChangeTracker.Entries<TemplateHeaderFooter>().Any(s => s.Entity.TemplateHeaderFooterID == aTemplateId))
                        {
                            aTemplate = aContext.ChangeTracker.Entries<TemplateHeaderFooter>().FirstOrDefault(s => s.Entity.TemplateHeaderFooterID == aTemplateId).Entity;
                        }
                        // A tracked instance is reloaded from the database, which overwrites its
                        // in-memory values and drops any unsaved edits on it. An untracked one is
                        // queried instead.
                        if (aTemplate == null)
                        {
                            aTemplate = aContext.TemplateHeaderFooter.FirstOrDefault(s => s.TemplateHeaderFooterID == aTemplateId);
                        }
                        else { aContext.Entry(aTemplate as TemplateHeaderFooter).Reload(); }
                        break;
                    // Setting the status before throwing lets the catch below keep this specific
                    // code instead of the generic refresh error.
                    default: aStatus = Status_TemplateSaving.Error_TemplateTypeNotRecognized; throw new Exception("Type not recognized: " + aType.ToString());
                }

                // Covers both an ID absent from the change tracker and the database, and a tracked
                // entry whose reload left it null.
                if (aTemplate == null) { aStatus = Status_TemplateSaving.Error_TemplateNotFound; throw new Exception(string.Format("TemplateID: {0} Type:{1} not found in database", aTemplateId, aType)); }
            }
            catch (Exception e)
            {
                // The generic Error_RefreshingTemplate is used only when no more specific status
                // was set before the exception.
                if (aStatus == Status_TemplateSaving.NoErrors) { aStatus = Status_TemplateSaving.Error_RefreshingTemplate; }

                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshTemplateFromContext",
                    string.Format("Error while fetching and refreshing TemplateID {0} Type {1}. ", aTemplateId, aType), e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates or updates a template and returns the tracked entity in aSavedTemplate.
        /// TemplateID 0 means a new row, and any positive ID is first refreshed from the database.
        /// Edited fields are copied onto the stored entity, then the changes are saved, a work-log
        /// entry is written and the transaction is committed. Every failure ends in the outer
        /// catch, which returns false and keeps the most specific status already set.
        /// </summary>
        public static Boolean SaveTemplateX(CurrentUserEnvironment aEnvironment, TemplateXBase aTemplate, Entities aContext, out TemplateXBase aSavedTemplate, out Status_TemplateSaving aStatus)
        {
            Boolean lSavedSucessful = true;
            aStatus = Status_TemplateSaving.NoErrors;
            aSavedTemplate = null;

            TemplateType lTemplateType = TemplateType.NoneSelected;
            try
            {
                // The exact runtime type is compared, so a subclass of TemplateHeaderFooter is not
                // matched. It leaves the type NoneSelected and is rejected by the check below.
                if (aTemplate.GetType() == typeof(TemplateHeaderFooter)) { lTemplateType = TemplateType.HeaderAndFooter; }
                if (lTemplateType != TemplateType.NoneSelected && lTemplateType != TemplateType.AddressExport)
                {
                    using (var lDbcxtransaction = aContext.Database.BeginTransaction())
                    {
                        WorkLogMethod lMethod = WorkLogMethod.Edit;
                        Boolean lXmlEdited = false;

                        #region Refresh Template from Context

                        // RefreshTemplateFromContext overwrites aStatus. On failure it has already
                        // set a specific error, which the outer catch keeps.
                        if (aTemplate.TemplateID > 0)
                        {
                            if (!RefreshTemplateFromContext(aEnvironment, aTemplate.TemplateID, lTemplateType, aContext, out aSavedTemplate, out aStatus))
                            {
                                throw new Exception("Error refreshing Template.");
                            }
                        }

                        #endregion

                        #region Preparing Template - Updates

                        // A negative TemplateID takes neither this branch nor the refresh above.
                        // aSavedTemplate then stays null, the copy step throws, and the status
                        // ends as Error_PreparingProperties.
                        if (aTemplate.TemplateID == 0)
                        {
                            lMethod = WorkLogMethod.New;
                            if (lTemplateType == TemplateType.HeaderAndFooter)
                            {
                                aSavedTemplate = new TemplateHeaderFooter();
                                aContext.TemplateHeaderFooter.Add(aSavedTemplate as TemplateHeaderFooter);
                            }
                            // Creation fields are set only for a new template. An edit leaves the
                            // original creator and creation date unchanged.
                            aSavedTemplate.CreationDate = DateTime.Now;
                            aSavedTemplate.CreatedByID = aEnvironment.CurrentUser.UserID;
                        }

                        try
                        {
                            // Fields are copied only when they differ. For TemplateXML this
                            // comparison also sets lXmlEdited, which selects the work-log wording
                            // further down.
                            if (aSavedTemplate.TemplateShort != aTemplate.TemplateShort) { aSavedTemplate.TemplateShort = aTemplate.TemplateShort; }
                            if (aSavedTemplate.TemplateLong != aTemplate.TemplateLong) { aSavedTemplate.TemplateLong = aTemplate.TemplateLong; }
                            if (aSavedTemplate.TemplateDescription != aTemplate.TemplateDescription) { aSavedTemplate.TemplateDescription = aTemplate.TemplateDescription; }
                            if (aSavedTemplate.TemplateXML != aTemplate.TemplateXML) { aSavedTemplate.TemplateXML = aTemplate.TemplateXML; lXmlEdited = true; }

                            // The last-modified fields are stamped on every save, even when no
                            // content field changed.
                            aSavedTemplate.LastModifiedByID = aEnvironment.CurrentUserId;
                            aSavedTemplate.LastModifiedDate = DateTime.Now;
                        }
                        catch (Exception e)
                        {
                            // Rolls back and rethrows to the outer catch, which returns false with
                            // Error_PreparingProperties.
                            RollbackTransactions(lDbcxtransaction);
                            aStatus = Status_TemplateSaving.Error_PreparingProperties;
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveTemplateX", string.Format("Error preparing TemplateID: {0} Type: {1}.", aTemplate.TemplateID, lTemplateType));
                            throw;
                        }

                        #endregion

                        #region Saving DataModell

                        try
                        {
                            // Runs before the work-log entry so that the logged TemplateID is the
                            // value held after the row is saved.
                            aContext.SaveChanges();
                        }
                        catch (Exception e)
                        {
                            RollbackTransactions(lDbcxtransaction);
                            aStatus = Status_TemplateSaving.Error_SaveChanges;
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveTemplateX", string.Format("Could not save TemplateID: {0} Type:{1}", aTemplate.TemplateID, lTemplateType));
                            throw;
                        }

                        try
                        {
                            // The message is chosen by whether the template was new and, for
                            // edits, whether its XML changed.
                            String lWorkLogString = String.Empty;
                            switch (lMethod)
                            {
                                case WorkLogMethod.New: lWorkLogString = string.Format("New Template-{0} with Short {1} created.", lTemplateType, aSavedTemplate.TemplateShort); break;
                                case WorkLogMethod.Edit:
                                    if (lXmlEdited) { lWorkLogString = string.Format("Updating Template-{0} with short {1}. Xml was edited.", lTemplateType, aSavedTemplate.TemplateShort); }
                                    else { lWorkLogString = string.Format("Updating Template-{0} with short {1}.", lTemplateType, aSavedTemplate.TemplateShort); }
                                    break;
                            }

                            WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Templates, lMethod,
                                lWorkLogString, aSavedTemplate.TemplateID, true);
                        }
                        catch (Exception e)
                        {
                            // A work-log failure is only recorded in the status and the commit
                            // still proceeds. After a successful commit this status is replaced by
                            // Successfull.
                            aStatus = Status_TemplateSaving.Error_SavingWorkLog;
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveTemplateX", "Error while commit Template-WorkLog.", e);
                        }


                        try
                        {
                            aEnvironment.Log(ErrorLogLevel.TraceNoEntryLog, "XControllerSave.SaveTemplateX", "Committing to GartetixX.");

                            // The commit failure path rolls back and rethrows, so the method
                            // returns false with Error_CommittingTransaction.
                            aContext.CommitAndDispose(lDbcxtransaction);

                            aEnvironment.Log(ErrorLogLevel.TraceNoEntryLog, "XControllerSave.SaveTemplateX", "Committed to GartetixX");
                        }
                        catch (Exception e)
                        {
                            aStatus = Status_TemplateSaving.Error_CommittingTransaction;
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveTemplateX", "Error while commit Template Transaction to GartetixX.");
                            RollbackTransactions(lDbcxtransaction);
                            throw;
                        }

                        // Overwrites any earlier non-fatal status, including Error_SavingWorkLog.
                        aStatus = Status_TemplateSaving.Successfull;

                        #endregion
                    }
                }
                else { throw new Exception("Template type not recognized. Type: " + lTemplateType.ToString()); }
            }
            catch (Exception e)
            {
                // Every failure path lands here. A status already set by a step is kept, and
                // Error_Unspecified is used only for the unrecognized-type throw and other errors
                // that set none.
                lSavedSucessful = false;
                if (aStatus == Status_TemplateSaving.NoErrors) { aStatus = Status_TemplateSaving.Error_Unspecified; }
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveTemplateX", string.Format("Error saving TemplateX with TemplateID: {0} Type: {1}.", aTemplate.TemplateID, lTemplateType), e);
            }
            return lSavedSucessful;
        }

        /// <summary>
        /// Records the start or end of a timed operation as a MeasurementPoint on the shared global
        /// context. This happens only when measurement mode is enabled. Unfinished points wait in
        /// aEnvironment.MeasurementPoints until a later call supplies an end, which takes them off
        /// that list. As an async void method, its errors are only logged and cannot be observed or
        /// awaited by the caller.
        /// </summary>
        public static async void SaveMeasurementPoint(CurrentUserEnvironment aEnvironment, MeasurementPointType aMeasureType, DateTime? aMeasurementStart, DateTime? aMeasurementEnd, MeasurementPointSubType aMeasureSubType = MeasurementPointSubType.None, Int32? aMeasuredEntityId = null, string aMeasuredEntityTableName = null)
        {
            try
            {
                // Only one caller at a time works on CurrentState.GlobalContext. The finally block
                // releases the throttler on every path, including early exceptions.
                await CurrentState.GlobalContextThrottler.WaitAsync();
                // The mode check runs once per environment, and its result is cached in
                // SetMeasurementPoints for all later calls.
                if (!aEnvironment.SetMeasurementPoints.HasValue)
                {
                    // The query text is built only from fixed literals. It asks whether a
                    // MeasurementModeActive row exists in the MeasurementMode category.
                    string lMeasureQuery = string.Format("SELECT * FROM Settings WHERE SettingName = '{0}' AND SettingCategory = '{1}'", "MeasurementModeActive", "MeasurementMode");
                    HashSet<Setting> lMeasurementModeRequest = new HashSet<Setting>(CurrentState.GlobalContext.Database.SqlQuery<Setting>(lMeasureQuery));
                    // The mode is enabled by the mere existence of a matching Settings row. The
                    // row's Value is not read.
                    aEnvironment.SetMeasurementPoints = lMeasurementModeRequest != null && lMeasurementModeRequest.Any();
                }
                if (aEnvironment.SetMeasurementPoints.HasValue)
                {
                    if (aEnvironment.SetMeasurementPoints.Value)
                    {
                        // A pending point is matched on measure type, current user, entity ID,
                        // table name and subtype. A start call and its end call must therefore
                        // pass the same entity arguments to find the same point.
                        MeasurementPoint lMeasurePoint = aEnvironment.MeasurementPoints.FirstOrDefault(s => s.MeasureType == aMeasureType && s.CreatedByID == aEnvironment.CurrentUserId && s.MeasuredEntityId == aMeasuredEntityId && s.MeasuredEntityTableName == aMeasuredEntityTableName && s.MeasureSubType == aMeasureSubType);
                        if (lMeasurePoint == null)
                        {
                            // The DB minimum start and DateTime.MaxValue end act as an
                            // open-interval marker. The overdue cleanup below recognizes open
                            // points by the end year 9999.
                            lMeasurePoint = new MeasurementPoint
                            {
                                CreatedByID = aEnvironment.CurrentUserId,
                                CreationDate = DateTime.Now,
                                MeasurementStart = GartetixConstant.DateTimeDbMinValue,
                                MeasurementEnd = DateTime.MaxValue,
                                MeasureType = aMeasureType,
                                MeasureSubType = aMeasureSubType,
                                MeasuredEntityId = aMeasuredEntityId,
                                MeasuredEntityTableName = aMeasuredEntityTableName
                            };
                        }

                        if (!aEnvironment.MeasurementPoints.Contains(lMeasurePoint))
                        {
                            aEnvironment.MeasurementPoints.Add(lMeasurePoint);
                        }

                        if (aMeasurementStart.HasValue)
                        {
                            lMeasurePoint.MeasurementStart = aMeasurementStart.Value;
                        }
                        // Supplying an end removes the point from the pending list, so a later
                        // call with the same key starts a new point instead of updating this one.
                        if (aMeasurementEnd.HasValue)
                        {
                            lMeasurePoint.MeasurementEnd = aMeasurementEnd.Value;
                            if (aEnvironment.MeasurementPoints.Contains(lMeasurePoint))
                            {
                                aEnvironment.MeasurementPoints.Remove(lMeasurePoint);
                            }
                        }

                        // A point with a positive ID was saved by an earlier call and later
                        // detached, so it is re-attached and marked Modified. Otherwise it is
                        // inserted.
                        if (lMeasurePoint.MeasurementPointID > 0) { CurrentState.GlobalContext.MeasurementPoints.Attach(lMeasurePoint); CurrentState.GlobalContext.Entry(lMeasurePoint).State = EntityState.Modified; }
                        else { CurrentState.GlobalContext.MeasurementPoints.Add(lMeasurePoint); CurrentState.GlobalContext.Entry(lMeasurePoint).State = EntityState.Added; }

                        // Points still open after a day are deleted. For example, at 10:00 a point
                        // that started at 09:59 the previous day with no end yet is removed, but
                        // one that started at 10:01 the previous day is kept.
                        DateTime lOverdueDateTime = DateTime.Now.AddDays(-1);
                        if (CurrentState.GlobalContext.MeasurementPoints.Any(s => s.MeasurementEnd.Year == 9999 &&
                            s.MeasurementStart <= lOverdueDateTime))
                        {
                            List<MeasurementPoint> lOverdueMeasurePoints = CurrentState.GlobalContext.MeasurementPoints.Where(s => s.MeasurementEnd.Year == 9999 &&
                            s.MeasurementStart <= lOverdueDateTime).ToList();
                            foreach (MeasurementPoint m in lOverdueMeasurePoints)
                            {
                                CurrentState.GlobalContext.Entry(m).State = EntityState.Deleted;
                            }
                            aEnvironment.Log(ErrorLogLevel.Systemcritical, "MeasurementPoints", $"{lOverdueMeasurePoints.Count} broken MeasurementPoint(s) were removed from Database.");
                        }

                        // DetachAll clears tracking after the save, so the shared context holds no
                        // entities between calls. Pending points in the environment list keep
                        // their assigned IDs for the re-attach path above.
                        CurrentState.GlobalContext.SaveChanges();
                        CurrentState.GlobalContext.DetachAll();
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed, so a failed measurement never reaches the
                // caller.
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveMeasurementPoint", string.Format("Error while saving MeasurementPoint: {0} for User: {1}", aMeasureType, aEnvironment.CurrentUserId), e);
            }
            finally
            {
                 CurrentState.GlobalContextThrottler.Release();
            }
        }

        /// <summary>
        /// Builds a ReportItemLog or a TaskItemLog according to the entity type. Any other
        /// EntityModelType returns null. TaskItemLog receives only the module, method, type and
        /// change values, so the environment, sub-entity and report arguments affect report item
        /// logs only.
        /// </summary>
        private static ItemLog CreateLogByType(CurrentUserEnvironment aEnvironment, LogModule aModule, LogMethod aMethod, LogType aType, String aEntityChangeFrom, String aEntityChangeTo, EntityModelType aEntityType, String aSubEntity = null, Int32 aReportId = 0, String aReportCode = null)
        {
            ItemLog lLogResponse = null;
            switch (aEntityType)
            {
                case EntityModelType.ReportItem:
                    // The null is cast to Entities so that the call binds to the constructor
                    // overload taking a context.
                    lLogResponse = new ReportItemLog(aEnvironment, aModule, aMethod, aType, aEntityChangeFrom, aEntityChangeTo, aReportId, aReportCode, (Entities)null, aSubEntity);
                    break;
                case EntityModelType.TaskItem:
                    lLogResponse = new TaskItemLog(aModule, aMethod, aType, aEntityChangeFrom, aEntityChangeTo);
                    break;
            }

            return lLogResponse;
        }
        #endregion

        #region Private

        /// <summary>
        /// Rolls back and disposes only when the transaction, its underlying transaction and that
        /// transaction's connection are all present. Otherwise it does nothing, so callers can
        /// invoke it without checking the transaction's state first.
        /// </summary>
        private static void RollbackTransactions(System.Data.Entity.DbContextTransaction aDbcxtransaction)
        {
            if (aDbcxtransaction != null && aDbcxtransaction.UnderlyingTransaction != null && aDbcxtransaction.UnderlyingTransaction.Connection != null)
            {
                aDbcxtransaction.Rollback();
                aDbcxtransaction.Dispose();
            }
        }

        /// <summary>
        /// Detaches every Added and Modified entry, dropping pending inserts and updates from the
        /// context. Unchanged and Deleted entries stay tracked. Detached objects keep their
        /// in-memory values, so a modified object no longer matches the database and is no longer
        /// saved.
        /// </summary>
        public static void CleanContextOfResidue(Entities aContext)
        {
            foreach (var lEntity in aContext.ChangeTracker.Entries().Where(s => s.State == EntityState.Added))
            {
                lEntity.State = EntityState.Detached;
            }
            foreach (var lEntity in aContext.ChangeTracker.Entries().Where(s => s.State == EntityState.Modified))
            {
                lEntity.State = EntityState.Detached;
            }
        }
        #endregion
    }
}
