/*
 * Builds a lowercase, normalized text copy of a report item for searching, stored as a one-to-one
 * row that shares its key with the ReportItem. CreateNormalizedItemData loads the item with its
 * report, chapter, status and involved entities, then explicitly loads each involved entity's
 * employee, group and company references. It attaches a new NormalizedReportItem when none exists
 * and hands over to FillNormalizedItemData. That method copies codes and ids and builds the text
 * columns through NormalizeListOfInvolved, NormalizeInvolved and NormalizeReportItemMetaData.
 * Nothing here saves the context, and each method logs and rethrows any exception.
 */
namespace Gartetix.GartetixX.Data {
  using System;
  using System.Collections.Generic;
  using System.ComponentModel.DataAnnotations;
  using System.ComponentModel.DataAnnotations.Schema;
  using System.Data.Entity;
  using System.Linq;
  using System.Text;
  using GartetixX.Tools;
  using log = GartetixX.Log;
  using tools = GartetixX.Tools;

  /// <summary>
  /// Each instance holds the search text of one report item; the DisplaySearchResult value lives
  /// only in memory.
  /// </summary>
  public class NormalizedReportItem : ModelBase {
    public NormalizedReportItem() : base() {
    }

    /// <summary>
    /// The key is also the foreign key to ReportItem, so a normalized row carries the same id as
    /// its report item.
    /// </summary>
    [Key]
    [ForeignKey("ReportItem")]
    public int NormalizedReportItemID { get; set; }
    public ReportItem ReportItem { get; set; }
    [ForeignKey("ReportCollection")]
    public int ReportCollectionID { get; set; }
    public ReportCollection ReportCollection { get; set; }

    /// <summary>
    /// Exposes the shared key through the base class's ID without mapping a second column.
    /// </summary>
    [NotMapped]
    public override int ID {
      get {
        return NormalizedReportItemID;
      }
    }

    [Column(TypeName="nvarchar")]
    public string ReportAndReportItemCode { get; set; }
    [Column(TypeName="nvarchar")]
    public string ReportCode { get; set; }
    /// <summary>
    /// Holds the id of the chain's root item, so a root and all items under it share one value.
    /// </summary>
    [Index]
    public int ItemChainID { get; set; }
    /// <summary>
    /// Numeric form of ReportCode, filled by FillNormalizedItemData; it is 0 when the code does not
    /// parse as an integer.
    /// </summary>
    [Index]
    public int ReportSequence { get; set; }
    [Column(TypeName="nvarchar")]
    public string ReportItemShort { get; set; }
    [Column(TypeName="nvarchar")]
    public string ReportItemContent { get; set; }
    [Column(TypeName="nvarchar")]
    public string ReportItemComment { get; set; }
    [Column(TypeName="nvarchar")]
    public string InvolvedData { get; set; }
    [Column(TypeName="nvarchar")]
    public string MetaData { get; set; }

    [NotMapped]
    public string DisplaySearchResult { get; set; }

    /// <summary>
    /// Returns true whenever it completes; failure reaches the caller only as the rethrown
    /// exception. An unknown id leaves reportItem null, so the loop below throws and the error is
    /// logged with the id.
    /// </summary>
    public static bool CreateNormalizedItemData(CurrentUserEnvironment aEnvironment,  int aReportItemId, Entities aContext) {
      bool status = true;
      try {
        // NormalizedReportItem is included so an existing row is found and updated in place
        // instead of a second one being attached.
        var reportItem = aContext.ReportItems.Include(s => s.Report).Include(s => s.Root.Report).Include(s => s.ParentReportItem.Root.Report).Include(s => s.InvolvedEntities).Include(s => s.Chapter).Include(s => s.ItemStatus).Include(s => s.NormalizedReportItem).FirstOrDefault(s => s.ReportItemID == aReportItemId);
        // References are loaded only where their foreign key is set, so NormalizeInvolved later
        // sees exactly these non-null navigations.
        foreach (var involved in reportItem.InvolvedEntities) {
          if (involved.EmployeeProjectDataID.HasValue) {
            aContext.Entry(involved).Reference(s => s.EmployeeProjectData).Load();
            // Runs only after EmployeeProjectData is loaded, because the employee's company names
            // also go into the involved text.
            aContext.Entry(involved.EmployeeProjectData).Reference(s => s.CompanyProjectData).Load();
          }
          if (involved.EmployeeProjectDataGroupID.HasValue) {
            aContext.Entry(involved).Reference(s => s.EmployeeProjectDataGroup).Load();
          }
          if (involved.CompanyProjectDataID.HasValue) {
            aContext.Entry(involved).Reference(s => s.CompanyProjectData).Load();
          }
        }
        // Setting both navigation ends lets the context track the new row as related to this item,
        // from which its key comes.
        if (reportItem.NormalizedReportItem==null) {
          var normalizedItemData= new NormalizedReportItem();
          reportItem.NormalizedReportItem= normalizedItemData;
          normalizedItemData.ReportItem= reportItem;
        }
        FillNormalizedItemData(aEnvironment, reportItem);
      }
      catch (Exception) {
        aEnvironment.Log(log.ErrorLogLevel.Error, "NormalizedReportItem.CreateNormalizedItemData", $"Error creating NormalizedData for ItemId: {aReportItemId}", null);
        throw;
      }
      return status;
    }
    
