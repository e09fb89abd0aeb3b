/*
 * Rewrites each SQL command Entity Framework runs for a data reader, swapping selected RTF columns
 * for empty strings before it executes.
 */
using System.Data.Entity.Infrastructure.Interception;
using System.Data.Common;
using System.Text.RegularExpressions;


namespace Gartetix.GartetixX.Data.Models.Interceptors
{
    # region RtfColumnRemoveInterceptor

    public class RtfColumnRemovingInterceptor : DbCommandInterceptor
    {
        public override void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
        {
            // Matches a case-sensitive column containing RTF: [Extent1].[NoteRTF] AS [NoteRTF]
            // becomes '' AS [NoteRTF], keeping group 3 as the alias.
            const string pattern = @"(\[\w*\]).(\[\w*RTF.*]) AS (\[\w*])";

            var replacement = @"'' AS $3";

            command.CommandText = Regex.Replace(command.CommandText, pattern, replacement);

            base.ReaderExecuting(command, interceptionContext);
        }

    }

    # endregion
}
