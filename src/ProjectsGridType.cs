/*
 * Grid levels 0 to 4 in the order Project, Folder, ReportCollection, Report, ReportItem.
 */
namespace Gartetix.GartetixX.Data;

public enum ProjectsGridType
{
    Project = 0,
    Folder = 1,
    ReportCollection = 2,
    Report = 3,
    ReportItem = 4
}