    public static void FillNormalizedItemData(CurrentUserEnvironment aEnvironment, ReportItem aReportItem) {
      try {
        // A root uses its own id; any other item uses RootID.Value, which throws if RootID is
        // empty. Example: root 17 gives 17, and a reply whose RootID is 17 also gives 17.
        aReportItem.NormalizedReportItem.ItemChainID= aReportItem.IsRoot ? aReportItem.ReportItemID : aReportItem.RootID.Value;
        // Report must be loaded here, as CreateNormalizedItemData does through Include.
        aReportItem.NormalizedReportItem.ReportCollectionID= aReportItem.Report.ReportCollectionID;
        // An empty source code leaves the stored code as it was, whereas the text columns below
        // are cleared to null.
        if (!string.IsNullOrEmpty(aReportItem.ReportAndReportItemCode)) {
          aReportItem.NormalizedReportItem.ReportAndReportItemCode= aReportItem.ReportAndReportItemCode;
        };
        aReportItem.NormalizedReportItem.ReportCode= aReportItem.Report.ReportCode;
        // TryParse sets reportCode to 0 on failure: "0042" gives 42, while "A1" or null gives 0.
        int.TryParse(aReportItem.NormalizedReportItem.ReportCode, out var reportCode);
        aReportItem.NormalizedReportItem.ReportSequence= reportCode;
        // Each text field is normalized and cut to 4000 characters; a null or empty source clears
        // the column.
        if (!string.IsNullOrEmpty(aReportItem.ReportItemShort)) {
          aReportItem.NormalizedReportItem.ReportItemShort= tools.StringTools.NormalizeText(aReportItem.ReportItemShort).Truncate(4000);
        }
        else {
          aReportItem.NormalizedReportItem.ReportItemShort= null;
        }
        if (!string.IsNullOrEmpty(aReportItem.ReportItemContentText)) {
          aReportItem.NormalizedReportItem.ReportItemContent= tools.StringTools.NormalizeText(aReportItem.ReportItemContentText).Truncate(4000);
        }
        else {
          aReportItem.NormalizedReportItem.ReportItemContent= null;
        }
        if (!string.IsNullOrEmpty(aReportItem.ReportItemComment)) {
          aReportItem.NormalizedReportItem.ReportItemComment= tools.StringTools.NormalizeText(aReportItem.ReportItemComment).Truncate(4000);
        }
        else {
          aReportItem.NormalizedReportItem.ReportItemComment= null;
        }
        // Both derived columns are rebuilt on every call; with no involved entities or metadata
        // they become empty strings, not null.
        aReportItem.NormalizedReportItem.InvolvedData=NormalizeListOfInvolved(aEnvironment, aReportItem.InvolvedEntities).Truncate(4000);
        aReportItem.NormalizedReportItem.MetaData= NormalizeReportItemMetaData(aEnvironment, aReportItem).Truncate(4000);
      }
      catch (Exception) {
        aEnvironment.Log(log.ErrorLogLevel.Error, "NormalizedReportItem.FillNormalizedItemData", "Creating NormalizedData failed", null);
        throw;
      }
    }

    /// <summary>
    /// Joins the text of each entity with one space between entries; a null list yields an empty
    /// string.
    /// </summary>
    private static string NormalizeListOfInvolved(CurrentUserEnvironment aEnvironment, IEnumerable<InvolvedEntity> aInvolvedList) {
      try {
        var result = new StringBuilder();
        if (aInvolvedList != null) {
          bool first= true;
          foreach (var involved in aInvolvedList) {
            if (!first) {
              result.Append(" ");
            }
            else {
              first= false;
            }
            result.Append(NormalizeInvolved(aEnvironment, involved));
          }
        }
        return result.ToString();
      }
      catch (Exception) {
        aEnvironment.Log(log.ErrorLogLevel.Error, "NormalizedReportItem.NormalizeListOfInvolved", "Creating NormalizedData for InvolvedList failed", null);
        throw;
      }
    }

