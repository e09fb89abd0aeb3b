/*
 * Holds one row of a text-block query: project, report collection and report IDs, a name and
 * content, a template ID, a position type and a COUNT.
 */
namespace Gartetix.GartetixX.Data
{
    internal class QueryResult_TextBlocks
    {
        internal int ProjectID { get; set; }
        internal int ReportCollectionID { get; set; }
        internal int ReportID { get; set; }
        internal string Name { get; set; }
        internal string Content { get; set; }
        internal int TextBlockTemplateID { get; set; }
        internal int PositionType { get; set; }
        internal int COUNT { get; set; }
    }
}
