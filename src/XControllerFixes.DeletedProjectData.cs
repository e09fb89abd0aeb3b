/*
 * Repoints references to soft-deleted employee and company project records at a live record with
 * matching short codes in the same project, and sets the Reactivated flag on some report items.
 * Both public methods return early when an upgrade key for the given project id already exists,
 * and after a run they write that key for every project's number. The first method works in two
 * passes, employees and then companies: each pass collects the deleted ids still referenced from
 * dependent columns, looks for one live duplicate per id, and either rewrites every referencing
 * column through raw SQL or records the id as unresolved for the log. The second method works
 * through EF queries plus a temporary id list stored in SearchValues.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using EntityFramework.DynamicFilters;
using Gartetix.GartetixX.Log;
using static Gartetix.GartetixX.Log.ErrorLogger;
namespace Gartetix.GartetixX.Data
{
  public partial class XControllerFixes
  {
    /// <summary>
    /// Returns true when the key check short-circuits or when both passes run; returns false only
    /// if the company pass throws. A failure in the employee pass is logged, and execution still
    /// continues to the company pass.
    /// </summary>
    public static bool FixDeletedAndStillUsedEmployeeProjectDataOrCompanyProjectData(int aOldProjektID , Entities aContext , bool CheckFixedFlag = true , bool SetFixedFlag = true)
    {
      // The check looks up the key by aOldProjektID, while the keys written at the end use each
      // project's ProjectNumber. A repeat call is skipped only when these two values match.
      if (CheckFixedFlag && Gartetix.GartetixX.Data.TableUpgrade.KeyExists("FixDeletedAndStillUsedEmployeeProjectDataOrCompanyProjectData" , aOldProjektID , aContext))
      {
        return true;
      }
      Gartetix.GartetixX.Log.ErrorLogger.StaticLogger.Log(Gartetix.GartetixX.Log.ErrorLogLevel.Info, "XControllerFixes.FixDeletedAndStillUsedEmployeeProjectDataOrCompanyProjectData", "Applying fix for Projekt:" + aOldProjektID);
      string lCommand = "";
      // Nullable so each LEFT JOIN result can be unioned in as it comes back. The HashSet
      // collapses an id referenced from several columns, so each deleted record is handled once.
      HashSet<int?> lAllUsed = new HashSet<int?>();
      List<int?> lUsed = null;
      // Keyed by the deleted record id with a readable description. These maps hold only the ids
      // for which no live duplicate was found, and they feed the summary logs in the finally
      // blocks.
      Dictionary<int , string> lHitsDeletedWithout = new Dictionary<int , string>();
      Dictionary<int , string> lHitsWithoutDeleted = new Dictionary<int , string>();
      /*DynamicFilter Deactivation*/
      int lNewId = 0;
      // With filters disabled, the EF lookups in the unresolved branches can read soft-deleted
      // rows. Those branches load the deleted record itself, so they depend on this.
      aContext.DisableAllFilters();
      StaticLogger.Log(ErrorLogLevel.Info , "FixDeletedAndStillUsedEmployeeProjectDataOrCompanyProjectData" , "Starting EmployeeProjectDatas");
      try
      {
        // Each query reads one referencing column. Because the WHERE tests the joined IsDeleted,
        // rows with no matching record drop out, leaving only ids of deleted records that are
        // still referenced.
        lCommand = "SELECT EmployeeProjectDatas.EmployeeProjectDataID FROM EmployeeProjectDataEmployeeProjectDataGroups LEFT JOIN EmployeeProjectDatas ON EmployeeProjectDataEmployeeProjectDataGroups.EmployeeProjectData_EmployeeProjectDataID = EmployeeProjectDatas.EmployeeProjectDataID WHERE EmployeeProjectDatas.IsDeleted = 1";
        lUsed = aContext.Database.SqlQuery<int?>(lCommand).ToList();
        lAllUsed.UnionWith(lUsed);
        lCommand = "SELECT EmployeeProjectDatas.EmployeeProjectDataID FROM InvolvedEntities LEFT JOIN EmployeeProjectDatas ON InvolvedEntities.EmployeeProjectDataID = EmployeeProjectDatas.EmployeeProjectDataID WHERE EmployeeProjectDatas.IsDeleted = 1";
        lUsed = aContext.Database.SqlQuery<int?>(lCommand).ToList();
        lAllUsed.UnionWith(lUsed);
        lCommand = "SELECT EmployeeProjectDatas.EmployeeProjectDataID FROM ParticipantMailingItems LEFT JOIN EmployeeProjectDatas ON ParticipantMailingItems.EmployeeProjectDataID = EmployeeProjectDatas.EmployeeProjectDataID WHERE EmployeeProjectDatas.IsDeleted = 1";
        lUsed = aContext.Database.SqlQuery<int?>(lCommand).ToList();
        lAllUsed.UnionWith(lUsed);
        lCommand = "SELECT EmployeeProjectDatas.EmployeeProjectDataID FROM ParticipantMailingItems LEFT JOIN EmployeeProjectDatas ON ParticipantMailingItems.SubstituteEmployeeProjectDataID = EmployeeProjectDatas.EmployeeProjectDataID WHERE EmployeeProjectDatas.IsDeleted = 1";
        lUsed = aContext.Database.SqlQuery<int?>(lCommand).ToList();
        lAllUsed.UnionWith(lUsed);
        lCommand = "SELECT EmployeeProjectDatas.EmployeeProjectDataID FROM Reports LEFT JOIN EmployeeProjectDatas ON Reports.MeetingLeaderID = EmployeeProjectDatas.EmployeeProjectDataID WHERE EmployeeProjectDatas.IsDeleted = 1";
        lUsed = aContext.Database.SqlQuery<int?>(lCommand).ToList();
        lAllUsed.UnionWith(lUsed);
        lCommand = "SELECT EmployeeProjectDatas.EmployeeProjectDataID FROM Reports LEFT JOIN EmployeeProjectDatas ON Reports.AuthorID = EmployeeProjectDatas.EmployeeProjectDataID WHERE EmployeeProjectDatas.IsDeleted = 1";
        lUsed = aContext.Database.SqlQuery<int?>(lCommand).ToList();
        lAllUsed.UnionWith(lUsed);
        lCommand = "SELECT EmployeeProjectDatas.EmployeeProjectDataID FROM Reports LEFT JOIN EmployeeProjectDatas ON Reports.ITSentByID = EmployeeProjectDatas.EmployeeProjectDataID WHERE EmployeeProjectDatas.IsDeleted = 1";
        lUsed = aContext.Database.SqlQuery<int?>(lCommand).ToList();
        lAllUsed.UnionWith(lUsed);
        lCommand = "SELECT EmployeeProjectDatas.EmployeeProjectDataID FROM Reports LEFT JOIN EmployeeProjectDatas ON Reports.ITAuthorID = EmployeeProjectDatas.EmployeeProjectDataID WHERE EmployeeProjectDatas.IsDeleted = 1";
        lUsed = aContext.Database.SqlQuery<int?>(lCommand).ToList();
        lAllUsed.UnionWith(lUsed);
        lCommand = "SELECT EmployeeProjectDatas.EmployeeProjectDataID FROM Reports LEFT JOIN EmployeeProjectDatas ON Reports.ITReleasedByID = EmployeeProjectDatas.EmployeeProjectDataID WHERE EmployeeProjectDatas.IsDeleted = 1";
        lUsed = aContext.Database.SqlQuery<int?>(lCommand).ToList();
        lAllUsed.UnionWith(lUsed);
        // Nulls are skipped here because lEmployeeProjectDataID.Value is used as a SQL parameter
        // below.
        foreach (var lEmployeeProjectDataID in lAllUsed.Where(s => s.HasValue))
        {
          // Finds a live record b for the deleted record a: same EmployeeShort, same ProjectID,
          // and a company record with the same CompanyShort. For example, deleted id 12 with short
          // "AB" in project 3 at company short "X" matches live id 40 with "AB", project 3,
          // company "X". Since a is deleted and b must not be, a never matches itself.
          lCommand = @"SELECT b.EmployeeProjectDataID FROM 
                                EmployeeProjectDatas as a JOIN EmployeeProjectDatas as b on a.EmployeeShort = b.EmployeeShort 
                                LEFT JOIN CompanyProjectDatas as ca ON a.CompanyProjectDataID = ca.CompanyProjectDataID
                                LEFT JOIN CompanyProjectDatas as cb ON b.CompanyProjectDataID = cb.CompanyProjectDataID
                                WHERE b.IsDeleted = 0 AND a.ProjectID = b.ProjectID AND ca.CompanyShort = cb.CompanyShort AND a.EmployeeProjectDataID = {0}";
          // The {0} placeholder is passed to Database.SqlQuery as a parameter, not spliced into
          // the text.
          lUsed = aContext.Database.SqlQuery<int?>(lCommand , lEmployeeProjectDataID.Value).ToList();
          if (lUsed != null)
          {
            lUsed.RemoveAll(s => !s.HasValue);
          }
          // When several live duplicates exist, the first row returned is used. The query has no
          // ORDER BY, so the database decides which row comes first.
          if (lUsed != null && lUsed.Any() && lUsed.First() > 0)
          {
            lNewId = lUsed.First().Value;
            // Each UPDATE repoints one of the columns queried above from the deleted id to lNewId.
            // With the example above, every column holding 12 becomes 40. The set of columns must
            // stay in step with the SELECT list, or some references to deleted records would be
            // left behind.
            lCommand = "UPDATE EmployeeProjectDataEmployeeProjectDataGroups SET EmployeeProjectData_EmployeeProjectDataID = {0} WHERE EmployeeProjectData_EmployeeProjectDataID = {1}";
            aContext.Database.ExecuteSqlCommand(lCommand , lNewId , lEmployeeProjectDataID.Value);
            lCommand = "UPDATE InvolvedEntities SET EmployeeProjectDataID = {0} WHERE EmployeeProjectDataID = {1}";
            aContext.Database.ExecuteSqlCommand(lCommand , lNewId , lEmployeeProjectDataID.Value);
            lCommand = "UPDATE ParticipantMailingItems SET EmployeeProjectDataID = {0} WHERE EmployeeProjectDataID = {1}";
            aContext.Database.ExecuteSqlCommand(lCommand , lNewId , lEmployeeProjectDataID.Value);
            lCommand = "UPDATE ParticipantMailingItems SET SubstituteEmployeeProjectDataID = {0} WHERE SubstituteEmployeeProjectDataID = {1}";
            aContext.Database.ExecuteSqlCommand(lCommand , lNewId , lEmployeeProjectDataID.Value);
            lCommand = "UPDATE Reports SET MeetingLeaderID = {0} WHERE MeetingLeaderID = {1}";
            aContext.Database.ExecuteSqlCommand(lCommand , lNewId , lEmployeeProjectDataID.Value);
            lCommand = "UPDATE Reports SET AuthorID = {0} WHERE AuthorID = {1}";
            aContext.Database.ExecuteSqlCommand(lCommand , lNewId , lEmployeeProjectDataID.Value);
            lCommand = "UPDATE Reports SET ITSentByID = {0} WHERE ITSentByID = {1}";
            aContext.Database.ExecuteSqlCommand(lCommand , lNewId , lEmployeeProjectDataID.Value);
            lCommand = "UPDATE Reports SET ITAuthorID = {0} WHERE ITAuthorID = {1}";
            aContext.Database.ExecuteSqlCommand(lCommand , lNewId , lEmployeeProjectDataID.Value);
            lCommand = "UPDATE Reports SET ITReleasedByID = {0} WHERE ITReleasedByID = {1}";
            aContext.Database.ExecuteSqlCommand(lCommand , lNewId , lEmployeeProjectDataID.Value);
          }
          else
          {
            // Builds the log text from the deleted record's EmployeeShort, its company's
            // CompanyShort and its project's ProjectShort, joined without separators. The deleted
            // row can be read here only because filters are disabled.
            string lMessage = @"EmployeeProjectData: " + aContext.EmployeeProjectData.AsNoTracking().FirstOrDefault(s => s.EmployeeProjectDataID == lEmployeeProjectDataID)!.EmployeeShort;
            int lCompanyID = aContext.EmployeeProjectData.AsNoTracking().FirstOrDefault(s => s.EmployeeProjectDataID == lEmployeeProjectDataID)!.CompanyProjectDataID;
            lMessage += @"CompanyProjectData: " + aContext.CompanyProjectData.AsNoTracking().FirstOrDefault(s => s.CompanyProjectDataID == lCompanyID)!.CompanyShort;
            int lProjectID = aContext.EmployeeProjectData.AsNoTracking().FirstOrDefault(s => s.EmployeeProjectDataID == lEmployeeProjectDataID)!.ProjectID;
            lMessage += @"Project: " + aContext.Projects.AsNoTracking().FirstOrDefault(s => s.ProjectID == lProjectID)!.ProjectShort;
            // Add would throw on a repeated key, but keys come from the HashSet and cannot repeat.
            // An exception from any lookup lands in the catch and ends the rest of this pass.
            lHitsDeletedWithout.Add(lEmployeeProjectDataID.Value , lMessage);
          }
        }
      }
      catch( Exception e )
      {
        // This failure is logged without returning, so the company pass and the flag writing still
        // run.
        StaticLogger.Log(ErrorLogLevel.Error , "XControllerFixes.FixDeletedAndStillUsedEmployeeProjectDataOrCompanyProjectData()" , "Could not fix EmployeeProjectData" , e);
      }
      finally
      {
        // string.Join formats each dictionary entry as "[id, message]", for example "[12,
        // EmployeeProjectData: AB...]". An empty map logs an empty string.
        StaticLogger.Log(ErrorLogLevel.Info , "EmployeeProjectDatas found without Duplicate: " , string.Join("; " , lHitsDeletedWithout));
      }
      StaticLogger.Log(ErrorLogLevel.Info , "FixDeletedAndStillUsedEmployeeProjectDataOrCompanyProjectData" , "Starting CompanyProjectDatas");
      try
      {
        // A fresh set keeps the company ids apart from the employee ids gathered in the first
        // pass.
        lAllUsed = new HashSet<Nullable<int>>();
        // The same pattern as the employee pass, this time over project and report columns that
        // reference company records.
        lCommand = "SELECT CompanyProjectDatas.CompanyProjectDataID FROM Projects LEFT JOIN CompanyProjectDatas ON Projects.ClientID = CompanyProjectDatas.CompanyProjectDataID WHERE CompanyProjectDatas.IsDeleted = 1";
        lUsed = aContext.Database.SqlQuery<int?>(lCommand).ToList();
        lAllUsed.UnionWith(lUsed);
        lCommand = "SELECT CompanyProjectDatas.CompanyProjectDataID FROM Projects LEFT JOIN CompanyProjectDatas ON Projects.ProjectAuthorID = CompanyProjectDatas.CompanyProjectDataID WHERE CompanyProjectDatas.IsDeleted = 1";
        lUsed = aContext.Database.SqlQuery<int?>(lCommand).ToList();
        lAllUsed.UnionWith(lUsed);
        lCommand = "SELECT CompanyProjectDatas.CompanyProjectDataID FROM Projects LEFT JOIN CompanyProjectDatas ON Projects.ProjectAddressID = CompanyProjectDatas.CompanyProjectDataID WHERE CompanyProjectDatas.IsDeleted = 1";
        lUsed = aContext.Database.SqlQuery<int?>(lCommand).ToList();
        lAllUsed.UnionWith(lUsed);
        lCommand = "SELECT CompanyProjectDatas.CompanyProjectDataID FROM Reports LEFT JOIN CompanyProjectDatas ON Reports.CompanyID = CompanyProjectDatas.CompanyProjectDataID WHERE CompanyProjectDatas.IsDeleted = 1";
        lUsed = aContext.Database.SqlQuery<int?>(lCommand).ToList();
        lAllUsed.UnionWith(lUsed);
        lCommand = "SELECT CompanyProjectDatas.CompanyProjectDataID FROM Reports LEFT JOIN CompanyProjectDatas ON Reports.FollowUpMeetingCompanyID = CompanyProjectDatas.CompanyProjectDataID WHERE CompanyProjectDatas.IsDeleted = 1";
        lUsed = aContext.Database.SqlQuery<int?>(lCommand).ToList();
        lAllUsed.UnionWith(lUsed);
        // Unlike the employee loop, this one applies no HasValue filter before calling .Value.
        foreach (var lCompanyProjectDataID in lAllUsed)
        {
          // A live duplicate of a company record needs only the same CompanyShort and the same
          // ProjectID.
          lCommand = "SELECT b.CompanyProjectDataID FROM CompanyProjectDatas as a JOIN CompanyProjectDatas as b on a.CompanyShort = b.CompanyShort WHERE b.IsDeleted =0 AND a.ProjectID = b.ProjectID AND a.CompanyProjectDataID = {0}";
          lUsed = aContext.Database.SqlQuery<int?>(lCommand , lCompanyProjectDataID.Value).ToList();
          if (lUsed != null)
          {
            lUsed.RemoveAll(s => !s.HasValue);
          }
          if (lUsed != null && lUsed.Any() && lUsed.First() > 0)
          {
            lNewId = lUsed.First().Value;
            // Five columns are repointed from the deleted company id to lNewId, matching the five
            // SELECT queries above.
            lCommand = "UPDATE Projects SET ClientID = {0} WHERE ClientID = {1}";
            aContext.Database.ExecuteSqlCommand(lCommand , lNewId , lCompanyProjectDataID.Value);
            lCommand = "UPDATE Projects SET ProjectAuthorID = {0} WHERE ProjectAuthorID = {1}";
            aContext.Database.ExecuteSqlCommand(lCommand , lNewId , lCompanyProjectDataID.Value);
            lCommand = "UPDATE Projects SET ProjectAddressID = {0} WHERE ProjectAddressID = {1}";
            aContext.Database.ExecuteSqlCommand(lCommand , lNewId , lCompanyProjectDataID.Value);
            lCommand = "UPDATE Reports SET CompanyID = {0} WHERE CompanyID = {1}";
            aContext.Database.ExecuteSqlCommand(lCommand , lNewId , lCompanyProjectDataID.Value);
            lCommand = "UPDATE Reports SET FollowUpMeetingCompanyID = {0} WHERE FollowUpMeetingCompanyID = {1}";
            aContext.Database.ExecuteSqlCommand(lCommand , lNewId , lCompanyProjectDataID.Value);
          }
          else
          {
            // The log text combines the company record's CompanyShort and its project's
            // ProjectShort.
            string lMessage = @"CompanyProjectData: " + aContext.CompanyProjectData.AsNoTracking().FirstOrDefault(s => s.CompanyProjectDataID == lCompanyProjectDataID)!.CompanyShort;
            int lProjectID = aContext.CompanyProjectData.AsNoTracking().FirstOrDefault(s => s.CompanyProjectDataID == lCompanyProjectDataID)!.ProjectID;
            lMessage += @"Project: " + aContext.Projects.AsNoTracking().FirstOrDefault(s => s.ProjectID == lProjectID)!.ProjectShort;
            lHitsWithoutDeleted.Add(lCompanyProjectDataID.Value , lMessage);
          }
        }
      }
      catch( Exception e )
      {
        StaticLogger.Log(ErrorLogLevel.Error , "XControllerFixes.FixDeletedAndStillUsedEmployeeProjectDataOrCompanyProjectData()" , "Could not fix CompanyProjectData" , e);
        // Returning here skips the flag writing and the EnableAllFilters call below, though the
        // finally block still logs the unresolved ids.
        return false;
      }
      finally
      {
        StaticLogger.Log(ErrorLogLevel.Info , "CompanyProjectDatas found without Duplicate: " , string.Join("; " , lHitsWithoutDeleted));
      }
      // Loads every project and writes the upgrade key for each number that lacks one. The false
      // argument is passed through to AddKey as it stands.
      foreach (Project lProject in aContext.Projects.ToList())
      {
        if (SetFixedFlag && !Gartetix.GartetixX.Data.TableUpgrade.KeyExists("FixDeletedAndStillUsedEmployeeProjectDataOrCompanyProjectData" , lProject.ProjectNumber , aContext))
        {
          Gartetix.GartetixX.Data.TableUpgrade.AddKey("FixDeletedAndStillUsedEmployeeProjectDataOrCompanyProjectData" , lProject.ProjectNumber , false , aContext);
        }
      }
      /*DynamicFilter Reactivation*/
      aContext.EnableAllFilters();
      return true;
    }
    /// <summary>
    /// Returns true when the key check short-circuits or the update is saved; returns false after
    /// logging any exception, in which case no keys are written.
    /// </summary>
    public static bool FixWronglyMigratedReactivatedStatus(int aOldProjektID , Entities aContext , bool CheckFixedFlag = true , bool SetFixedFlag = true)
    {
      if (CheckFixedFlag && Gartetix.GartetixX.Data.TableUpgrade.KeyExists("SettingFixWronglyMigratedReactivatedStatus" , aOldProjektID , aContext))
      {
        return true;
      }
      Gartetix.GartetixX.Log.ErrorLogger.StaticLogger.Log(Gartetix.GartetixX.Log.ErrorLogLevel.Info, "XControllerFixes.FixWronglyMigratedReactivatedStatus", "Applying fix for Projekt: " + aOldProjektID);
      try
      {
        //Get all the ReportItemIDs with Statuses
        List<int> lItemIDs = aContext.ReportItemStatus.Where(s => s.StatusType == ReportItemStatusType.Deferred || s.StatusType == ReportItemStatusType.Resubmission).Include(s => s.ReportItems).SelectMany(s => s.ReportItems).Where(s => s.Reactivated == false).Select(s => s.ReportItemID).ToList();
        //Store IDs in DB
        Guid lSearchValuesGuid = Guid.NewGuid();
        // The id list is written into SearchValues under a new Guid. The next query can then join
        // against it inside the database instead of carrying the ids as literal values.
        SearchValue.InsertData(lSearchValuesGuid , lItemIDs , aContext.Database.Connection , null);
        //Create Query to get items from DB by Guid
        IQueryable<int> lSearchValueQuery = aContext.SearchValues.Where(s => s.Guid == lSearchValuesGuid).Select(s => s.IntValue);
        //Get the predecessor Items of all Items with ID matching from the SearchValueQuery
        lItemIDs = aContext.ReportItems.Where(s => s.PredecessorID.HasValue && lSearchValueQuery.Contains(s.PredecessorID.Value)).Select(s => s.PredecessorID.Value).ToList();
        // The previous query has already been run by ToList, so deleting the temporary rows now
        // cannot change its result. Moving this line before that query would empty the result.
        SearchValue.DeleteData(lSearchValuesGuid , aContext.Database.Connection , null);
        foreach (int lItemID in lItemIDs)
        {
          // Each item is loaded as a tracked entity so that the flag change is picked up by
          // SaveChanges.
          ReportItem lItem = aContext.ReportItems.FirstOrDefault(s => s.ReportItemID == lItemID)!;
          lItem.Reactivated = true;
        }
        // A single SaveChanges call writes every changed Reactivated flag together, and it runs
        // before any upgrade key is added.
        aContext.SaveChanges();
        // The key written for each project's number is the same one the early check reads. Later
        // calls that pass a matching id therefore return true without repeating the update.
        foreach (Project lProject in aContext.Projects.ToList())
        {
          if (SetFixedFlag && !Gartetix.GartetixX.Data.TableUpgrade.KeyExists("SettingFixWronglyMigratedReactivatedStatus" , lProject.ProjectNumber , aContext))
          {
            Gartetix.GartetixX.Data.TableUpgrade.AddKey("SettingFixWronglyMigratedReactivatedStatus" , lProject.ProjectNumber , false , aContext);
          }
        }
        return true;
      }
      catch( Exception e )
      {
        StaticLogger.Log(ErrorLogLevel.Error , "XControllerFixes.FixWronglyMigratedReactivatedStatus()" , "Could not fix Reactivated flag" , e);
        return false;
      }
    }
  }
}
