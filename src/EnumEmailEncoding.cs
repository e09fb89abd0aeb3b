/*
 * E-mail options: recipient field, client, text block source, dialog tab, preview mode, mail type
 * and Groupwise result codes. DefaultValue from System.ComponentModel informs designers and
 * property grids only, and the language default of every enum here stays 0.
 */
using System.ComponentModel;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// DefaultValue 1 names CC, while default(EmailAddressingType) is To.
    /// </summary>
    [DefaultValue(1)]
    public enum EmailAddressingType
    {
        [LocalEnumDescription("EMailTo")]
        To = 0,
        [LocalEnumDescription("EMailCC")]
        CC = 1,
        [LocalEnumDescription("EMailBCC")]
        BCC = 2
    }

    [DefaultValue(0)]
    public enum EmailClients
    {
        [LocalEnumDescription("NoEmailClient")]
        NoClient,
        [LocalEnumDescription("MicrosoftOutlook")]
        MicrosoftOutlook,
        [LocalEnumDescription("IBMLotusNotes")]
        IBMLotus,
        [LocalEnumDescription("MAPI")]
        MAPI,
        [LocalEnumDescription("Groupwise")]
        Groupwise,
        /// <summary>
        /// Explicitly 7, so NoClient to Groupwise take 0 to 4 and the values 5 and 6 are unnamed.
        /// </summary>
        [LocalEnumDescription("EMLFile")]
        EMLFile=7

    }

    public enum EmailTextblocktype
    {
        Report = 0,
        Agenda = 1,
        TailoredReport = 2
    }
    public enum EmailTabs
    {
        mainTab = 0,
        involved = 1,
        tailoredtab = 2

    }
    public enum EmailTextpreviewIndex
    {
        UseTextblocks = 0,
        TailoredTextblocks = 1,
        FreeText = 2,
    }

    public enum EmailType
    {
        Report = 0,
        Agenda = 1
    }

    /// <summary>
    /// Failure stages take 1 to 4, Successful is set apart as 42, and NothingProcessed 0 is the
    /// DefaultValue.
    /// </summary>
    [DefaultValue(0)]
    public enum GroupwiseErrorCodes
    {
        NothingProcessed = 0,
        COMconnectionFailed = 1,
        LoginFailed = 2,
        DataHandshakeFailed = 3,
        MessageNotSent = 4,
        Successful = 42
    }
}
