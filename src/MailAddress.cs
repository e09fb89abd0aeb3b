/*
 * Abstract base for stored e-mail addresses: the address, a comment, a default flag and a type. It
 * adds a runtime-only validity marker. Two nested attribute classes turn resource keys into
 * localized display names and descriptions each time they are read.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Net.Mail;
using Gartetix.GartetixX.Data;
using Gartetix.GartetixX.Localization;
using Newtonsoft.Json;

namespace Gartetix.GartetixX.Data
{
  public abstract partial class MailAddress : ModelBase
  {
    #region Constructor

    protected MailAddress()
    {

    }

    #endregion Constructor

    #region Properties

    [NotMapped]
    private int isValidMail = 0;

    [AddressbookExportAllowed]
    [LocalDisplayName("EMailAddress")]
    [LocalDescription("DescriptEMailAddress")]
    [Column(TypeName = "nvarchar")]
    [JsonProperty("Email")]
    public string Address { get; set; }

    [LocalDisplayName("Comment")]
    [LocalDescription("DescriptCommentAddress")]
    [Column(TypeName = "nvarchar")]
    public string Comment { get; set; }

    [LocalDisplayName("Default")]
    [LocalDescription("DescriptDefaultAddress")]
    [JsonProperty]
    public bool IsDefault { get; set; }

    [LocalDisplayName("AddressType")]
    [LocalDescription("DescriptAddressType")]
    [JsonProperty]
    public EmailAddressType Type { get; set; }

    /// <summary>
    /// Only -1, 0 and 1 are accepted. Any other value is silently ignored, and the previous value
    /// is kept.
    /// </summary>
    [NotMapped]
    public int IsValidMail
    {
      get { return isValidMail; }
      set
      {
        if (value > -2 && value < 2)
        {
          isValidMail = value;
        }
      }
    }

    #endregion Properties
    /// <summary>
    /// Keeps the resource key in DisplayNameValue and resolves it on every read of DisplayName, so
    /// the current localization applies at read time.
    /// </summary>
    private class LocalDisplayName : DisplayNameAttribute
    {
      public override string DisplayName
      {
        get
        {
          return ProLocalization.resMan.GetString(DisplayNameValue);
        }
      }

      public LocalDisplayName(string resxString)
      {
        DisplayNameValue = resxString;
      }
    }

    /// <summary>
    /// Same pattern as LocalDisplayName, for the description text.
    /// </summary>
    private class LocalDescription : DescriptionAttribute
    {
      public override string Description
      {
        get
        {
          return ProLocalization.resMan.GetString(DescriptionValue);
        }
      }

      public LocalDescription(string resxString)
      {
        DescriptionValue = resxString;
      }
    }
  }
}
