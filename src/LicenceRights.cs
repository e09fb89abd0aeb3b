/*
 * Licence rights numbered 1 to 14 with no gaps, grouped by region: address book 1–10, protocol
 * editing 11, protocol features 12–13 and print settings 14. None is 0, the default.
 */
namespace Gartetix.GartetixX.Data;

public enum LicenceRights
{
    None = 0,

    #region=== AdressBook ===

    AddressBookSynchronizeWithOutlook = 1,
    AddressBookSynchronizeWithMSSQL = 2,
    AddressBookSynchronizeWithMSAccess = 3,
    AddressBookPDFExport = 4,
    AddressBookExcelExport = 5,
    AddressBookExcelImport = 6,
    Attributes = 7,
    AddressBookAdvancedSearch = 8,
    AddressBookSynchronizeWithCoor = 9,
    AddressBookDragDropFromOutlook = 10,
    #endregion

    #region=== ProtocolOverall ===

    ProtocolAddEditProtocol = 11,
    #endregion

    #region=== ProtocolFeatures ===

    ProtocolStoreAttachmentToDB = 12,
    ProtocolSubItem = 13,
    #endregion

    #region=== PrintSettings ===

    PrintSettingsPrintCustomizedStatus = 14,
    #endregion
}
