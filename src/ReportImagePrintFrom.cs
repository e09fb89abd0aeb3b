/*
 * Chooses where a report image is taken from; 0 is the default value.
 */
namespace Gartetix.GartetixX.Data
{
    public enum ReportImagePrintFrom
    {
        CollectionWithFallbackToProject = 0,
        CollectionOnly = 1,
        ProjectOnly = 2
    }
}
