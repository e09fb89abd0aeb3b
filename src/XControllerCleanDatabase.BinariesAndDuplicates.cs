/*
 * Maintenance routines that purge soft-deleted data and merge duplicate company records within a
 * project. The two cleanup methods run raw SQL on a given Entities context, inside the caller's
 * current transaction or one they open and commit themselves, and return a bool. The merge entry
 * point opens its own context and loads a project's company and employee project data with their
 * child collections. It hands each non-deleted company to the per-company merge, which compares
 * candidates, moves assignments and repoints Projects and Reports rows to the surviving record,
 * then removes orphans. Every failure is logged and swallowed rather than rethrown.
 */
using EntityFramework.DynamicFilters;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Message;
using Gartetix.GartetixX.Coop;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text.RegularExpressions;

namespace Gartetix.GartetixX.Data
{
  public static partial class XControllerCleanDatabase
  {
    /// <summary>
    /// Progress step counts named for the two halves of a deleted-data removal. They are public and
    /// not readonly, so any code can change them for the whole process.
    /// </summary>
    public static int RemoveAllDeletedData_FirstHalfSteps = 79;
    public static int RemoveAllDeletedData_SecondHalfSteps = 20;

    /// <summary>
    /// Returns true on success and also when skipped in offline mode, and false only when an
    /// exception was caught.
    /// </summary>
    public static bool CleanUpUnusedBinaries(CurrentUserEnvironment aEnvironment, bool aUseMessageProgress, Entities aContext)
    {
      if (RightsManager.IsInOfflineMode == false)
      {
        DbContextTransaction lDbContextTransaction = null;
        bool lIsNewTransaction = false;
        try
        {
          aEnvironment.Log(ErrorLogLevel.Info, "XControllerCleanDatabase.CleanUpUnusedBinaries", "Start");
          // Filters and change detection are switched off here and switched back on in finally,
          // whatever their earlier state was, so a caller that had them disabled finds them
          // enabled afterwards.
          aContext.DisableAllFilters();
          aContext.Configuration.AutoDetectChangesEnabled = false;
          // Joins the caller's transaction if one is open. Only a transaction begun here is
          // committed or disposed by this method, so a caller's transaction stays under the
          // caller's control.
          lDbContextTransaction = aContext.Database.CurrentTransaction;
          lIsNewTransaction = lDbContextTransaction == null;
          if (lDbContextTransaction == null)
          {
            lDbContextTransaction = aContext.Database.BeginTransaction();
          }
          // The order matters: binary foreign keys on soft-deleted rows are nulled first, so
          // binaries referenced only by deleted rows become unreferenced and the following delete
          // removes them. The "is not null" filters in the subqueries are needed because NOT IN
          // against a list containing NULL matches no row in SQL, which would delete nothing.
          aContext.Database.ExecuteSqlCommand(@"update taskitemdocuments set binarydocumentid = NULL where isdeleted = 1;
                        update reportitemdocuments set binarydocumentid = NULL where isdeleted = 1;
                        update storeddocuments set storeddocumentbinaryid = NULL where isdeleted = 1;
                        delete from binarydocuments where binarydocumentid not in (select binarydocumentid from taskitemdocuments where binarydocumentid is not null) and binarydocumentid not in (select binarydocumentid from reportitemdocuments where binarydocumentid is not null) and binarydocumentid not in (select storeddocumentbinaryid from storeddocuments where storeddocumentbinaryid is not null);
                        update companies set companyimageid = NULL where isdeleted = 1;
                        update companyprojectdatas set binaryimageid = NULL where isdeleted = 1;
                        update employeeprojectdatas set binaryimageid = NULL where isdeleted = 1;
                        update employees set employeeimageid = NULL where isdeleted = 1;
                        update images set binaryimageid = NULL where isdeleted = 1;
                        update planversions set binaryimageid = NULL where isdeleted = 1;
                        update projectheaderfooterimages set binaryimageid = NULL where isdeleted = 1;
                        update reportcollectionheaderfooterimages set binaryimageid = NULL where isdeleted = 1;
                        update reportitemimages set binaryimageid = NULL where isdeleted = 1;
                        update taskitemimages set binaryimageid = NULL where isdeleted = 1;
                        delete from binaryimages where binaryimageid not in (select companyimageid from companies where companyimageid is not null) and binaryimageid not in (select binaryimageid from companyprojectdatas where binaryimageid is not null) and binaryimageid not in (select binaryimageid from employeeprojectdatas where binaryimageid is not null) and binaryimageid not in (select employeeimageid from employees where employeeimageid is not null) and binaryimageid not in (select binaryimageid from images where binaryimageid is not null) and binaryimageid not in (select binaryimageid from planversions where binaryimageid is not null) and binaryimageid not in (select binaryimageid from projectheaderfooterimages where binaryimageid is not null) and binaryimageid not in (select binaryimageid from reportcollectionheaderfooterimages where binaryimageid is not null) and binaryimageid not in (select binaryimageid from reportitemimages where binaryimageid is not null) and binaryimageid not in (select binaryimageid from taskitemimages where binaryimageid is not null);");
          // On success there are two steps, one after the SQL and one after the commit. An
          // exception before the first step leaves progress unadvanced.
          if (aUseMessageProgress)
          {
            MessageProgress.Step();
          }
          if (lIsNewTransaction)
          {
            aContext.CommitAndDispose(lDbContextTransaction);
          }
          if (aUseMessageProgress)
          {
            MessageProgress.Step();
          }
          return true;
        }
        catch (Exception ex)
        {
          aEnvironment.Log(ErrorLogLevel.Error, "XControllerCleanDatabase.CleanUpUnusedBinaries", "Error while deleting unused binaries data", ex);
          // selbst geöffnete Transaktion zurückrollen, sonst bleibt der Kontext in ihr und jede weitere BeginTransaction scheitert
          if (lIsNewTransaction && lDbContextTransaction != null)
          {
            lDbContextTransaction.Dispose();
          }
          // The caller's transaction, if any, is left open for the caller to roll back or commit.
          return false;
        }
        finally
        {
          aContext.EnableAllFilters();
          aContext.Configuration.AutoDetectChangesEnabled = true;
          aEnvironment.Log(ErrorLogLevel.Info, "XControllerCleanDatabase.CleanUpUnusedBinaries", "End");
        }
      }
      else
      {
        // No data is touched, and true is returned so callers treat the skip as success.
        aEnvironment.Log(ErrorLogLevel.Info, "XControllerCleanDatabase.CleanUpUnusedBinaries", "IsInLaptopMode - binaries not deleted");
        return true;
      }
    }

    /// <summary>
    /// Follows the same transaction and progress pattern as the binary cleanup but has no
    /// offline-mode guard. It hard-deletes every NormalizedReportItems row whose IsDeleted flag is
    /// 1.
    /// </summary>
    public static bool RemoveObsoleteNormalizedReportItems(CurrentUserEnvironment aEnvironment, bool aUseMessageProgress, Entities aContext)
    {
      DbContextTransaction lDbContextTransaction = null;
      bool lIsNewTransaction = false;
      try
      {
        aEnvironment.Log(ErrorLogLevel.Info, "XControllerCleanDatabase.RemoveObsoleteNormalizedReportItems", "Start");
        aContext.DisableAllFilters();
        aContext.Configuration.AutoDetectChangesEnabled = false;
        lDbContextTransaction = aContext.Database.CurrentTransaction;
        lIsNewTransaction = lDbContextTransaction == null;
        if (lDbContextTransaction == null)
        {
          lDbContextTransaction = aContext.Database.BeginTransaction();
        }

        aContext.Database.ExecuteSqlCommand(@"DELETE FROM NormalizedReportItems WHERE IsDeleted = 1");
        if (aUseMessageProgress)
        {
          MessageProgress.Step();
        }
        if (lIsNewTransaction)
        {
          aContext.CommitAndDispose(lDbContextTransaction);
        }
        if (aUseMessageProgress)
        {
          MessageProgress.Step();
        }
        return true;
      }
      catch (Exception ex)
      {
        aEnvironment.Log(ErrorLogLevel.Error, "XControllerCleanDatabase.RemoveObsoleteNormalizedReportItems", "Error while deleting unused NormalizedReportItems", ex);
        // Disposing the self-opened transaction without a commit discards the delete, as in the
        // binary cleanup.
        if (lIsNewTransaction && lDbContextTransaction != null)
        {
          lDbContextTransaction.Dispose();
        }
        return false;
      }
      finally
      {
        aContext.EnableAllFilters();
        aContext.Configuration.AutoDetectChangesEnabled = true;
        aEnvironment.Log(ErrorLogLevel.Info, "XControllerCleanDatabase.RemoveObsoleteNormalizedReportItems", "End");
      }
    }

    public static void MergeCompanyProjectDataDuplicates(CurrentUserEnvironment aEnvironment, int aProjectID, bool aUseMessageProgress)
    {
      try
      {
        // This context is owned by this method. Everything loaded below lives in it and is
        // discarded when the using block ends.
        using (Entities lContext = CurrentState.GetDefaultEntities(false))
        {
          // Eager-loads all company project data of the project, with their child collections and
          // the linked Company's collections, so the per-company comparisons work on loaded data.
          List<CompanyProjectData> lCompanyProjectDatas = lContext.CompanyProjectData.Where(s => s.ProjectID == aProjectID).Include(s => s.CompanyProjectDataMailAddresses).Include(s => s.CompanyProjectDataTelephones).Include(s => s.CompanyProjectDataFunctions).Include(s => s.CompanyProjectDataAttributeValues).Include(s => s.EmployeeProjectData).Include(s => s.Departments).Include(s => s.Company.CompanyMailAddresses).Include(s => s.Company.CompanyTelephones).Include(s => s.Company.CompanyFunctions).Include(s => s.Company.CompanyAttributeValues).Include(s => s.Company.Departments).ToList();
          if (aUseMessageProgress)
          {
            MessageProgress.Step();
          }
          // Load() only populates the context. Because the include above already tracks these
          // EmployeeProjectData rows, their mail addresses, telephones, functions, attributes and
          // departments are attached to those same instances by relationship fix-up.
          lContext.EmployeeProjectData.Where(s => s.ProjectID == aProjectID).Include(s => s.EmployeeProjectDataMailAddresses).Include(s => s.EmployeeProjectDataTelephones).Include(s => s.EmployeeProjectDataFunctions).Include(s => s.EmployeeProjectDataAttributeValues).Include(s => s.Department).Include(s => s.Employee.EmployeeMailAddresses).Include(s => s.Employee.EmployeeTelephones).Include(s => s.Employee.EmployeeFunctions).Include(s => s.Employee.EmployeeAttributeValues).Include(s => s.Employee.Department).Load();
          if (aUseMessageProgress)
          {
            MessageProgress.Step();
          }
          // Resets the progress range to one step per company plus two, so 30 companies give 32.
          // Unlike the surrounding steps, this call runs even when aUseMessageProgress is false.
          MessageProgress.SetNewMaxCount(lCompanyProjectDatas.Count + 2, true);
          foreach (CompanyProjectData lCompanyProjectData in lCompanyProjectDatas)
          {
            // A company already merged away is skipped here. The merge sets IsDeleted on the
            // tracked instance, and this list holds that same instance.
            if (lCompanyProjectData.IsDeleted == false)
            {
              MergeCompanyProjectDataDuplicatesForOneCompanyProjectData(aEnvironment, lContext, lCompanyProjectData);
            }
            if (aUseMessageProgress)
            {
              MessageProgress.Step();
            }
          }
          WorkLogger.Instance.Log(aEnvironment, lContext, WorkLogModule.Addressbook, WorkLogMethod.Edit, string.Format("MergeCompanyProjectDataDuplicates for Project"), aProjectID, true);
          // Orphan removal runs once after all merges, with a separate routine for SQL Server
          // Compact.
          if (Coop.Coop.Instance.DatabaseType == (int)CoopDatabaseType.SQLCE)
          {
            DeleteOrphans_SQLCE(aEnvironment, false, lContext);
          }
          else
          {
            DeleteOrphans(aEnvironment, false, lContext);
          }
        }
      }
      catch (Exception lException)
      {
        // The method is void, so a failure is visible only in the log.
        aEnvironment.Log(ErrorLogLevel.Error, "XControllerCleanDatabase.MergeCompanyProjectDataDuplicates()", "Error while merging companies", lException);
      }
    }

    public static void MergeCompanyProjectDataDuplicatesForOneCompanyProjectData(CurrentUserEnvironment aEnvironment, Entities aContext, CompanyProjectData aCompanyProjectData)
    {
      try
      {
        CompanyProjectData lBaseCompany = aCompanyProjectData;
        // Strips every underscore-parenthesised number from the short name. "ACME_(3)" becomes
        // "ACME", while "ACME" stays unchanged.
        var lCompanyShort = Regex.Replace(lBaseCompany.CompanyShort, @"_\(\d+\)", "");
        // The field equalities and the exclusion of the base's own ID run in SQL, and the prefix
        // test runs in memory after ToList. With base "ACME" or "ACME_(1)", a candidate "ACME_(2)"
        // matches, but a candidate named plain "ACME" does not, because it lacks the "_(" suffix.
        IEnumerable<CompanyProjectData> lDuplicates = aContext.CompanyProjectData.Where(s => s.ProjectID == lBaseCompany.ProjectID && s.CompanyProjectDataID != lBaseCompany.CompanyProjectDataID && s.CompanyLong == lBaseCompany.CompanyLong && s.CompanyAddress == lBaseCompany.CompanyAddress && s.CompanyCountry == lBaseCompany.CompanyCountry && s.CompanyCity == lBaseCompany.CompanyCity && s.CompanyPostBoxPostalCode == lBaseCompany.CompanyPostBoxPostalCode && s.CompanyPostBoxNumber == lBaseCompany.CompanyPostBoxNumber && s.CompanyPostalCode == lBaseCompany.CompanyPostalCode && s.CompanyState == lBaseCompany.CompanyState && s.CompanyHomepage == lBaseCompany.CompanyHomepage && s.CompanyUID == lBaseCompany.CompanyUID && s.CompanyIsDisabled == lBaseCompany.CompanyIsDisabled && s.MotherCompanyID == lBaseCompany.MotherCompanyID && s.CompanyID == lBaseCompany.CompanyID).Include(s => s.CompanyProjectDataMailAddresses).Include(s => s.CompanyProjectDataTelephones).Include(s => s.CompanyProjectDataFunctions).Include(s => s.CompanyProjectDataAttributeValues).Include(s => s.EmployeeProjectData).Include(s => s.Departments).Include(s => s.Company.CompanyMailAddresses).Include(s => s.Company.CompanyTelephones).Include(s => s.Company.CompanyFunctions).Include(s => s.Company.CompanyAttributeValues).Include(s => s.Company.Departments).ToList().Where(s => s.CompanyShort.StartsWith(lCompanyShort + "_(")); //ToList a bit unperformant, but for now it is okay
        List<int> lDeletedCompanyProjectDatas = new List<int>();
        bool lAllCriteriaIdentical = true;
        foreach (CompanyProjectData lDuplicate in lDuplicates)
        {
          // Reset for each duplicate, so every candidate is judged on its own.
          lAllCriteriaIdentical = true;
          // Equal counts are required because the loops below check one direction only: each item
          // of the duplicate must have a matching item in the base.
          if (lDuplicate.CompanyMailAddresses.Count() != lBaseCompany.CompanyMailAddresses.Count())
          {
            lAllCriteriaIdentical = false;
          }
          if (lDuplicate.CompanyTelephones.Count() != lBaseCompany.CompanyTelephones.Count())
          {
            lAllCriteriaIdentical = false;
          }
          if (lDuplicate.CompanyFunctions.Count() != lBaseCompany.CompanyFunctions.Count())
          {
            lAllCriteriaIdentical = false;
          }
          if (lDuplicate.EmployeeProjectData.Count() != lBaseCompany.EmployeeProjectData.Count())
          {
            lAllCriteriaIdentical = false;
          }
          if (lDuplicate.Departments.Count() != lBaseCompany.Departments.Count())
          {
            lAllCriteriaIdentical = false;
          }
          if (lDuplicate.CompanyProjectDataAttributeValues.Count() != lBaseCompany.CompanyProjectDataAttributeValues.Count())
          {
            lAllCriteriaIdentical = false;
          }
          // Each check is gated on lAllCriteriaIdentical, so after the first mismatch the
          // remaining Any() scans are skipped. Mail addresses match on Address and IsDefault.
          foreach (MailAddress lCompanyMailAddress in lDuplicate.CompanyMailAddresses)
          {
            if (lAllCriteriaIdentical && lBaseCompany.CompanyMailAddresses.Any(s => s.Address == lCompanyMailAddress.Address && s.IsDefault == lCompanyMailAddress.IsDefault) == false)
            {
              lAllCriteriaIdentical = false;
            }
          }
          foreach (Telephone lCompanyTelephone in lDuplicate.CompanyTelephones)
          {
            if (lAllCriteriaIdentical && lBaseCompany.CompanyTelephones.Any(s => s.Number == lCompanyTelephone.Number && s.IsDefault == lCompanyTelephone.IsDefault) == false)
            {
              lAllCriteriaIdentical = false;
            }
          }
          foreach (CompanyFunction lCompanyFunction in lDuplicate.CompanyFunctions)
          {
            if (lAllCriteriaIdentical && lBaseCompany.CompanyFunctions.Any(s => s.FunctionID == lCompanyFunction.FunctionID && s.IsDefault == lCompanyFunction.IsDefault) == false)
            {
              lAllCriteriaIdentical = false;
            }
          }
          foreach (Department lDepartment in lDuplicate.Departments)
          {
            if (lAllCriteriaIdentical && lBaseCompany.Departments.Any(s => s.DepartmentShort == lDepartment.DepartmentShort && s.DepartmentLong == lDepartment.DepartmentLong) == false)
            {
              lAllCriteriaIdentical = false;
            }
          }
          foreach (CompanyAttributeValue lCompanyProjectDataAttributeValue in lDuplicate.CompanyProjectDataAttributeValues)
          {
            if (lAllCriteriaIdentical && lBaseCompany.CompanyProjectDataAttributeValues.Any(s => s.AttributeID == lCompanyProjectDataAttributeValue.AttributeID && s.Value == lCompanyProjectDataAttributeValue.Value) == false)
            {
              lAllCriteriaIdentical = false;
            }
          }
          string lErrorMessages = string.Empty;
          foreach (EmployeeProjectData lEmployeeProjectData in lDuplicate.EmployeeProjectData)
          {
            if (lAllCriteriaIdentical)
            {
              // Employees are paired by EmployeeShort. A missing partner or a CompareEqual
              // mismatch with the duplicate's employee rejects the whole duplicate.
              EmployeeProjectData lEmployeeProjectDataInBaseCompany = lBaseCompany.EmployeeProjectData.FirstOrDefault(s => s.EmployeeShort == lEmployeeProjectData.EmployeeShort);
              if (lEmployeeProjectDataInBaseCompany == null || lEmployeeProjectDataInBaseCompany.CompareEqual(aContext, lEmployeeProjectData.EmployeeProjectDataID) == false)
              {
                lAllCriteriaIdentical = false;
              }
            }
          }
          if (lAllCriteriaIdentical)
          {
            //Assignments needs to be set to baseCompany
            foreach (EmployeeProjectData lEmployeeProjectData in lDuplicate.EmployeeProjectData)
            {
              // This lookup cannot return null here, because the loop above found a partner for
              // every employee of this duplicate.
              EmployeeProjectData lEmployeeProjectDataInBaseCompany = lBaseCompany.EmployeeProjectData.FirstOrDefault(s => s.EmployeeShort == lEmployeeProjectData.EmployeeShort);
              // Moves assignments from the duplicate's employee to the base's matching employee.
              // lErrorMessages is overwritten by each call.
              XControllerSwitchAssignments.SwitchAssignments(aEnvironment, lEmployeeProjectData.EmployeeProjectDataID, lEmployeeProjectDataInBaseCompany.EmployeeProjectDataID, aContext, false, out lErrorMessages);
            }
            //Mark duplicate as deleted
            lDeletedCompanyProjectDatas.Add(lDuplicate.CompanyProjectDataID);
            // Setting the flag on the tracked instance makes the outer loop skip this duplicate
            // later. The database row itself is flagged by the SQL below.
            lDuplicate.IsDeleted = true;
          }
        }
        // The guard is needed because an empty list would produce "in ()", which is not valid SQL.
        if (lDeletedCompanyProjectDatas.Any())
        {
          // All repointing statements share one transaction, so either every reference moves or
          // none does.
          using (DbContextTransaction lDbContextTransaction = aContext.Database.BeginTransaction())
          {
            // A base of 10 with duplicates 12 and 15 gives "12, 15" and "Update Projects Set
            // ClientID = 10 Where ClientID in (12, 15)".
            string lDeletedString = string.Join(", ", lDeletedCompanyProjectDatas);
            aContext.Database.ExecuteSqlCommand(string.Format(@"Update Projects Set ClientID = {0} Where ClientID in ({1})", lBaseCompany.CompanyProjectDataID, lDeletedString));
            aContext.Database.ExecuteSqlCommand(string.Format(@"Update Projects Set ProjectAuthorID = {0} Where ProjectAuthorID in ({1})", lBaseCompany.CompanyProjectDataID, lDeletedString));
            aContext.Database.ExecuteSqlCommand(string.Format(@"Update Projects Set ProjectAddressID = {0} Where ProjectAddressID in ({1})", lBaseCompany.CompanyProjectDataID, lDeletedString));
            aContext.Database.ExecuteSqlCommand(string.Format(@"Update Reports Set CompanyID = {0} Where CompanyID in ({1})", lBaseCompany.CompanyProjectDataID, lDeletedString));
            aContext.Database.ExecuteSqlCommand(string.Format(@"Update Reports Set FollowUpMeetingCompanyID = {0} Where FollowUpMeetingCompanyID in ({1})", lBaseCompany.CompanyProjectDataID, lDeletedString));
            // Soft-deletes the merged duplicates in the database, so their rows remain with
            // IsDeleted = 1 for the orphan cleanup that follows.
            aContext.Database.ExecuteSqlCommand(string.Format(@"Update CompanyProjectDatas Set IsDeleted = 1 Where CompanyProjectDataID in ({1})", lBaseCompany.CompanyProjectDataID, lDeletedString));
            aContext.CommitAndDispose(lDbContextTransaction);
          }
        }
      }
      catch (Exception lException)
      {
        // Exceptions are logged per company and swallowed, so the caller's loop continues with the
        // next company.
        aEnvironment.Log(ErrorLogLevel.Error, "XControllerCleanDatabase.MergeCompanyProjectDataDuplicatesForOneCompanyProjectData()", "Error while merging a company", lException);
      }
    }
  }
}
