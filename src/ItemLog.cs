using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Gartetix.GartetixX.EntityLogging;

namespace Gartetix.GartetixX.Data
{
  /// <summary>
  /// Shared base for change log entries.
  /// </summary>
  public abstract class ItemLog : ModelBase
  {
    #region Variables

    /// <summary>
    /// Each derived log type supplies its own key. The property is excluded from mapping at this
    /// level.
    /// </summary>
    [NotMapped]
    public abstract override int ID { get; }

    /// <summary>
    /// Defines the class or entity that changes after protocol
    /// </summary>
    public virtual LogModule ModuleName { get; set; }
    /// <summary>
    /// Defines the class or entity that changes after protocol as int for listbox
    /// </summary>
    [NotMapped]
    public int ModuleNameAsInt { get { return (int)ModuleName; } }

    /// <summary>
    /// Defines how the class or entity was changed e.g. by using constructor or set propertie
    /// </summary>
    [DefaultValue(LogMethod.ConstructorMethod)]
    public LogMethod MethodName { get; set; }
    /// <summary>
    /// Defines how the class or entity was changed e.g. by using constructor or set propertie as int
    /// </summary>
    [NotMapped]
    public int MethodNameAsInt { get { return (int)MethodName; } }

    /// <summary>
    /// Defines type of entity or class change/create/delete etc.
    /// </summary>
    [DefaultValue(LogType.CreateLogType)]
    public LogType TypeChange { get; set; }
    /// <summary>
    /// Defines type of  entity or class change/create/delete etc. as int for listbox
    /// </summary>
    [NotMapped]
    public int TypeChangeAsInt { get { return (int)TypeChange; } }

    /// <summary>
    /// First entity value is stored e.g as string or guid ...
    /// </summary>
    [MaxLength]
    public string ChangeFromEntity { get; set; }

    /// <summary>
    /// Second entity value is stored e.g as string or guid ...
    /// </summary>
    [MaxLength]
    public string ChangeToEntity { get; set; }

    /// <summary>
    /// Define what changes in the subentity or aspect e.g what role will be modified
    /// </summary>
    [Column(TypeName = "nvarchar")]
    public string ChangedSubEntity { get; set; }

    /// <summary>
    /// Contains the log information
    /// </summary>
    [Column(TypeName = "nvarchar")]
    public string LogText { get; set; }

    /// <summary>
    /// Short date time with HH:mm
    /// </summary>
    [NotMapped]
    public string LogDate
    {
      get
      {
        // Both parts follow the current culture's short date and short time patterns, so the
        // result varies with the machine's culture.
        return string.Format("{0} {1}", CreationDate.ToShortDateString(), CreationDate.ToShortTimeString());
      }
    }

    [NotMapped]
    public string LogTextAsHtml
    {
      get
      {
        // Work on local copies so that reading this property never changes the stored values.
        string changeFromString = ChangeFromEntity;
        string changeToString = ChangeToEntity;
        // Only value changes, creations and deletions wrap both values in single quotes; other log
        // types pass them on unquoted. A null value is formatted as empty, so it shows as ''.
        if (TypeChange == LogType.ChangeValue || TypeChange == LogType.CreateLogType || TypeChange == LogType.DeleteLogType)
        {
          changeFromString = string.Format("'{0}'", changeFromString);
          changeToString = string.Format("'{0}'", changeToString);
        }

        return Logging.LogTextAsHtml(ModuleName, TypeChange, MethodName, changeFromString, changeToString, ChangedSubEntity);
      }
    }

    #endregion Variables
  }
}
