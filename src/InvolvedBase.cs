/*
 * Resolves display, contact and binding values for a record that links to an employee assignment,
 * a company assignment or an employee group. Three nullable foreign-key IDs, each paired with a
 * navigation property, hold the link, and almost every computed getter tries the employee first,
 * then the company, then the group. The computed getters read the navigation properties, so they
 * only give real values once those are loaded; otherwise they fall back to Guid.Empty, 0 or an
 * empty string. BindingType, BindingID and InvolvedCompanyAndShortName read only the ID fields, so
 * they work without loaded navigations.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Gartetix.GartetixX.Localization;
using Newtonsoft.Json;

namespace Gartetix.GartetixX.Data
{
  public class InvolvedBase : ModelBase
  {
    #region ID of Entity

    /// <summary>
    /// Database-generated identity key; the inherited ID below only reads it.
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int InvolvedEntityID { get; set; }

    /// <summary>
    /// NotMapped, so the ID contract from ModelBase does not add a second column next to
    /// InvolvedEntityID.
    /// </summary>
    [NotMapped]
    public override int ID { get { return InvolvedEntityID; } }

    #endregion ID of Entity

    #region virtual properties

    /// <summary>
    /// Returns the Guid of the first link that resolves: employee, then company, then group. A
    /// group only counts when its GroupLongName is one of the two default-group keys and it has a
    /// ProjectID, so any other group gives Guid.Empty.
    /// </summary>
    public Guid InvolvedGuid
    {
      get
      {
        if (EmployeeProjectData != null)
        {
          return EmployeeProjectData.Guid;
        }
        if (CompanyProjectData != null)
        {
          return CompanyProjectData.Guid;
        }
        // Both the group ID and the loaded group are required here, so a group ID whose navigation
        // was not loaded falls through to Guid.Empty.
        if (EmployeeProjectDataGroupID != null && EmployeeProjectDataGroup != null)
        {
          if (EmployeeProjectDataGroup.GroupLongName == "DefaultGroupAllParticipantsGroupLong" || EmployeeProjectDataGroup.GroupLongName == "DefaultGroupAllEmployeeProjectDataGroupLong")
          {
            if (EmployeeProjectDataGroup.ProjectID != null)
            {
              return EmployeeProjectDataGroup.Guid;
            }
          }
        }
        return Guid.Empty;
      }
    }

    [NotMapped]
    [JsonProperty]
    public Guid CompanyProjectDataGuid
    {
      get
      {
        if (CompanyProjectData != null)
        {
          return CompanyProjectData.Guid;
        }

        return Guid.Empty;
      }
    }

    /// <summary>
    /// Nullable foreign key for the company link. The ID-based getters further down test this and
    /// the other two IDs, not the navigations.
    /// </summary>
    [JsonProperty]
    public int? CompanyProjectDataID { get; set; }

    public CompanyProjectData CompanyProjectData { get; set; }
    [NotMapped]
    [JsonProperty]
    public string CompanyProjectDataShort
    {
      get
      {
        if (CompanyProjectData != null)
        {
          return CompanyProjectData.CompanyShort;
        }
        return "";
      }
    }
    [NotMapped]
    [JsonProperty]
    public string CompanyProjectDataLong
    {
      get
      {
        if (CompanyProjectData != null)
        {
          return CompanyProjectData.CompanyLong;
        }
        return "";
      }
    }

    [NotMapped]
    [JsonProperty]
    public Guid EmployeeProjectDataGuid
    {
      get
      {
        if (EmployeeProjectData != null)
        {
          return EmployeeProjectData.Guid;
        }

        return Guid.Empty;
      }
    }

    [JsonProperty]
    public int? EmployeeProjectDataID { get; set; }

    public EmployeeProjectData EmployeeProjectData { get; set; }

    [NotMapped]
    [JsonProperty]
    public string EmployeeProjectDataShort
    {
      get
      {
        if (EmployeeProjectData != null)
        {
          return EmployeeProjectData.EmployeeShort;
        }
        return "";
      }
    }

    [NotMapped]
    [JsonProperty]
    public string EmployeeProjectDataLong
    {
      get
      {
        if (EmployeeProjectData != null)
        {
          return EmployeeProjectData.EmployeeLongName;
        }
        return "";
      }
    }

    [NotMapped]
    [JsonProperty]
    public string EmployeeProjectDataCompanyShort
    {
      get
      {
        if (EmployeeProjectData != null && EmployeeProjectData.CompanyProjectData != null)
        {
          return EmployeeProjectData.CompanyProjectData.CompanyShort;
        }
        return "";
      }
    }

    [NotMapped]
    [JsonProperty]
    public string EmployeeProjectDataCompanyLong
    {
      get
      {
        if (EmployeeProjectData != null && EmployeeProjectData.CompanyProjectData != null)
        {
          return EmployeeProjectData.CompanyProjectData.CompanyLong;
        }
        return "";
      }
    }

    /// <summary>
    /// Uses the same default-group filter as the group branch of InvolvedGuid, but it checks only
    /// the navigation, not EmployeeProjectDataGroupID.
    /// </summary>
    [NotMapped]
    [JsonProperty]
    public Guid EmployeeProjectDataGroupGuid
    {
      get
      {
        if (EmployeeProjectDataGroup != null)
        {
          if (EmployeeProjectDataGroup.GroupLongName == "DefaultGroupAllParticipantsGroupLong" || EmployeeProjectDataGroup.GroupLongName == "DefaultGroupAllEmployeeProjectDataGroupLong")
          {
            if (EmployeeProjectDataGroup.ProjectID != null)
            {
              return EmployeeProjectDataGroup.Guid;
            }
          }
        }
        return Guid.Empty;
      }
    }

    public int?  EmployeeProjectDataGroupID { get; set; }

    public EmployeeProjectDataGroup EmployeeProjectDataGroup { get; set; }

    /// <summary>
    /// Project of the first link that resolves, or 0 if none does. The group's ProjectID is
    /// nullable, so .Value is read only after the null check.
    /// </summary>
    [NotMapped]
    public int InvolvedProjectId
    {
      get
      {
        if (EmployeeProjectData != null)
        {
          return EmployeeProjectData.ProjectID;
        }
        if (CompanyProjectData != null)
        {
          return CompanyProjectData.ProjectID;
        }
        if (EmployeeProjectDataGroupID != null && EmployeeProjectDataGroup != null)
        {
          if (EmployeeProjectDataGroup.GroupLongName == "DefaultGroupAllParticipantsGroupLong" || EmployeeProjectDataGroup.GroupLongName == "DefaultGroupAllEmployeeProjectDataGroupLong")
          {
            if (EmployeeProjectDataGroup.ProjectID != null)
            {
              return EmployeeProjectDataGroup.ProjectID.Value;
            }
          }
        }

        return 0;
      }
    }

    /// <summary>
    /// For a default group, GroupLongName is used as a resource key, so its localized text is
    /// returned. Any other loaded group returns its raw GroupLongName, and a group ID without a
    /// loaded group returns string.Empty.
    /// </summary>
    [NotMapped]
    [JsonProperty]
    public string InvolvedLongName
    {
      get
      {
        if (EmployeeProjectData != null)
        {
          return EmployeeProjectData.EmployeeLongName;
        }
        if (CompanyProjectData != null)
        {
          return CompanyProjectData.CompanyLong;
        }
        if (EmployeeProjectDataGroupID != null)
        {
          if (EmployeeProjectDataGroup != null)
          {
            if (EmployeeProjectDataGroup.GroupLongName == "DefaultGroupAllParticipantsGroupLong" || EmployeeProjectDataGroup.GroupLongName == "DefaultGroupAllEmployeeProjectDataGroupLong")
            {
              return ProLocalization.resMan.GetString(EmployeeProjectDataGroup.GroupLongName);
            }
          }
          // Reached when the loaded group is not a default group. The name is then shown as
          // stored, not looked up.
          if(EmployeeProjectDataGroup != null)
          {
            return EmployeeProjectDataGroup.GroupLongName;
          }
        }
        return string.Empty;
      }
    }

    /// <summary>
    /// Same order as InvolvedLongName, but it tests GroupShortName against the short default-group
    /// keys.
    /// </summary>
    [NotMapped]
    [JsonProperty]
    public string InvolvedShortName
    {
      get
      {
        if (EmployeeProjectData != null)
        {
          return EmployeeProjectData.EmployeeShort;
        }
        if (CompanyProjectData != null)
        {
          return CompanyProjectData.CompanyShort;
        }
        if (EmployeeProjectDataGroupID != null)
        {
          if (EmployeeProjectDataGroup != null)
          {
            if (EmployeeProjectDataGroup.GroupShortName == "DefaultGroupAllParticipantsGroupShort" || EmployeeProjectDataGroup.GroupShortName == "DefaultGroupAllEmployeeProjectDataGroupShort")
            {
              return ProLocalization.resMan.GetString(EmployeeProjectDataGroup.GroupShortName);
            }
          }
          if (EmployeeProjectDataGroup != null)
          {
            return EmployeeProjectDataGroup.GroupShortName;
          }
        }

        return string.Empty;
      }
    }

    /// <summary>
    /// Matches InvolvedShortName except in the employee case, which returns EmployeeAbbreviation
    /// instead of EmployeeShort.
    /// </summary>
    [NotMapped]
    public string InvolvedAbbreviation
    {
      get
      {
        if (EmployeeProjectData != null)
        {
          return EmployeeProjectData.EmployeeAbbreviation;
        }
        if (CompanyProjectData != null)
        {
          return CompanyProjectData.CompanyShort;
        }
        if (EmployeeProjectDataGroupID != null)
        {
          if (EmployeeProjectDataGroup != null)
          {
            if (EmployeeProjectDataGroup.GroupShortName == "DefaultGroupAllParticipantsGroupShort" || EmployeeProjectDataGroup.GroupShortName == "DefaultGroupAllEmployeeProjectDataGroupShort")
            {
              return ProLocalization.resMan.GetString(EmployeeProjectDataGroup.GroupShortName);
            }
          }
          if (EmployeeProjectDataGroup != null)
          {
            return EmployeeProjectDataGroup.GroupShortName;
          }
        }

        return string.Empty;
      }
    }

    /// <summary>
    /// Chosen by ID, and the company is tested before the employee here, the reverse of the other
    /// getters. Example: an employee link whose company short is "C1" and whose short name is "E1"
    /// gives "(C1) E1". A group-only link, or no link at all, gives an empty string.
    /// </summary>
    [NotMapped]
    public string InvolvedCompanyAndShortName
    {
      get
      {
        string inv = string.Empty;

        if (CompanyProjectDataID != null)
        {
          inv = string.Format("{0}", InvolvedCompanyShort);
        }
        else if (EmployeeProjectDataID != null)
        {
          inv = string.Format("({0}) {1}", InvolvedCompanyShort, InvolvedShortName);
        }
        return inv;
      }
    }

    /// <summary>
    /// Prefers the company of the linked employee, then the directly linked company.
    /// </summary>
    [NotMapped]
    public string InvolvedCompanyShort
    {
      get
      {
        if (EmployeeProjectData != null && EmployeeProjectData.CompanyProjectData != null)
        {
          return EmployeeProjectData.CompanyProjectData.CompanyShort;
        }
        if (CompanyProjectData != null)
        {
          return CompanyProjectData.CompanyShort;
        }
        return string.Empty;
      }
    }

    [NotMapped]
    public string InvolvedCompanyLong
    {
      get
      {
        if (EmployeeProjectData != null && EmployeeProjectData.CompanyProjectData != null)
        {
          return EmployeeProjectData.CompanyProjectData.CompanyLong;
        }
        if (CompanyProjectData != null)
        {
          return CompanyProjectData.CompanyLong;
        }
        return string.Empty;
      }
    }

    /// <summary>
    /// If the employee is loaded and has functions, only the employee's default function is used.
    /// When that default is null the result is empty, and the company is not tried. The else branch
    /// covers both a missing employee and an employee with no functions.
    /// </summary>
    [NotMapped]
    public string InvolvedFunctionShort
    {
      get
      {
        if (EmployeeProjectData != null && EmployeeProjectData.EmployeeFunctions.Any())
        {
          if (EmployeeProjectData.EmployeeDefaultFunction != null)
          {
            return EmployeeProjectData.EmployeeDefaultFunction.FunctionShort;
          }
        }
        else
        {
          if (CompanyProjectData != null && CompanyProjectData.CompanyFunctions.Any())
          {
            if (CompanyProjectData.CompanyDefaultFunction != null)
            {
              return CompanyProjectData.CompanyDefaultFunction.FunctionShort;
            }
          }
        }
        return string.Empty;
      }
    }

    /// <summary>
    /// Same selection as InvolvedFunctionShort, returning FunctionLong.
    /// </summary>
    [NotMapped]
    public string InvolvedFunctionLong
    {
      get
      {
        if (EmployeeProjectData != null && EmployeeProjectData.EmployeeFunctions.Any())
        {
          if (EmployeeProjectData.EmployeeDefaultFunction != null)
          {
            return EmployeeProjectData.EmployeeDefaultFunction.FunctionLong;
          }
        }
        else
        {
          if (CompanyProjectData != null && CompanyProjectData.CompanyFunctions.Any())
          {
            if (CompanyProjectData.CompanyDefaultFunction != null)
            {
              return CompanyProjectData.CompanyDefaultFunction.FunctionLong;
            }
          }
        }
        return string.Empty;
      }
    }

    /// <summary>
    /// Once an employee is loaded, a missing default telephone on it gives an empty string; the
    /// company's telephone is not used as a fallback.
    /// </summary>
    [NotMapped]
    public string InvolvedPhone
    {
      get
      {
        Telephone phone = null;
        if (EmployeeProjectData != null)
        {
          phone = EmployeeProjectData.EmployeeDefaultTelephone;
        }
        else if (CompanyProjectData != null)
        {
          phone = CompanyProjectData.CompanyDefaultTelephone;
        }

        return phone != null ? phone.Number : string.Empty;
      }
    }

    [NotMapped]
    public string InvolvedMail
    {
      get
      {
        MailAddress mail = null;
        if (EmployeeProjectData != null)
        {
          mail = EmployeeProjectData.EmployeeDefaultMailAddress;
        }
        else if (CompanyProjectData != null)
        {
          mail = CompanyProjectData.CompanyDefaultMailAddress;
        }

        return mail != null ? mail.Address : string.Empty;
      }
    }

    /// <summary>
    /// Unlike InvolvedPhone, an employee whose company is not loaded falls through to the directly
    /// linked company's address.
    /// </summary>
    [NotMapped]
    public string InvolvedAddress
    {
      get
      {
        var adr = string.Empty;
        if (EmployeeProjectData != null && EmployeeProjectData.CompanyProjectData != null)
        {
          adr = EmployeeProjectData.CompanyProjectData.CompanyAddress;
        }
        else if (CompanyProjectData != null)
        {
          adr = CompanyProjectData.CompanyAddress;
        }

        return adr;
      }
    }

    #endregion virtual properties

    /// <summary>
    /// Link kind code: 1 employee, 2 company, 3 group, 0 none. When several IDs are set, the first
    /// in that order wins.
    /// </summary>
    [NotMapped]
    public int BindingType
    {
      get
      {
        int type = 0;

        if (EmployeeProjectDataID != null)
        {
          type = 1;
        }
        else if (CompanyProjectDataID != null)
        {
          type = 2;
        }
        else if (EmployeeProjectDataGroupID != null)
        {
          type = 3;
        }

        return type;
      }
    }

    /// <summary>
    /// Pairs with BindingType. Example: EmployeeProjectDataID null and CompanyProjectDataID 7 give
    /// BindingType 2 and BindingID 7. With no link set, both are 0.
    /// </summary>
    [NotMapped]
    public int BindingID
    {
      get
      {
        int id = 0;

        if (EmployeeProjectDataID != null)
        {
          id = EmployeeProjectDataID.Value;
        }
        else if (CompanyProjectDataID != null)
        {
          id = CompanyProjectDataID.Value;
        }
        else if (EmployeeProjectDataGroupID != null)
        {
          id = EmployeeProjectDataGroupID.Value;
        }
        return id;
      }
    }
  }
}
