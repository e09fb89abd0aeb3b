
/*
 * Storage choices 0 to 2 with keyed descriptions; None is 0 and therefore the default.
 */
namespace Gartetix.GartetixX.Data;

public enum PrintStoreSetting
{
    [LocalEnumDescription("None")]
    None = 0,
    [LocalEnumDescription("AlwaysStorePdfReportPrints")]
    SavePfdAlsoToDb = 1,
    [LocalEnumDescription("AlwaysOnlyStoreToDb")]
    OnlyAllowDbSave = 2
}