    /// <summary>
    /// Appends lowercased parts, each followed by a space: employee short, first and last name, the
    /// employee's company, the directly linked company, the group name and the due date. The result
    /// then passes through RemoveDuplicateWordsFromString and NormalizeEmptySpaces; a null entity
    /// gives that treatment of an empty string.
    /// </summary>
    private static string NormalizeInvolved(CurrentUserEnvironment aEnvironment, InvolvedEntity aInvolved) {
      try {
        var result= new StringBuilder();
        if (aInvolved!=null) {
          //Employee short, first, last and company
          if (aInvolved.EmployeeProjectData != null) {
            if (!string.IsNullOrEmpty(aInvolved.EmployeeProjectData.EmployeeShort)) {
              result.Append(aInvolved.EmployeeProjectData.EmployeeShort.ToLowerInvariant()).Append(" ");
            }
            if (!string.IsNullOrEmpty(aInvolved.EmployeeProjectData.EmployeeFirstName)) {
              result.Append(aInvolved.EmployeeProjectData.EmployeeFirstName.ToLowerInvariant()).Append(" ");
            }
            if (!string.IsNullOrEmpty(aInvolved.EmployeeProjectData.EmployeeLastName)) {
              result.Append(aInvolved.EmployeeProjectData.EmployeeLastName.ToLowerInvariant()).Append(" ");
            }
            if (aInvolved.EmployeeProjectData.CompanyProjectData != null) {
              if (!string.IsNullOrEmpty(aInvolved.EmployeeProjectData.CompanyProjectData.CompanyShort)) {
                result.Append(aInvolved.EmployeeProjectData.CompanyProjectData.CompanyShort.ToLowerInvariant()).Append(" ");
              }
              if (!string.IsNullOrEmpty(aInvolved.EmployeeProjectData.CompanyProjectData.CompanyLong)) {
                result.Append(aInvolved.EmployeeProjectData.CompanyProjectData.CompanyLong.ToLowerInvariant()).Append(" ");
              }
            }
          }
          //Company Short, Long
          if (aInvolved.CompanyProjectData != null) {
            if (!string.IsNullOrEmpty(aInvolved.CompanyProjectData.CompanyShort)) {
              result.Append(aInvolved.CompanyProjectData.CompanyShort.ToLowerInvariant()).Append(" ");
            }
            if (!string.IsNullOrEmpty(aInvolved.CompanyProjectData.CompanyLong)) {
              result.Append(aInvolved.CompanyProjectData.CompanyLong.ToLowerInvariant()).Append(" ");
            }
          }
          //Group name
          if ((aInvolved.EmployeeProjectDataGroup != null) && (!string.IsNullOrEmpty(aInvolved.EmployeeProjectDataGroup.DisplayName))) {
            result.Append(aInvolved.EmployeeProjectDataGroup.DisplayName.ToLowerInvariant()).Append(" ");
          }
          //DueDate 
          if (aInvolved.DueDateIsToBe.HasValue) {
            //in two formats
            result.Append(aInvolved.DueDateIsToBe.Value.ToShortDateString().ToLowerInvariant()).Append(" ");
            // Both date forms use the current culture, so this text depends on the culture of the
            // thread that builds it.
            result.Append(aInvolved.DueDateIsToBe.Value.ToLongDateString().ToLowerInvariant()).Append(" ");
          }
        }
        return tools.StringTools.NormalizeEmptySpaces(tools.StringTools.RemoveDuplicateWordsFromString(result.ToString()));
      }
      catch (Exception) {
        aEnvironment.Log(log.ErrorLogLevel.Error, "NormalizedReportItem.NormalizeListOfInvolved", "Creating NormalizedData for Involved failed", null);
        throw;
      }
    }
    /// <summary>
    /// Collects lowercased chapter short and long names, then the status type's description and the
    /// localized status name. The result goes through the same duplicate-word and whitespace steps
    /// as the involved text.
    /// </summary>
    private static string NormalizeReportItemMetaData(CurrentUserEnvironment aEnvironment, ReportItem aReportItem) {
      try {
        var result = new StringBuilder();
        if (aReportItem != null) {
          //Chapter- Short, Long
          if (aReportItem.Chapter!=null) {
            if (!string.IsNullOrEmpty(aReportItem.Chapter.ChapterShort)) {
              result.Append(aReportItem.Chapter.ChapterShort.ToLowerInvariant()).Append(" ");
            }
            if (!string.IsNullOrEmpty(aReportItem.Chapter.ChapterLong)) {
              result.Append(aReportItem.Chapter.ChapterLong.ToLowerInvariant()).Append(" ");
            }
          }
          //ItemStatus text + type
          if (aReportItem.ItemStatus!=null) {
            // The status type text is added whenever a status exists, even when the localized name
            // below is empty.
            result.Append(aReportItem.ItemStatus.StatusType.GetDescription().ToLowerInvariant()).Append(" ");
            if (!string.IsNullOrEmpty(aReportItem.ItemStatus.LocalizedItemStatusName)) {
              result.Append(aReportItem.ItemStatus.LocalizedItemStatusName.ToLowerInvariant()).Append(" ");
            }
          }
        }
        return tools.StringTools.NormalizeEmptySpaces(tools.StringTools.RemoveDuplicateWordsFromString(result.ToString()));
      }
      catch (Exception) {
        aEnvironment.Log(log.ErrorLogLevel.Error, "NormalizedReportItem.NormalizeListOfInvolved", "Creating NormalizedMetaData failed", null);
        throw;
      }
    }
  }
}
