namespace Gartetix.GartetixX.Data;

/// <summary>
/// Values are implicit, 0 to 3 in declaration order, so DeleteAndCreateNewDB is 0 and the default.
/// Reordering changes the numbers.
/// </summary>
public enum ProjectImportGartetix7_Type
{
    /// <summary>
    ///  Pm7_DB.dat 
    /// </summary>
    DeleteAndCreateNewDB,
    /// <summary>
    /// Pm7_DB.dat 
    /// </summary>
    CreateNewDB,
    /// <summary>
    /// Merge Pm7_DB.dat
    /// </summary>
    MergeDB,
    /// <summary>
    /// Pm7LC_DB.zip 
    /// </summary>
    LaptopCheckout
}
