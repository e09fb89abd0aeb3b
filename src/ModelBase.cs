/*
 * Shared base for the data entities. It holds the identity contract, a Guid, creation,
 * modification and deletion audit fields with their users, and external sync fields. JSON
 * serialization is opt-in, so only members marked JsonProperty are written. The date and deletion
 * setters also record whether the change happened in offline mode, by reading
 * RightsManager.IsInOfflineMode at the time of the set. It also has runtime-only helpers for
 * binding, filtering and checking that are never persisted, plus a Dispose pattern that only marks
 * the instance as disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Gartetix.GartetixX.Data;
using Gartetix.GartetixX.Localization;
using Newtonsoft.Json;

namespace Gartetix.GartetixX.Data
{
  [JsonObject(memberSerialization: MemberSerialization.OptIn)]
  public abstract class ModelBase
  {
    #region constructor

    protected ModelBase()
    {
    }

    #endregion constructor

    [NotMapped]
    public static readonly string[] CacheRelevancyStatements = new string[] { "" };

    #region properties of all DB-Entites

    /// <summary>
    /// Each entity supplies its own key. InvolvedBase, for example, returns InvolvedEntityID.
    /// </summary>
    [JsonProperty]
    [JsonPropertyFilter(ForAll = true)]
    public abstract int ID { get; }

    public Guid Guid { get; set; }

    /// <summary>
    /// Starts as the construction time, so a new instance has a modification date before any set.
    /// </summary>
    private DateTime _lastModifiedDate = DateTime.Now;
    [LocalDisplayName("LastModifiedDate")]
    [LocalDescription("DescriptLastModifiedDate")]
    [JsonProperty]
    public DateTime LastModifiedDate
    {
      get { return _lastModifiedDate; }
      set
      {
        // Values whose year is 1753 or earlier are ignored. A default(DateTime), whose year is 1,
        // leaves the stored date and CacheLastRedrawDate unchanged.
        if (value.Year > 1753)
        {
          _lastModifiedDate = value;
          CacheLastRedrawDate = value;
        }
        // Runs even when the date was rejected, so any set refreshes the offline-change flag.
        ChangedInLaptopMode = RightsManager.IsInOfflineMode;
      }
    }

    private DateTime _creationDate = DateTime.Now;
    [ReadOnly(true)]
    [LocalDisplayName("CreationDate")]
    [LocalDescription("DescriptCreationDate")]
    public DateTime CreationDate
    {
      get { return _creationDate; }
      set
      {
        if (value.Year > 1753)
        {
          _creationDate = value;
          CacheLastRedrawDate = value;
        }
        // Setting CreationDate marks the creation, not the modification, as offline or online.
        CreatedInLaptopMode = RightsManager.IsInOfflineMode;
      }
    }

    [ReadOnly(true)]
    [LocalDisplayName("DeletionDate")]
    [LocalDescription("DescriptDeletionDate")]
    [JsonProperty]
    public DateTime? DeletionDate { get; set; }

    /// <summary>
    /// Updated by both date setters, so it holds the last accepted creation or modification date
    /// that was set.
    /// </summary>
    public DateTime? CacheLastRedrawDate { get; set; }

    public int? CreatedByID { get; set; }

    [LocalDisplayName("CreatedBy")]
    [LocalDescription("DescriptCreatedBy")]
    [ForeignKey("CreatedByID")]
    public User CreatedBy { get; set; }

    public int? LastModifiedByID { get; set; }

    [LocalDisplayName("LastModifiedBy")]
    [LocalDescription("DescriptLastModifiedBy")]
    [ForeignKey("LastModifiedByID")]
    public User LastModifiedBy { get; set; }

    public int? DeletedByID { get; set; }

    [LocalDisplayName("DeletedBy")]
    [LocalDescription("DescriptDeletedBy")]
    [ForeignKey("DeletedByID")]
    public User DeletedBy { get; set; }

    private bool _isDeleted;
    [Index]
    [JsonProperty]
    public bool IsDeleted
    {
      get { return _isDeleted; }
      set
      {
        _isDeleted = value;
        // DeletionDate is stamped only the first time; setting IsDeleted back to false does not
        // clear it.
        if (value && !DeletionDate.HasValue)
        {
          DeletionDate = DateTime.Now;
        }
        ChangedInLaptopMode = RightsManager.IsInOfflineMode;
      }
    }

    /// <summary>
    /// Field initializers capture the offline mode at construction. The setters above can overwrite
    /// these flags later.
    /// </summary>
    private bool _createdInLaptopMode = RightsManager.IsInOfflineMode;
    public bool CreatedInLaptopMode { get { return _createdInLaptopMode; } set { _createdInLaptopMode = value; } }

    private bool _changedInLaptopMode = RightsManager.IsInOfflineMode;
    public bool ChangedInLaptopMode { get { return _changedInLaptopMode; } set { _changedInLaptopMode = value; } }

    [Column(TypeName = "nvarchar")]
    public string SyncExternalID { get; set; }

    [DefaultValue(ExternalSyncType.None)]
    public ExternalSyncType SyncExternalSyncType { get; set; }

    public DateTime? SyncExternalLastDateTime { get; set; }

    public int SortingNumber { get; set; }

    [Column(TypeName = "nvarchar")]
    [JsonProperty("ExternalId")]
    public string SyncGartetixApiSyncID { get; set; }

    public DateTime? SyncGartetixApiLastDateTime { get; set; }

    /// <summary>
    /// This is a general purpose and will only be used on runtime.
    /// Set current or default tag.
    /// </summary>
    [NotMapped]
    public object Tag { get; set; }

    [NotMapped]
    private bool _bindingIsVisible = true;
    [NotMapped]
    public bool BindingIsVisible { get { return _bindingIsVisible; } set { _bindingIsVisible = value; } }

    /// <summary>
    /// Is this entity checked?
    /// </summary>
    [NotMapped]
    public bool Check { get; set; }

    [NotMapped]
    public virtual string DisplayName { get; }

    [NotMapped]
    public virtual string FilterDisplayName { get; }

    [NotMapped]
    public virtual string FilterPropertyOne { get; }

    [NotMapped]
    public virtual string FilterPropertyTwo { get; }

    [NotMapped]
    public virtual string FilterPropertyThree { get; }

    /// <summary>
    /// Returns a new empty list on every call; overrides supply the IDs to show.
    /// </summary>
    [NotMapped]
    public virtual List<int> FilterPropertyLinkedIdsToShow
    {
      get
      {
        return new List<int>();
      }
    }

    [NotMapped]
    public virtual EntityModelType FilterPropertyAdditionalEntityInformation
    {
      get
      {
        return EntityModelType.NoneDefined;
      }
    }


    internal bool _disposed = false;

    /// <summary>
    /// Only sets _disposed; repeated calls are harmless because of the guard.
    /// </summary>
    protected virtual void Dispose(bool aDisposing)
    {
      if (!_disposed)
      {
        _disposed = true;
      }
    }

    #endregion properties of all DB-Entites

    public void Dispose()
    {
      Dispose(true);
    }
  }
}
