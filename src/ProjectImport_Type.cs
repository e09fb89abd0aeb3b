/*
 * Import modes 0 to 3; AddAsNewProject is 0 and so the default.
 */
namespace Gartetix.GartetixX.Data;
public enum ProjectImport_Type
{
    AddAsNewProject = 0,
    AddNewFoldersInExistingProject = 1,
    MergeFoldersAndAddNewCollections = 2,
    MergeFoldersAndOverwriteCollections = 3
}
