// Stand-in for the product's external tool LPTool\GartetixXLTTool.exe (not available here), which TemplateManager.ReloadTemplates
// starts as: GartetixXLTTool.exe "<connection string of the old template database>" <database type> "<output file>".
// The real tool reads the Gartetix 7 template tables from that database and writes them as JSON for LegacyTemplateData.
// Here the "old template database" is a JSON file named by "Data Source=<file>" in the connection string. It holds the rows of
// the old tables by table name (BBLEvw_Verwaltung, BBLEih_Inhalt, BBDBiD_Datenblock, BBDBiDf_Felder; each an array of objects
// with the column names as keys). The tool writes them to the output file under the names LegacyTemplateData reads
// (Templates, TemplateInhalt, CoreDataTemplates, CoreDataTemplateInhalt). Exit code 0 on success, 1 on a missing argument or
// database, 2 on any other error.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Web.Script.Serialization;

internal static class Program
{
    private static readonly string[,] Tables =
    {
        { "BBLEvw_Verwaltung", "Templates" },
        { "BBLEih_Inhalt", "TemplateInhalt" },
        { "BBDBiD_Datenblock", "CoreDataTemplates" },
        { "BBDBiDf_Felder", "CoreDataTemplateInhalt" },
    };

    private static int Main(string[] args)
    {
        if (args.Length < 3)
        {
            Console.Error.WriteLine("usage: GartetixXLTTool \"<connection string>\" <database type> \"<output file>\"");
            return 1;
        }
        try
        {
            var connection = new DbConnectionStringBuilder { ConnectionString = args[0] };
            string database = connection.ContainsKey("Data Source") ? connection["Data Source"] as string : null;
            if (string.IsNullOrEmpty(database) || !File.Exists(database))
            {
                Console.Error.WriteLine("old template database not found: " + database);
                return 1;
            }

            var serializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
            var rows = serializer.DeserializeObject(File.ReadAllText(database)) as IDictionary<string, object> ?? new Dictionary<string, object>();
            var output = new Dictionary<string, object>();
            for (int i = 0; i < Tables.GetLength(0); i++)
            {
                output[Tables[i, 1]] = rows.TryGetValue(Tables[i, 0], out object table) && table is IList ? table : new object[0];
            }
            File.WriteAllText(args[2], serializer.Serialize(output));
            return 0;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex);
            return 2;
        }
    }
}
